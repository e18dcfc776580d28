/*
 * A board square that turns on one of three environment models, chosen by the current environment
 * and given a random quarter-turn, and holds board objects as children. When a hero enters its
 * trigger, it leaves a trail object unless a live one is already there and tells the simulation
 * controller. PlaceBoardObject creates the prefab for an object's type, centres it on the tile at
 * the prefab's own height, parents it and runs its setup.
 */
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public class Tile : MonoBehaviour, IPrefabInitializer<TileType> {
    protected const float PUNCH_DELTA = 0.3f;
    protected const float PUNCH_TIME = 1f;
    protected const float COLLISION_SHRINK_DELAY = 0.2f;
    protected const float COLLISION_SHRINK_TIME = 1f;

    protected const float FALL_SHRINK_TIME = 2;
    protected const float FALL_SHRINK_DELAY = 0f;

	public GameObject OasisTile;
	public GameObject ForestTile;
	public GameObject VolcanoTile;

	private Location _location;
    public TileType Type { get; protected set; }
    public Location Location { get; internal set; }

    public void Setup(TileType type) {
        Type = type;
        var activeTile = GetActiveTile();
        activeTile.SetActive(true);
        // The integer Range excludes its max, so this yields 0, 90 or 180 degrees; 270 is never
        // chosen.
        var rand = 90 * UnityEngine.Random.Range(0, 3);
        activeTile.transform.localEulerAngles = activeTile.transform.localEulerAngles + new Vector3(0, rand);
    }

	protected GameObject GetActiveTile()
	{
		switch (EnvironmentController.CurrentEnvironment)
		{
			case EnvironmentType.Oasis:
				return OasisTile;
			case EnvironmentType.Forest:
				return ForestTile;
			case EnvironmentType.Volcano:
				return VolcanoTile;
			default:
				return null;
		}
	}

    protected virtual void OnTriggerEnter(Collider other) {
        var hero = other.GetComponentInParent<UnityHero>();
        if (!hero) return;
        SpawnTrail();
        var simulationController = FindObjectOfType<SimulationController>();
        if (simulationController != null) {
            simulationController.OnTileEnter();
        }
    }

    protected void Punch() {
        iTween.PunchScale(this.gameObject, new Vector3(PUNCH_DELTA, PUNCH_DELTA, PUNCH_DELTA), PUNCH_TIME);
    }

    public void SpawnTrail() {
        var heroTrail = this.GetComponentInChildren<HeroTrail>();
        // A trail that is about to be destroyed does not count, so the tile gets a fresh one.
        if (heroTrail != null && !heroTrail.IsAboutToBeDestroyed) {
            return;
        }
        var boardObject = PlaceBoardObject(BoardFactory.PlayerTrail);
        boardObject.tag = BoardObjectType.PlayerTrail.ToString();
    }

    public UnityBoardObject<TBoardObject> PlaceBoardObject<TBoardObject>(TBoardObject boardObject)
        where TBoardObject : ABoxesBoardObject {
        var newControlled = PrefabRegistry.Instantiate<BoardObjectType, UnityBoardObject<TBoardObject>>(boardObject.Type);
        newControlled.transform.position = new Vector3(transform.position.x, newControlled.transform.position.y, transform.position.z);
        // worldPositionStays is true, so the position just set is kept after parenting.
        newControlled.transform.SetParent(transform, true);
        newControlled.Setup(boardObject);
        return newControlled;
    }

    public UnityBoardObject OccupyingBoardObject() {
        // Trail and victory markers are skipped, so this returns the first real occupant or null.
        return GetComponentsInChildren<UnityBoardObject>().FirstOrDefault(i => i.Type != BoardObjectType.PlayerTrail && i.Type != BoardObjectType.Victory);
    }

    public void RemoveTile()
    {
        // Only the three models are destroyed; the tile object and its children stay.
        Destroy(OasisTile);
        Destroy(ForestTile);
        Destroy(VolcanoTile);
    }
}
