
/*
 * A view factory whose board-view and entity creation methods do nothing, for running without
 * visuals.
 */
namespace PuzzleCore
{
    public class HeadlessViewFactory : ViewFactory
    {
        public HeadlessViewFactory()
        {
        }

        public override void CreateBoardView(IntVector2 size, Grid grid)
        {
        }

        public override void Create(Entity e)
        {
        }
    }
}
