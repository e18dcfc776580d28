/*
 * Handles a dying movable object that enters a death-trap tile. A fall-through tile plays a sound,
 * plays particles outside the forest and starts a fall shrink. A collision tile disables the
 * entering collider, starts a collision shrink, plays sound and particles, and punches the tile.
 * In both cases the environment's dying object is cleared afterward.
 */
using Radiant.Boxes;
using UnityEngine;

class DeathTrapTile : Tile, IInteractableWorldObject {

	public void Interact(RaycastHit hit) {
		// Fluid particles spawn only for fall-through tiles outside the forest environment.
		if (Type != TileType.FallThroughDeathTrapTile || EnvironmentController.CurrentEnvironment == EnvironmentType.Forest) {
			return;
		}

		EnvironmentController.SpawnFluidParticles(hit);
	}

	protected override void OnTriggerEnter(Collider other) {
		var movableObject = other.GetComponentInParent<UnityBoardObject>() as IMovableObject;

		// Objects that IsDyingObject rejects pass over the tile with no effect.
		if (!EnvironmentController.IsDyingObject(movableObject)) {
			return;
		}

		if (Type == TileType.FallThroughDeathTrapTile)
		{
		    if (EnvironmentController.CurrentEnvironment != EnvironmentType.Forest) {
				EnvironmentController.PlayFallThroughTrapParticles(transform.position);
			}

			EnvironmentController.PlayFallThroughTrapSound(movableObject.Type, false);
			movableObject.ShrinkAndDestroy(FALL_SHRINK_DELAY, FALL_SHRINK_TIME);
		}
		else if (Type == TileType.CollisionDeathTrapTile)
		{
		    other.enabled = false; // Disable the collider on the object immediately
			movableObject.ShrinkAndDestroy(COLLISION_SHRINK_DELAY, COLLISION_SHRINK_TIME);
			EnvironmentController.PlayCollisionTrapSound(movableObject.Type);
			EnvironmentController.PlayCollisionTrapParticles(transform.position);
			Punch();
		}

		EnvironmentController.DyingObject = null;
	}

}
