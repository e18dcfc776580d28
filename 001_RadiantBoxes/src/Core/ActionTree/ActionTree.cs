using System.Collections.Generic;
using Radiant.Core.Actions;

namespace Radiant.Core.ActionTree
{
    /// <summary>
    /// A program: runs its nodes on a board and renders itself as text.
    /// </summary>
    public abstract class ActionTree<TBoard, TAction>
        where TBoard : class, IGameBoard
        where TAction : class, IAction<TBoard>
    {
        /// <summary>
        /// A run stops after this many steps, so a loop that never ends still gives a result.
        /// </summary>
        public const int StepCap = 1000;

        protected ActionTree(IActionTreeNode<TBoard, TAction> root)
        {
            Root = root;
        }

        public IActionTreeNode<TBoard, TAction> Root { get; private set; }

        public int Size
        {
            get { return Root == null ? 0 : Root.Size; }
        }

        /// <summary>
        /// One step per action performed, each with the board after it: a simple action changes
        /// the board, a block records the board it tested. If enters its inside branch once when
        /// its test holds, a loop before every pass its test allows; then the outside branch runs.
        /// The run ends at the first game-over board or at StepCap steps.
        /// </summary>
        public IEnumerable<StateActionPair> Perform(TBoard board)
        {
            var steps = new List<StateActionPair>();
            if (!board.IsGameOver)
            {
                Walk(Root, board, steps);
            }
            return steps;
        }

        /// <summary>
        /// Returns the board after the chain, or null once the run has ended.
        /// </summary>
        private static TBoard Walk(IActionTreeNode<TBoard, TAction> node, TBoard board, List<StateActionPair> steps)
        {
            while (node != null)
            {
                var simpleNode = node as ISimpleActionNode<TBoard, TAction>;
                if (simpleNode != null)
                {
                    board = node.Action.Perform(board);
                    if (!AddStep(steps, board, node.Action)) return null;
                    node = simpleNode.NextNode;
                    continue;
                }

                var twoBranchNode = (ITwoBranchNode<TBoard, TAction>)node;
                var block = (ITwoBranchAction<TBoard>)node.Action;
                for (int pass = 0; ; pass++)
                {
                    if (!AddStep(steps, board, node.Action)) return null;
                    if (!block.EnterInside(board, pass)) break;
                    board = Walk(twoBranchNode.InsideBranch, board, steps);
                    if (board == null) return null;
                    if (!block.IsLoop) break;
                }
                node = twoBranchNode.OutsideBranch;
            }
            return board;
        }

        private static bool AddStep(List<StateActionPair> steps, TBoard board, TAction action)
        {
            steps.Add(new StateActionPair(board, action));
            return !board.IsGameOver && steps.Count < StepCap;
        }

        public override string ToString()
        {
            return DisplayTreeNode(Root, 0);
        }

        public string ToCompactString()
        {
            return DisplayCompactActionTree(Root);
        }

        protected abstract string DisplayTreeNode(IActionTreeNode<TBoard, TAction> node, int indent);

        protected abstract string DisplayCompactActionTree(IActionTreeNode<TBoard, TAction> node);

        public class StateActionPair
        {
            public StateActionPair(TBoard gameBoard, TAction action)
            {
                GameBoard = gameBoard;
                Action = action;
            }

            public TBoard GameBoard { get; private set; }

            public TAction Action { get; private set; }
        }
    }
}
