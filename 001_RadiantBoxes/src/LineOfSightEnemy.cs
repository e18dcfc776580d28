/*
 * An enemy with a vision length and a look direction, both fixed at construction. Like every enemy
 * it is movable and kills the hero, and inherited equality ignores both vision settings.
 */
using Radiant.Core;

namespace Radiant.Boxes
{
    public sealed class LineOfSightEnemy : Enemy
    {
        private readonly int _visionLength;
        private readonly Direction _lookDirection;

        public LineOfSightEnemy(int visionLength, Direction lookDirection)
            : base(BoardObjectType.LineOfSightEnemy)
        {
            _visionLength = visionLength;
            _lookDirection = lookDirection;
        }

        public int VisionLength
        {
            get { return _visionLength; }
        }

        public Direction LookInDirection
        {
            get { return _lookDirection; }
        }
    }
}
