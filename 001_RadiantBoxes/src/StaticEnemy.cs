/*
 * A lazily created single enemy instance; like every enemy it is movable and kills the hero.
 */
namespace Radiant.Boxes
{
    public sealed class StaticEnemy : Enemy
    {
        private static StaticEnemy s_instance;

        private StaticEnemy() : base(BoardObjectType.StaticEnemy)
        {
        }

        public static StaticEnemy Instance
        {
            get { return s_instance ?? (s_instance = new StaticEnemy()); }
        }
    }
}
