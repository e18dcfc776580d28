/*
 * Builds program tree nodes for the parser: each method makes a fresh action and wraps it, with
 * the branches given, in a simple or a two-branch node. A fresh action per node matters because
 * actions compare by reference, so nodes made here never share one.
 */
namespace Radiant.Boxes.Action
{
    using Radiant.Core.ActionTree;

    /// <summary>
    /// Builds tree nodes, each with a new action instance.
    /// </summary>
    public static class ActionFactory
    {
        /// <summary>
        /// Only the four moves are simple actions; any other type throws ArgumentException.
        /// </summary>
        public static SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction> MakeSimpleNode(
            ActionType type, IActionTreeNode<BoxesGameBoard, ABoxesAction> next)
        {
            // MoveAction's constructor throws for any type but the four moves before a node
            // exists; next is null for the last action of a chain.
            return new SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction>(new MoveAction(type), next);
        }

        public static TwoBranchNode<BoxesGameBoard, IfAction, ABoxesAction> MakeIfNode(
            BoxesConditional condition, IActionTreeNode<BoxesGameBoard, ABoxesAction> inside,
            IActionTreeNode<BoxesGameBoard, ABoxesAction> outside)
        {
            return new TwoBranchNode<BoxesGameBoard, IfAction, ABoxesAction>(new IfAction(condition), inside, outside);
        }

        public static TwoBranchNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction> MakeRepeatUntilNode(
            BoxesConditional condition, IActionTreeNode<BoxesGameBoard, ABoxesAction> inside,
            IActionTreeNode<BoxesGameBoard, ABoxesAction> outside)
        {
            return new TwoBranchNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction>(new RepeatUntilAction(condition), inside, outside);
        }

        public static TwoBranchNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction> MakeRepeatTimesNode(
            int repeatCount, IActionTreeNode<BoxesGameBoard, ABoxesAction> inside,
            IActionTreeNode<BoxesGameBoard, ABoxesAction> outside)
        {
            // The count is not checked: with zero or less, EnterInside is false at the first test,
            // so the inside branch never runs.
            return new TwoBranchNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction>(new RepeatTimesAction(repeatCount), inside, outside);
        }
    }
}
