/*
 * A lazily created single instance of a movable box that does not kill the hero. The private
 * constructor blocks any other instance.
 */
namespace Radiant.Boxes
{
    public sealed class MovableBox : ABoxesBoardObject
    {
        private static MovableBox s_instance;

        private MovableBox()
            : base(BoardObjectType.MovableBox, true, false)
        {
        }

        public static MovableBox Instance
        {
            get { return s_instance ?? (s_instance = new MovableBox()); }
        }
    }
}
