namespace Radiant.Core.Actions
{
    using Radiant.Core.Conditon;

    public interface IAction<TBoard>
    {
        string Name { get; }

        /// <summary>
        /// Returns the board after the action; blocks return it unchanged.
        /// </summary>
        TBoard Perform(TBoard board);
    }

    /// <summary>
    /// A block with an inside branch. Before each pass the tree asks whether to enter it; a block
    /// that is no loop is asked once.
    /// </summary>
    public interface ITwoBranchAction<TBoard> : IAction<TBoard>
    {
        bool IsLoop { get; }

        bool EnterInside(TBoard board, int passesDone);
    }

    public interface IConditionalAction<TBoard, out TCondition> where TCondition : AConditional<TBoard>
    {
        TCondition Condition { get; }
    }
}
