/*
 * A board for the boxes game that keeps the victory square and a hero-killed flag on top of the
 * base grid of tiles and objects, and works out which squares enemies can see. Its four
 * constructors take the same values in different mixes of dictionaries and accessors, and each one
 * rescans the objects to cache whether a hero exists and where it stands. Changes go through the
 * With methods and SetHeroIsKilled, which build new boards, so those cached fields are recomputed.
 * Enemy coverage is rebuilt from the objects on every query: each enemy's own square plus the line
 * of sight of directional enemies.
 */
namespace Radiant.Boxes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Radiant.Core;

    using Location = Radiant.Core.Location;


    public class BoxesGameBoard : AGameBoard<BoxesGameBoard, TileType, ABoxesBoardObject>, IEquatable<BoxesGameBoard>
    {
        /// <summary>
        /// Both fields are computed once in the constructor from BoardObjects; _heroLocation is
        /// left null when no PlayerCharacter is present.
        /// </summary>
        private readonly bool _containsHero;
        private readonly Location _heroLocation;

        public BoxesGameBoard(
            int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            Dictionary<Location, ABoxesBoardObject> boardObjects,
            Radiant.Core.Board.IAccessor<TileType> tiles)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            VictoryLocation = victoryLocation;
            HeroKilled = heroKilled;
            _containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (ContainsHero)
            {
                // If more than one PlayerCharacter is present, the first one enumerated is taken.
                _heroLocation = BoardObjects.FirstOrDefault(i=>i.Value.Type == BoardObjectType.PlayerCharacter).Key;
            }
        }

        public BoxesGameBoard(
            int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            Radiant.Core.Board.IAccessor<ABoxesBoardObject> boardObjects,
            Dictionary<Location, TileType> tiles)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            VictoryLocation = victoryLocation;
            HeroKilled = heroKilled;
            _containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (ContainsHero)
            {
                _heroLocation = BoardObjects.FirstOrDefault(i => i.Value.Type == BoardObjectType.PlayerCharacter).Key;
            }
        }

        public BoxesGameBoard(
            int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            Radiant.Core.Board.IAccessor<ABoxesBoardObject> boardObjects,
            Radiant.Core.Board.IAccessor<TileType> tiles)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            VictoryLocation = victoryLocation;
            HeroKilled = heroKilled;
            _containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (ContainsHero)
            {
                _heroLocation = BoardObjects.FirstOrDefault(i => i.Value.Type == BoardObjectType.PlayerCharacter).Key;
            }
        }

        /// <summary>
        /// This is the only overload with optional arguments, so a call passing just the first five
        /// values lands here.
        /// </summary>
        public BoxesGameBoard(
            int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            Dictionary<Location, ABoxesBoardObject> boardObjects = null,
            Dictionary<Location, TileType> tiles = null)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            VictoryLocation = victoryLocation;
            HeroKilled = heroKilled;
            _containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (ContainsHero)
            {
                _heroLocation = BoardObjects.FirstOrDefault(i => i.Value.Type == BoardObjectType.PlayerCharacter).Key;
            }
        }

        public Location HeroLocation
        {
            get { return _heroLocation; }
        }

        public bool ContainsHero
        {
            get { return _containsHero; }
        }

        public bool HeroKilled { get; private set; }

        public Location VictoryLocation { get; private set; }

        public override TileType DefaultTile { get { return TileType.WhiteTile; } }

        /// <summary>
        /// True for the two trap kinds and for edge tiles; every other tile, including all the
        /// colours, is not deadly.
        /// </summary>
        public static bool IsDeathTile(TileType nextTile)
        {
            return nextTile == TileType.FallThroughDeathTrapTile || nextTile == TileType.CollisionDeathTrapTile ||
                   nextTile == TileType.EdgeTile;

        }

        /// <summary>
        /// Rebuilds the whole set on every call by scanning all objects. Each enemy covers its own
        /// square, and line-of-sight enemies with a positive vision length also add the squares
        /// from the overload below. Overlapping sight lines collapse in the set.
        /// </summary>
        public HashSet<Location> AllEnemyCoveredTiles()
        {
            var enemiesOnBoard =
                BoardObjects.Where(boardObject => boardObject.Value is Enemy)
                            .Select(
                                boardObject =>
                                new { Location = boardObject.Key, Enemy = boardObject.Value as Enemy });

            var allCoveredTiles = new HashSet<Location>();

            foreach (var enemy in enemiesOnBoard)
            {
                allCoveredTiles.Add(enemy.Location);
                if (enemy.Enemy is LineOfSightEnemy)
                {
                    var losEnemy = enemy.Enemy as LineOfSightEnemy;
                    // A zero or negative range adds nothing beyond the enemy's own square, which
                    // was already added above.
                    if (losEnemy.VisionLength <= 0)
                    {
                        continue;
                    }

                    allCoveredTiles.UnionWith(
                        AllEnemyCoveredTiles(losEnemy, enemy.Location));
                }
            }

            return allCoveredTiles;
        }

        /// <summary>
        /// Walks outward from the enemy one square at a time, up to VisionLength squares, in
        /// LookInDirection: North is +Y, South -Y, East +X, West -X. The walk stops at the board
        /// edge, or on the first square holding anything but a player trail, and that square is
        /// still included. Example: an east-facing enemy at (2,2) with range 3 and a box at (4,2)
        /// covers (3,2) and (4,2). The enemy's own square is not returned.
        /// </summary>
        public HashSet<Location> AllEnemyCoveredTiles(LineOfSightEnemy enemy, Location enemyLocation)
        {
            var visionCovered = new HashSet<Location>();
            var visionDirection = enemy.LookInDirection;

            // Now, if the vision has a length of zero, then it covers just the enemy itself, don't bother
            // with any of this!
            for (int i = 1; i <= enemy.VisionLength; i++)
            {
                var loc = Location.Origin;
                switch (visionDirection)
                {
                    case Direction.North:
                        loc = new Location(enemyLocation.X, enemyLocation.Y + i);
                        break;
                    case Direction.South:
                        loc = new Location(enemyLocation.X, enemyLocation.Y - i);
                        break;
                    case Direction.West:
                        loc = new Location(enemyLocation.X - i, enemyLocation.Y);
                        break;
                    case Direction.East:
                        loc = new Location(enemyLocation.X + i, enemyLocation.Y);
                        break;
                }
                // Once one step leaves the board, every further step in the same direction would
                // too, so the loop ends here.
                if (!WithinBoardBounds(loc))
                {
                    // If the line goes outside the map (off the edge), then just return that line!
                    break;
                }

                // Otherwise, this line could contain an obstructing object (anything but a player trail),
                // which is still covered but stops the vision
                if (BoardObjects.Contains(loc) && BoardObjects[loc].Type!= BoardObjectType.PlayerTrail)
                {
                    visionCovered.Add(loc);
                    break;
                }

                visionCovered.Add(loc);
            }

            return visionCovered;
        }

        /// <summary>
        /// Builds the full coverage set for each call, so callers checking several squares can
        /// reuse one AllEnemyCoveredTiles result instead.
        /// </summary>
        public bool IsTileCoveredByEnemy(Location location)
        {
            return AllEnemyCoveredTiles().Contains(location);
        }


        #region Default implementations

        /// <summary>
        /// Every other value is kept, and hero presence and location are recomputed from the new
        /// objects by the constructor.
        /// </summary>
        public override BoxesGameBoard WithBoardObjects(Dictionary<Location, ABoxesBoardObject> boardObjects)
        {
            return new BoxesGameBoard(BoardWidth, BoardHeight, IsGameOver, HeroKilled, VictoryLocation, boardObjects, Tiles);
        }

        public override BoxesGameBoard WithGameOver(bool isGameOver)
        {
            // Returns this same instance when the flag already matches, which avoids a rebuild.
            if (isGameOver == IsGameOver)
            {
                return this;
            }

            return new BoxesGameBoard(BoardWidth, BoardHeight, isGameOver, HeroKilled, VictoryLocation, BoardObjects, Tiles);
        }

        /// <summary>
        /// Sets both the game-over and hero-killed flags; objects, tiles and the victory square are
        /// carried over unchanged.
        /// </summary>
        public BoxesGameBoard SetHeroIsKilled()
        {
            return new BoxesGameBoard(BoardWidth, BoardHeight, true, true, VictoryLocation, BoardObjects, Tiles);
        }

        public override BoxesGameBoard WithTiles(Dictionary<Location, TileType> tiles)
        {
            return new BoxesGameBoard(BoardWidth, BoardHeight, IsGameOver, HeroKilled, VictoryLocation, BoardObjects, tiles);
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as BoxesGameBoard);
        }

        /// <summary>
        /// Only the game-over flag, size, tiles and objects are compared. HeroKilled and
        /// VictoryLocation are not, so boards differing only in those compare equal.
        /// </summary>
        public bool Equals(BoxesGameBoard other)
        {
            if (ReferenceEquals(this, other)) return true;
            if (other == null) return false;
            if (IsGameOver != other.IsGameOver) return false;
            if (BoardHeight != other.BoardHeight) return false;
            if (BoardWidth != other.BoardWidth) return false;
            if (!Tiles.ListEqual(other.Tiles)) return false;
            if (!BoardObjects.ListEqual(other.BoardObjects)) return false;
            return true;
        }

        /// <summary>
        /// Uses the same fields as Equals. Each Aggregate XORs the running int with every entry's
        /// hash, so the result does not depend on enumeration order.
        /// </summary>
        public override int GetHashCode()
        {
            return
            IsGameOver.GetHashCode() ^
            BoardHeight.GetHashCode() ^
            BoardWidth.GetHashCode() ^
            Tiles.Aggregate(0, (i, j) => i.GetHashCode() ^ j.GetHashCode()) ^
            BoardObjects.Aggregate(0, (i, j) => i.GetHashCode() ^ j.GetHashCode());
        }

        /// <summary>
        /// Draws rows from the top (highest y) down, two characters per square, in the same layout
        /// ParseBoard reads. Later checks overwrite earlier ones: tile letter, then a box, then V,
        /// then P. Enemies and player trails are not drawn, and both trap kinds print as D.
        /// </summary>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            for (int y = BoardHeight - 1; y >= 0; y--)
            {
                for (int x = 0; x < BoardWidth; x++)
                {

                    var tile = ". ";
                    if (Tiles[x, y] != TileType.WhiteTile)
                    {
                        switch (Tiles[x, y])
                        {
                            case TileType.GreenTile: tile = "G "; break;
                            case TileType.BlueTile: tile = "B "; break;
                            case TileType.RedTile: tile = "R "; break;
                            // Edge tiles print as two blanks.
                            case TileType.EdgeTile: tile = "  "; break;
                            case TileType.FallThroughDeathTrapTile: tile = "D "; break;
                            case TileType.CollisionDeathTrapTile: tile = "D "; break;
                            case TileType.YellowTile: tile = "Y "; break;
                        }
                    }
                    if (this.BoardObjects[x, y] != null)
                    {
                        switch (this.BoardObjects[x, y].Type)
                        {
                            case BoardObjectType.MovableBox: tile = "# "; break;
                        }
                    }

                    if (VictoryLocation != null && VictoryLocation.X == x && VictoryLocation.Y == y)
                    {
                        tile = "V ";
                    }

                    if (HeroLocation != null && HeroLocation.X == x && HeroLocation.Y == y)
                    {
                        tile = "P ";
                    }

                    ret.Append(tile);
                }
                ret.AppendLine();
            }
            return ret.ToString();
        }

        #endregion
    }
}
