/*
 * Base of all board objects; MoveAction pushes only those reporting IsMovable.
 */
namespace Radiant.Core.Board
{
    public abstract class ABoardObject
    {
        public abstract bool IsMovable { get; }
    }
}
