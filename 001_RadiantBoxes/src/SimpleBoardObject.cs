/*
 * A board object whose type, movability and lethality are all chosen by the caller.
 */
namespace Radiant.Boxes
{
    public class SimpleBoardObject : ABoxesBoardObject
    {
        public SimpleBoardObject(BoardObjectType type, bool isMovable, bool killsHero)
            : base(type, isMovable, killsHero)
        {
        }
    }
}
