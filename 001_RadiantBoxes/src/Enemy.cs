/*
 * Base for enemies, which are always movable and always kill the hero.
 */
namespace Radiant.Boxes
{
    public abstract class Enemy : ABoxesBoardObject
    {
        protected Enemy(BoardObjectType enemyType)
            : base(enemyType, true, true)
        {
        }
    }
}
