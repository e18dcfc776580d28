using Radiant.Boxes;
using UnityEngine;

public class EdgeTile : Tile, IInteractableWorldObject {
	private bool IsCollisionTile = false;
	private bool IsWaterException = false;

	/// <summary>
	/// Collision tiles are walls, so they give no fluid splash.
	/// </summary>
	public void Interact(RaycastHit hit) {
		if (IsCollisionTile) {
			return;
		}

		EnvironmentController.SpawnFluidParticles(hit);
	}

	/// <summary>
	/// Only Forest changes edge tiles; in other environments every edge tile stays a fall-through
	/// trap.
	/// </summary>
	public void SetupEdgeTile() {
		if (EnvironmentController.CurrentEnvironment == EnvironmentType.Forest) {
			var totalBoardHeight = GameController.GameBoard.BoardHeight;
			var edgeTile = GetActiveTile();
			var edgeTileLocationY = Location.Y;

			// If the tile is at the top or bottom of the board, the tile becomes a wall
			if ((edgeTileLocationY == totalBoardHeight) || (edgeTileLocationY == -1)) {
				edgeTile.SetActive(false);
				// The bottom row uses the water variant of the fall sound.
				IsWaterException = edgeTileLocationY == -1;
			}
			// If it's any other tile, we give the tile collisions so that objects trying to move through it get destroyed
			else {
				IsCollisionTile = true;
				edgeTile.SetActive(true);
				var tileCollider = GetComponent<BoxCollider>();
				// Trigger handling for collision tiles relies on the active tile's collider, so
				// this collider is switched off.
				tileCollider.enabled = false;
			}
		}
	}

	protected override void OnTriggerEnter(Collider other) {
		var movableObject = other.GetComponentInParent<UnityBoardObject>() as IMovableObject;

		if (!EnvironmentController.IsDyingObject(movableObject)) {
			return;
		}

		if (IsCollisionTile) {
		    other.enabled = false; // Disable the collider on the object immediately
			movableObject.ShrinkAndDestroy(COLLISION_SHRINK_DELAY, COLLISION_SHRINK_TIME);
			EnvironmentController.PlayCollisionTrapSound(movableObject.Type);
			EnvironmentController.PlayCollisionTrapParticles(transform.position);
			Punch();
		}
		else {
			EnvironmentController.PlayFallThroughTrapSound(movableObject.Type, IsWaterException);
			EnvironmentController.PlayFallThroughTrapParticles(transform.position);
			movableObject.ShrinkAndDestroy(FALL_SHRINK_DELAY, FALL_SHRINK_TIME);
		}

		EnvironmentController.DyingObject = null;
	}

}
