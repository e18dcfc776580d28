/*
 * Holds the single shared player-character object, created on the first access to Instance without
 * any locking.
 */
namespace Radiant.Boxes
{
    using Location = Radiant.Core.Location;

    public class BoxesHero : ABoxesBoardObject
    {
        private static BoxesHero s_instance;

        public static BoxesHero Instance
        {
            get { return s_instance ?? (s_instance = new BoxesHero()); }
        }

        private BoxesHero()
            : base(BoardObjectType.PlayerCharacter, true, false)
        {

        }
    }
}
