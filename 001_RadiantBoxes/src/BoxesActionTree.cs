/*
 * An action tree for the boxes game that replays itself on a board to judge a solution and renders
 * itself as text in two forms. IsCorrectSolution runs the tree through the base Perform and checks
 * only the last board it produces against the victory rule. Both display overrides recurse over
 * four node shapes: a simple action chained to a next node, and repeat-times, repeat-until and if
 * nodes, each with an inside and an outside branch. The generic subclass adds a map from actions
 * to tokens of the caller's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes.Action;
using Radiant.Core;
using Radiant.Core.ActionTree;

namespace Radiant.Boxes
{
    public class BoxesActionTree : ActionTree<BoxesGameBoard, ABoxesAction>
    {
        public BoxesActionTree(IActionTreeNode<BoxesGameBoard, ABoxesAction> root)
            : base(root)
        {
        }

        public BoxesActionTree(ActionTree<BoxesGameBoard, ABoxesAction> actionTree)
            : this(actionTree.Root)
        {
        }

        public bool IsCorrectSolution(BoxesGameBoard gameBoard)
        {
            if (gameBoard == null) throw new ArgumentNullException("gameState");

            // LastOrDefault gives null when Perform yields nothing, and that case counts as not
            // solved.
            var result = Perform(gameBoard).LastOrDefault();

            if (result == null) return false;

            return InVictoryState(result.GameBoard);
        }

        /// <summary>
        /// All three must hold: the hero is alive, inside the board and on the victory location. A
        /// killed hero standing on the victory cell still fails.
        /// </summary>
        public static bool InVictoryState(BoxesGameBoard gameBoard)
        {
            return !gameBoard.HeroKilled && gameBoard.WithinBoardBounds(gameBoard.HeroLocation) &&
                   gameBoard.HeroLocation == gameBoard.VictoryLocation;
        }

        /// <summary>
        /// Renders the tree as C-like code. Chained simple actions keep the same indent. A block's
        /// body is rendered at indent + 4 and what follows the block at the block's own indent.
        /// </summary>
        protected override string DisplayTreeNode(IActionTreeNode<BoxesGameBoard, ABoxesAction> node, int indent)
        {
            // A null child ends a chain or branch and renders as empty text, which callers test so
            // they can skip the joining newline.
            if (node == null) return "";

            // Each as-cast is null unless the node has that exact shape. A node matching none of
            // them falls through to the unknown text.
            var simpleActionNode = node as SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction>;
            var repeatTimesActionNode = node as TwoBranchNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction>;
            var repeatUntilActionNode = node as TwoBranchNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction>;
            var ifActionNode = node as TwoBranchNode<BoxesGameBoard, IfAction, ABoxesAction>;

            // Builds the indent as spaces. For example, indent 4 gives four spaces and indent 0
            // gives an empty string.
            string indentTxt = Enumerable.Repeat(" ", indent).Aggregate("", (str, i) => i + str);
            if (simpleActionNode != null)
            {
                // The next action in a chain keeps the same indent because a sequence is flat.
                var nextActionTxt = DisplayTreeNode(simpleActionNode.NextNode, indent);

                // The newline is added only when something follows, so the last statement of a
                // chain has no trailing newline.
                return indentTxt + node.Action.Name + "();" +
                       (!string.IsNullOrEmpty(nextActionTxt) ? "\n" + nextActionTxt : "");
            }
            else if (repeatTimesActionNode != null)
            {
                // Example at indent 0, a repeat of 3 around one action A: the name with (3), a
                // line with {, then "    A();", then }, then the outside text. An empty outside
                // branch still leaves a trailing newline.
                int repeatCount = repeatTimesActionNode.Action.RepeatCount;
                // In this format string, doubled braces produce literal braces.
                return string.Format("{0}{1} ({2})\n{0}{{\n{3}\n{0}}}\n{4}", indentTxt, repeatTimesActionNode.Action.Name, repeatCount,
                                     DisplayTreeNode(repeatTimesActionNode.InsideBranch, indent + 4),
                                     DisplayTreeNode(repeatTimesActionNode.OutsideBranch, indent));
            }
            else if (repeatUntilActionNode != null)
            {
                // The long form shows the condition's code representation, while the compact form
                // uses its Name.
                var conditionRepr = repeatUntilActionNode.Action.Condition.CodeRepresentation;

                return string.Format("{0}{1} ({2})\n{0}{{\n{3}\n{0}}}\n{4}", indentTxt, repeatUntilActionNode.Action.Name, conditionRepr,
                                     DisplayTreeNode(repeatUntilActionNode.InsideBranch, indent + 4),
                                     DisplayTreeNode(repeatUntilActionNode.OutsideBranch, indent));
            }
            else if (ifActionNode != null)
            {
                return string.Format("{0}{1} ({2})\n{0}{{\n{3}\n{0}}}\n{4}", indentTxt, ifActionNode.Action.Name, ifActionNode.Action.Condition.CodeRepresentation,
                                     DisplayTreeNode(ifActionNode.InsideBranch, indent + 4),
                                     DisplayTreeNode(ifActionNode.OutsideBranch, indent));
            }
            else
                return "Unknown ActionNode (" + node.Action.Name + ")";
        }

        /// <summary>
        /// Renders the same tree on one line. Chained simple actions are separated by spaces, and a
        /// block's body goes in braces after its name and argument. What follows the block is
        /// appended with no separator. Example: a repeat of 2 around A, followed by B, gives
        /// Name(2){A}B.
        /// </summary>
        protected override string DisplayCompactActionTree(IActionTreeNode<BoxesGameBoard, ABoxesAction> node)
        {
            if (node == null) return "";

            var simpleActionNode = node as SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction>;
            var repeatTimesActionNode = node as TwoBranchNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction>;
            var repeatUntilActionNode = node as TwoBranchNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction>;
            var ifActionNode = node as TwoBranchNode<BoxesGameBoard, IfAction, ABoxesAction>;

            if (simpleActionNode != null)
            {
                var nextActionTxt = DisplayCompactActionTree(simpleActionNode.NextNode);

                return node.Action.Name + (!string.IsNullOrEmpty(nextActionTxt) ? " " + nextActionTxt : "");
            }
            else if (repeatTimesActionNode != null)
            {
                int repeatCount = repeatTimesActionNode.Action.RepeatCount;
                return string.Format("{0}({1}){{{2}}}{3}", repeatTimesActionNode.Action.Name, repeatCount,
                                     DisplayCompactActionTree(repeatTimesActionNode.InsideBranch),
                                     DisplayCompactActionTree(repeatTimesActionNode.OutsideBranch));
            }
            else if (repeatUntilActionNode != null)
            {
                // Uses the condition's Name here, not its code representation.
                var conditionRepr = repeatUntilActionNode.Action.Condition.Name;

                return string.Format("{0}({1}){{{2}}}{3}", repeatUntilActionNode.Action.Name, conditionRepr,
                                     DisplayCompactActionTree(repeatUntilActionNode.InsideBranch),
                                     DisplayCompactActionTree(repeatUntilActionNode.OutsideBranch));
            }
            else if (ifActionNode != null)
            {
                return string.Format("{0}({1}){{{2}}}{3}", ifActionNode.Action.Name,
                                     ifActionNode.Action.Condition.Name,
                                     DisplayCompactActionTree(ifActionNode.InsideBranch),
                                     DisplayCompactActionTree(ifActionNode.OutsideBranch));
            }
            else
                return "Unknown ActionNode (" + node.Action.Name + ")";
        }
    }

    /// <summary>
    /// Adds a per-tree action-to-token map to the boxes tree; the token type is the caller's
    /// choice.
    /// </summary>
    public sealed class BoxesActionTree<TToken> : BoxesActionTree
    {
        /// <summary>
        /// One instance per closed generic type, with a null root. Every user of Empty reads the
        /// same token map object.
        /// </summary>
        public static readonly BoxesActionTree<TToken> Empty = new BoxesActionTree<TToken>(null, null);

        public BoxesActionTree(IActionTreeNode<BoxesGameBoard, ABoxesAction> root,
                               Dictionary<ABoxesAction, TToken> actionToTokenMap = null)
            : base(root)
        {
            // A null map is replaced with a new empty one, so every constructed tree starts with a
            // usable map.
            ActionToTokenMap = actionToTokenMap ?? new Dictionary<ABoxesAction, TToken>();
        }

        public Dictionary<ABoxesAction, TToken> ActionToTokenMap { get; private set; }
    }
}
