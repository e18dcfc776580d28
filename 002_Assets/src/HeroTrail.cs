/*
 * Shows the trail a hero leaves on a tile. Setup picks one of two trail visuals from the parent
 * tile's type, grows it from zero over one second, and registers the trail with the board.
 * ShrinkAndDestroy removes it later: at once on a colored tile, or after a 1.5-second shrink on a
 * white tile.
 */
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using Direction = Radiant.Boxes.Direction;

public class HeroTrail : UnityBoardObject<SimpleBoardObject> 
{
    private const float TRAIL_SCALE_TIME = 1.5f;

    public GameObject ColoredTileTrail;
    public GameObject WhiteTileTrail;

    private bool _isColoredTile;

    public bool IsAboutToBeDestroyed { get; set; }
    
    public override void Setup(SimpleBoardObject boardObject)
    {
        base.Setup(boardObject);

        var tile = GetComponentInParent<Tile>();
        _isColoredTile = tile.Type != TileType.WhiteTile;

        var trailObject = _isColoredTile ? ColoredTileTrail : WhiteTileTrail;
        trailObject.SetActive(true);

        iTween.ScaleFrom(trailObject, iTween.Hash("scale", Vector3.zero, "time", 1f, "islocal", false));

        UnityBoard.RegisterTrail(this);
    }

    public void ShrinkAndDestroy()
    {
        // Only the white-tile path sets this flag, so repeat calls during the shrink don't start a
        // second tween or schedule a second destroy.
        if (IsAboutToBeDestroyed)
        {
            return;
        }

        if (_isColoredTile)
        {
            Destroy(gameObject);
        }
        else
        {
            iTween.ScaleTo(WhiteTileTrail, Vector3.zero, TRAIL_SCALE_TIME);
            Destroy(gameObject, TRAIL_SCALE_TIME);
            IsAboutToBeDestroyed = true;
        }
    }
}
