/*
 * Turns a whitespace-separated text grid into a BoxesGameBoard, and hands out the shared board
 * object instances by type. ParseBoard maps each token's letters to tile colours, the victory
 * square, a single hero, boxes and enemies, and collects them into two location-keyed dictionaries
 * that become the new board. The parser places the same shared instances that Get returns, except
 * for line-of-sight enemies, which are created fresh because each has its own range and facing.
 */
namespace Radiant.Boxes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Radiant.Core;

    using Location = Radiant.Core.Location;

    public static class BoardFactory
    {
        public static readonly SimpleBoardObject PlayerTrail = new SimpleBoardObject(BoardObjectType.PlayerTrail, false, false);
        public static readonly StaticEnemy StaticEnemy = StaticEnemy.Instance;
        public static readonly MovableBox MovableBox = MovableBox.Instance;
        public static readonly BoxesHero Hero = BoxesHero.Instance;

        /// <summary>
        /// Must stay below the four fields it reads. Static initializers run in textual order, so
        /// if this were declared earlier it would read those fields while still null and the type
        /// initializer would fail. Keys come from each object's Type, so two objects sharing a Type
        /// would make this initializer throw.
        /// </summary>
        private static readonly Dictionary<BoardObjectType, ABoxesBoardObject> s_boardObjects =
            new Dictionary<BoardObjectType, ABoxesBoardObject>
                {
                    { PlayerTrail.Type, PlayerTrail },
                    { MovableBox.Type, MovableBox },
                    { StaticEnemy.Type, StaticEnemy },
                    { Hero.Type, Hero }
                };

        /// <summary>
        /// Returns the single shared instance for the type. Any type other than the four registered
        /// ones throws ArgumentOutOfRangeException rather than returning null.
        /// </summary>
        public static ABoxesBoardObject Get(BoardObjectType type)
        {
            if (s_boardObjects.ContainsKey(type))
            {
                return s_boardObjects[type];
            }
            else
            {
                throw new ArgumentOutOfRangeException("type", type, "The board object " + type + " was not found in BoardFactory");
            }
        }

        /// <summary>
        /// Each match is one run of non-whitespace characters, so newlines and extra spaces only
        /// separate tokens and carry no layout meaning.
        /// </summary>
        private static readonly Regex s_lineMatcher = new Regex(@"\s*(?<tile>[^\s]+)", RegexOptions.Compiled);

        public static BoxesGameBoard ParseBoard(string boardStr)
        {
            // The tokens are reversed so that index 0 is the last token of the text. With the
            // index formula below, this makes the last text line row y = 0 and the first line the
            // top row.
            var m = s_lineMatcher.Matches(boardStr).Cast<Match>().Reverse().ToList();
            // The board is always square. A token count that is not a perfect square is floored:
            // 10 tokens give side 3, and only the last 9 tokens are read.
            int sideLength = (int)Math.Sqrt(m.Count);
            Location victoryLocation = null;
            var objs = new Dictionary<Location, ABoxesBoardObject>();
            var tiles = new Dictionary<Location, TileType>();
            bool has_hero = false;
            for (int y = 0; y < sideLength; y++)
            {
                for (int x = 0; x < sideLength; x++)
                {
                    var loc = new Location(x, y);
                    // Trace on a 3x3 grid with tokens t0..t8 in text order. (x=0, y=0) reads
                    // reversed index 2, which is t6, the first token of the last line. (x=2, y=2)
                    // reads index 6, which is t2, the end of the first line. So x runs left to
                    // right within a line.
                    var t = m[(y * sideLength) + (sideLength - 1 - x)].Groups["tile"].Value;
                    if (t.StartsWith("E"))
                    {
                        // This is an enemy, we have to do something special!
                        if (t.Length == 3)
                        {
                            // It also has a direction, so we need to use the line of sight enemy.
                            int visionLength = int.Parse(t.Substring(1, 1));
                            // The three-character form is E, a single-digit vision length, then a
                            // facing letter; for example, E2N looks two squares north. A non-digit
                            // in the middle makes int.Parse throw FormatException, and an unknown
                            // facing letter leaves Direction.None.
                            var direction = Direction.None;
                            switch (t.Substring(2))
                            {
                                case "W": direction = Direction.West;
                                    break;
                                case "S": direction = Direction.South;
                                    break;
                                case "N": direction = Direction.North;
                                    break;
                                case "E": direction = Direction.East;
                                    break;
                            }

                            // A fresh instance per enemy, since range and facing differ between
                            // enemies; any other E token length gives the shared static enemy.
                            objs.Add(loc, new LineOfSightEnemy(visionLength, direction));
                        }
                        else
                        {
                            objs.Add(loc, StaticEnemy.Instance);
                        }
                    }
                    else
                    {                       
                        // Every character of the token applies to the same square, so letters
                        // combine: YP is a yellow tile with the hero on it. Characters not listed
                        // below are ignored.
                        foreach (var c in t)
                        {
                            switch (c)
                            {
                                case '.':
                                    // Nothing, do nothing!
                                    break;
                                case 'X':
                                    break;
                                case 'D':
                                    tiles[loc] = TileType.FallThroughDeathTrapTile;
                                    break;
                                case 'V':
                                    // If several V appear, the last one visited wins; the scan
                                    // goes from row 0 upward, left to right.
                                    victoryLocation = loc;
                                    break;
                                case 'Y':
                                    tiles[loc] = TileType.YellowTile;
                                    break;
                                case 'B':
                                    tiles[loc] = TileType.BlueTile;
                                    break;
                                case 'R':
                                    tiles[loc] = TileType.RedTile;
                                    break;
                                case 'G':
                                    tiles[loc] = TileType.GreenTile;
                                    break;
                                case 'P':
                                    // A second P anywhere on the board throws before it is placed.
                                    if (has_hero)
                                    {
                                        throw new InvalidOperationException("Cannot have two player characters on the board.");
                                    }
                                    objs.Add(loc, BoxesHero.Instance);
                                    has_hero = true;
                                    break;
                                // objs.Add throws ArgumentException if the square already holds an
                                // object, as with a token P#.
                                case '#':
                                    objs.Add(loc, MovableBox.Instance);
                                    break;
                            }                            
                        }
                    }
                }
            }

            // The new board has width and height equal to the side length, and starts neither over
            // nor with a dead hero.
            return new BoxesGameBoard(sideLength, sideLength, false, false, victoryLocation, objs, tiles);
        }
    }
}
