/*
 * Base for the boxes game's board pieces. Each instance fixes its type, whether it can be moved
 * and whether it kills the hero when it is built, and exposes them read-only. Equality and hashing
 * compare only type and movability, so two objects that differ only in KillsHero count as equal.
 */
using Radiant.Core.Board;
using System;

namespace Radiant.Boxes
{
    public abstract class ABoxesBoardObject : ABoardObject, IEquatable<ABoxesBoardObject>
    {
        private readonly bool _isMovable;
        private readonly bool _killsHero;
        private readonly BoardObjectType _type;

        protected ABoxesBoardObject(BoardObjectType type, bool isMovable, bool killsHero)
        {
            _type = type;
            _isMovable = isMovable;
            _killsHero = killsHero;
        }

        public override bool IsMovable
        {
            get { return _isMovable; }
        }

        public bool KillsHero
        {
            get { return _killsHero; }
        }

        public BoardObjectType Type
        {
            get { return _type; }
        }

        public bool Equals(ABoxesBoardObject other)
        {
            if (ReferenceEquals(this, other)) return true;
            if (other == null) return false;
            if (!_type.Equals(other._type)) return false;
            if (!_isMovable.Equals(other._isMovable)) return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ABoxesBoardObject);
        }

        public override int GetHashCode()
        {
            // Equal objects share type and movability, so their hashes agree. Example: a movable
            // object whose type casts to 3 hashes to -3, and an immovable one hashes to 3.
            return (int)_type * (_isMovable ? -1 : 1);
        }
    }
}
