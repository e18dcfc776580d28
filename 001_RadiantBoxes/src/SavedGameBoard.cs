/*
 * A plain, settable snapshot of a boxes board, plus the conversion back to a board. Building it
 * from a board copies the size, victory location and game-over flag. It then splits the board
 * objects into line-of-sight enemies, saved with their vision settings, and all other objects,
 * saved only by type, and copies tiles by location. ToGameBoard rebuilds the location maps from
 * these lists and recreates simple objects from their type through BoardFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Core;

namespace Radiant.Boxes
{
    public class SavedGameBoard 
    {
        public SavedGameBoard()
        {
            SimpleBoardObjects = new List<LocationSaved<BoardObjectType>>();
            LineOfSightEnemies = new List<LocationSaved<SavedLineOfSightEnemy>>();
            Tiles = new List<LocationSaved<TileType>>();
        }
        public SavedGameBoard(BoxesGameBoard gamestate)
            : this()
        {
            // A null board yields an empty snapshot with zero size and empty lists instead of an
            // exception.
            if (gamestate == null) return;

            VictoryLocation = gamestate.VictoryLocation;
            IsGameOver = gamestate.IsGameOver;
            Width = gamestate.BoardWidth;
            Height = gamestate.BoardHeight;

            
            foreach (var kv in gamestate.BoardObjects)
            {
                // These enemies are saved with their direction and length because their type alone
                // cannot recreate them.
                if (kv.Value is LineOfSightEnemy)
                {
                    LineOfSightEnemies.Add(new LocationSaved<SavedLineOfSightEnemy>() { Location = kv.Key , Item = new SavedLineOfSightEnemy() { VisionDirection = (kv.Value as LineOfSightEnemy).LookInDirection, VisionLength = (kv.Value as LineOfSightEnemy).VisionLength } });
                }
                else
                {
                    SimpleBoardObjects.Add(new LocationSaved<BoardObjectType>() { Location = kv.Key, Item = kv.Value.Type });
                }
            }
            Tiles = new List<LocationSaved<TileType>>();
            foreach (var kv in gamestate.Tiles)
            {
                Tiles.Add(new LocationSaved<TileType>() { Location = kv.Key, Item = kv.Value });
            }

        }

        /// <summary>
        /// Holds the settings needed to rebuild a line-of-sight enemy.
        /// </summary>
        public class SavedLineOfSightEnemy
        {
            public Direction VisionDirection { get; set; }
            public int VisionLength { get; set; }
        }

        public Location VictoryLocation { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public List<LocationSaved<BoardObjectType>> SimpleBoardObjects { get; set; }
        public List<LocationSaved<SavedLineOfSightEnemy>> LineOfSightEnemies { get; set; }
        public List<LocationSaved<TileType>> Tiles { get; set; }
        public bool IsGameOver { get; set; }

        /// <summary>
        /// Pairs a board location with the item saved there.
        /// </summary>
        public class LocationSaved<T>
        {
            public Location Location { get; set; }
            public T Item { get; set; }
        }


        public BoxesGameBoard ToGameBoard()
        {
            // Simple objects and enemies are merged into one location map. ToDictionary throws if
            // a location repeats within either list or across the two, so a snapshot must hold at
            // most one object per location.
            return new BoxesGameBoard(Width, Height, IsGameOver, false, VictoryLocation,
                                      SimpleBoardObjects.ToDictionary(i => i.Location, j => BoardFactory.Get(j.Item)).Concat(LineOfSightEnemies.ToDictionary(i => i.Location, j => (ABoxesBoardObject)new LineOfSightEnemy(j.Item.VisionLength, j.Item.VisionDirection))).ToDictionary(i => i.Key, i => i.Value),
                                      Tiles.ToDictionary(i => i.Location, j => j.Item));
        }
    }
}
