/*
 * Defines the nodes a program tree is built from. A simple node holds one action and the node
 * after it. A block node holds its action, its body and the node after the block, and a null link
 * ends a chain. Each node keeps its action at its own type, while the interfaces hand it out as
 * the shared action type the tree walks with. Size counts actions recursively along every link.
 */
namespace Radiant.Core.ActionTree
{
    public interface IActionTreeNode<TBoard, TAction>
    {
        TAction Action { get; }

        /// <summary>
        /// The number of actions in this node and all that follow it.
        /// </summary>
        int Size { get; }
    }

    public interface ISimpleActionNode<TBoard, TAction> : IActionTreeNode<TBoard, TAction>
    {
        IActionTreeNode<TBoard, TAction> NextNode { get; }
    }

    /// <summary>
    /// A block: InsideBranch is its body, OutsideBranch what follows the block.
    /// </summary>
    public interface ITwoBranchNode<TBoard, TAction> : IActionTreeNode<TBoard, TAction>
    {
        IActionTreeNode<TBoard, TAction> InsideBranch { get; }

        IActionTreeNode<TBoard, TAction> OutsideBranch { get; }
    }

    public class SimpleActionNode<TBoard, TNodeAction, TAction> : ISimpleActionNode<TBoard, TAction>
        where TNodeAction : TAction
    {
        public SimpleActionNode(TNodeAction action, IActionTreeNode<TBoard, TAction> nextNode)
        {
            Action = action;
            NextNode = nextNode;
        }

        public TNodeAction Action { get; private set; }

        /// <summary>
        /// Explicit implementation, so the tree walker sees the action as TAction while users of
        /// the class get TNodeAction.
        /// </summary>
        TAction IActionTreeNode<TBoard, TAction>.Action
        {
            get { return Action; }
        }

        public IActionTreeNode<TBoard, TAction> NextNode { get; private set; }

        public int Size
        {
            // Counts this node and the rest of the chain; a chain of three moves has size 3.
            get { return 1 + (NextNode == null ? 0 : NextNode.Size); }
        }
    }

    public class TwoBranchNode<TBoard, TNodeAction, TAction> : ITwoBranchNode<TBoard, TAction>
        where TNodeAction : TAction
    {
        public TwoBranchNode(TNodeAction action, IActionTreeNode<TBoard, TAction> insideBranch,
                             IActionTreeNode<TBoard, TAction> outsideBranch)
        {
            Action = action;
            InsideBranch = insideBranch;
            OutsideBranch = outsideBranch;
        }

        public TNodeAction Action { get; private set; }

        TAction IActionTreeNode<TBoard, TAction>.Action
        {
            get { return Action; }
        }

        public IActionTreeNode<TBoard, TAction> InsideBranch { get; private set; }

        public IActionTreeNode<TBoard, TAction> OutsideBranch { get; private set; }

        public int Size
        {
            get
            {
                // Example: an If with one move inside and one move after it gives 1 + 1 + 1 = 3.
                return 1 + (InsideBranch == null ? 0 : InsideBranch.Size) +
                       (OutsideBranch == null ? 0 : OutsideBranch.Size);
            }
        }
    }
}
