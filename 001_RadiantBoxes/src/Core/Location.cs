using System;

namespace Radiant.Core
{
    /// <summary>
    /// A board cell. Compared by value, so it works as a dictionary key, and == is null-safe.
    /// The single constructor's parameter names let Newtonsoft read it back.
    /// </summary>
    public sealed class Location : IEquatable<Location>
    {
        public static readonly Location Origin = new Location(0, 0);

        public Location(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public bool Equals(Location other)
        {
            if (ReferenceEquals(other, null)) return false;
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Location);
        }

        public override int GetHashCode()
        {
            return (X * 397) ^ Y;
        }

        public static bool operator ==(Location a, Location b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Location a, Location b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return "(" + X + "," + Y + ")";
        }
    }
}
