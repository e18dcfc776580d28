/*
 * Builds the scene board and keeps it in step with a BoxesGameBoard state. GenerateBoard reuses an
 * existing "Board" object outside the level editor. Otherwise it builds a width×height grid of
 * white tiles ringed by edge tiles and records every tile in AllTiles by Location.
 * MapOntoUnityBoard then runs ResetBoard, which changes each in-bounds tile and its objects to
 * match the state and then places the victory balloon patch. Static renderers are combined for
 * batching. HeroTrail objects register in a static list that ClearTrail shrinks and empties.
 */
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public static class UnityBoard {

    private const float HERO_SCALE_TIME = 1.5f;

    /// <summary>
    /// Keys include the edge ring at -1 and at width/height; it is refilled only when a new board
    /// is built.
    /// </summary>
    public static Dictionary<Location, Tile> AllTiles { get; private set; }

    public static GameObject GenerateBoard(int width, int height)
    {
        var board = GameObject.FindGameObjectWithTag("Board");
        if (board != null)
        {
            if (LevelEditorController.IsInLevelEditor)
            {
                // Immediate destruction removes the old board before a new one with the same tag
                // is created.
                Object.DestroyImmediate(board);
            }
            else
            {
                // The existing board and AllTiles are kept; ResetBoard brings them up to date.
                return board;
            }
        }
        
        AllTiles = new Dictionary<Location, Tile>();
        board = new GameObject {tag = "Board", name = "Board"};
        for (var y = 0; y < height; y++) {
            for (var x = 0; x < width; x++) {
                // CreateTile takes the row before the column.
                CreateTile<Tile>(board, y, x, TileType.WhiteTile);
            }
        }
        // The side columns run from -1 to height, so they include the four corners; top and bottom
        // rows cover only x 0..width-1. For width 3, height 2: 6 inner + 8 side + 6 top/bottom =
        // 20 = (3+2)×(2+2).
        for (var y = -1; y < height + 1; y++)
        {
            var tile = CreateTile<EdgeTile>(board, y, -1, TileType.EdgeTile);
            tile.SetupEdgeTile();
        }
        for (var y = -1; y < height + 1; y++) {
            var tile = CreateTile<EdgeTile>(board, y, width, TileType.EdgeTile);
            tile.SetupEdgeTile();
        }
        for (var x = 0; x < width; x++)
        {
            var tile = CreateTile<EdgeTile>(board, -1, x, TileType.EdgeTile);
            tile.SetupEdgeTile();
        }
        for (var x = 0; x < width; x++) {
            var tile = CreateTile<EdgeTile>(board, height, x, TileType.EdgeTile);
            tile.SetupEdgeTile();
        }
        return board;
    }

    private static TTile CreateTile<TTile>(GameObject board, int y, int x, TileType tileType) where TTile : Tile
    {
        var square = PrefabRegistry.Instantiate<TileType, TTile>(tileType);
        // Column maps to world x and row to world z, one unit per cell.
        square.transform.position = new Vector3(x, 0, y);
        square.tag = "Tile";
        square.Location = new Location(x, y);
        square.transform.SetParent(board.transform);
        AllTiles[square.Location] = square;
        return square;
    }

    public static GameObject MapOntoUnityBoard(BoxesGameBoard gameState) {
        var unityBoard = GenerateBoard(gameState.BoardWidth, gameState.BoardHeight);

        ResetBoard(gameState);

        // Only static objects with renderers under the board are combined, with the board as root.
        var combinable = unityBoard.GetComponentsInChildren<Renderer>().Where(t => t.gameObject.isStatic).Select(t => t.gameObject);
        StaticBatchingUtility.Combine(combinable.ToArray(), unityBoard);
        
        return unityBoard;
    }

    /// <summary>
    /// Checks run in order, and the first match picks the generic type used for the prefab wrapper;
    /// any other type places nothing and returns null.
    /// </summary>
    public static UnityBoardObject PlaceObject(ABoxesBoardObject boardObject, Tile tileToUse) {
        if (boardObject is LineOfSightEnemy) {
            return tileToUse.PlaceBoardObject(boardObject as LineOfSightEnemy);
        }
        if (boardObject is StaticEnemy) {
            return tileToUse.PlaceBoardObject(boardObject as StaticEnemy);
        }
        if (boardObject is MovableBox) {
            return tileToUse.PlaceBoardObject(boardObject as MovableBox);
        }
        if (boardObject is SimpleBoardObject) {
            return tileToUse.PlaceBoardObject(boardObject as SimpleBoardObject);
        }
        if (boardObject is BoxesHero) {
            return tileToUse.PlaceBoardObject(boardObject as BoxesHero);
        }
        return null;
    }

    static List<HeroTrail> Trails = new List<HeroTrail>();

    internal static void RegisterTrail(HeroTrail heroTrail)
    {
        Trails.Add(heroTrail);
    }

    public static void ClearTrail()
    {
        // Destroyed trails compare equal to null through Unity's overloaded ==, so they are
        // skipped.
        foreach(var trail in Trails)
        {
            if(trail != null)
                trail.ShrinkAndDestroy();
        }
        Trails.Clear();
    }

    private static void ResetBoard(BoxesGameBoard board)
    {
        // The keys are copied because the loop reassigns dictionary entries while iterating.
        foreach (var location in AllTiles.Keys.ToList()) {
            // Edge tiles fall outside the state's bounds and are left alone.
            if (!board.WithinBoardBounds(location)) continue;
            
            var tile = AllTiles[location];
            
            if (tile.Type != board.Tiles[tile.Location]) {
                AllTiles[location] = tile = ReplaceTile(tile, board.Tiles[tile.Location]);
            }
            
            var hero = tile.GetComponentInChildren<UnityHero>();
            // A hero on any tile other than the state's hero location shrinks over 1.5 s and is
            // destroyed once that same time has passed.
            if (hero != null && location != board.HeroLocation)
            {
                hero.ScaleDown(HERO_SCALE_TIME);
                Object.Destroy(hero.gameObject, HERO_SCALE_TIME);    
            }
            
            // Four cases follow. With neither object nothing happens, and a scene object without
            // state is removed. State without a scene object is placed, and differing types are
            // replaced. Matching types are left untouched.
            var boardObject = board.BoardObjects[location];
            var unityBoardObject = tile.OccupyingBoardObject();
            if(boardObject == null && unityBoardObject == null) {
                continue;
            } else if (boardObject == null)
            {
                RemoveObjectFromBoard(unityBoardObject);
                continue;
            }
            
            if (unityBoardObject == null) { 
                PlaceObject(boardObject, tile);
                continue;
            }
            
            if(boardObject.Type != unityBoardObject.Type) {
                RemoveObjectFromBoard(unityBoardObject);
                PlaceObject(boardObject, tile);
                continue;
            }
        }
        PlaceVictoryObject(board);
    }

    private static void PlaceVictoryObject(BoxesGameBoard board) {
        // A missing victory location is an error in play but allowed in the editor.
        if (board.VictoryLocation == null) {
            if(!LevelEditorController.IsInLevelEditor)
            {
                Debug.LogError("Level has no victory location set.");
            }
            return;
        }
        var balloonPatchInScene = Object.FindObjectOfType<BalloonPatch>();
        var tile = AllTiles[board.VictoryLocation];
        var balloonPatch = tile.GetComponentInChildren<BalloonPatch>();
        // The Unity bool conversion makes this true when the tile has no patch; a patch about to
        // be captured gets a new one beside it.
        if (balloonPatch == false  || balloonPatch.AboutToBeCaptured) 
        {
            var newControlled = PrefabRegistry.Instantiate<BoardObjectType, BalloonPatch>(BoardObjectType.Victory);
            newControlled.transform.position = new Vector3(tile.transform.position.x,
                                                        newControlled.transform.position.y,
                                                        tile.transform.position.z);
            newControlled.transform.SetParent(tile.transform, true);
        }
        // The patch found earlier anywhere in the scene is destroyed when it is not the one on the
        // victory tile.
        if (balloonPatchInScene != balloonPatch)
        {
            Object.Destroy(balloonPatchInScene.gameObject);
        }
    }

    private static void RemoveObjectFromBoard(UnityBoardObject boardObject)
    {
        // Player character objects are never destroyed here; stray heroes are handled in
        // ResetBoard.
        if(boardObject.Type != BoardObjectType.PlayerCharacter)
            Object.Destroy(boardObject.gameObject);
    }

    private static Tile ReplaceTile(Tile oldTile, TileType newTileType)
    {
        // The new tile copies location, parent, x/z position and rotation and keeps its prefab's
        // own height.
        var newTile = PrefabRegistry.Instantiate<TileType, Tile>(newTileType);
        newTile.Location = oldTile.Location; 
        newTile.transform.SetParent(oldTile.transform.parent);
        newTile.transform.position = new Vector3(oldTile.transform.position.x, newTile.transform.position.y, oldTile.transform.position.z);
        newTile.transform.rotation = oldTile.transform.rotation;
        oldTile.RemoveTile();
        // The old tile is untagged so tag lookups skip it until Destroy takes effect at frame end.
        oldTile.transform.tag = "Untagged";
        // Reparenting removes the child from the old tile, so index 0 always points at the next
        // one until all heroes, objects and trails have moved.
        while (oldTile.transform.childCount > 0) {
            oldTile.transform.GetChild(0).SetParent(newTile.transform);
        }
        Object.Destroy(oldTile.gameObject);
        return newTile;
    }
}
