using System.Collections.Generic;
using System.Linq;
using Radiant.Core.Board;

namespace Radiant.Core
{
    /// <summary>
    /// What the action tree needs to know of any board: whether the game has ended.
    /// </summary>
    public interface IGameBoard
    {
        bool IsGameOver { get; }
    }

    /// <summary>
    /// Immutable board: the constructor copies the given objects and tiles (null means none), and
    /// the With methods return new boards. Cells with no tile read as DefaultTile.
    /// </summary>
    public abstract class AGameBoard<TBoard, TTile, TObject> : IGameBoard
        where TBoard : AGameBoard<TBoard, TTile, TObject>
        where TObject : ABoardObject
    {
        protected AGameBoard(int boardWidth, int boardHeight, bool isGameOver,
                             IAccessor<TObject> boardObjects, IAccessor<TTile> tiles)
        {
            BoardWidth = boardWidth;
            BoardHeight = boardHeight;
            IsGameOver = isGameOver;
            BoardObjects = new IAccessor<TObject>(boardObjects, null);
            Tiles = new IAccessor<TTile>(tiles, DefaultTile);
        }

        public int BoardWidth { get; private set; }

        public int BoardHeight { get; private set; }

        public bool IsGameOver { get; private set; }

        public IAccessor<TObject> BoardObjects { get; private set; }

        public IAccessor<TTile> Tiles { get; private set; }

        public abstract TTile DefaultTile { get; }

        public bool WithinBoardBounds(Location location)
        {
            return location != null && location.X >= 0 && location.X < BoardWidth &&
                   location.Y >= 0 && location.Y < BoardHeight;
        }

        public abstract TBoard WithBoardObjects(Dictionary<Location, TObject> boardObjects);

        public abstract TBoard WithGameOver(bool isGameOver);

        public abstract TBoard WithTiles(Dictionary<Location, TTile> tiles);
    }

    public static class AccessorExtensions
    {
        /// <summary>
        /// True when both hold the same stored entries, in any order. A stored default differs
        /// from a missing entry.
        /// </summary>
        public static bool ListEqual<T>(this IAccessor<T> a, IAccessor<T> b)
        {
            if (a == null || b == null) return ReferenceEquals(a, b);
            return a.Count() == b.Count() && a.All(i => b.Contains(i.Key) && Equals(i.Value, b[i.Key]));
        }
    }
}
