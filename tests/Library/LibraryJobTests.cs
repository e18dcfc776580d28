/*
 * Exercises the library's main jobs end to end: printing a parsed board layout, round-tripping
 * programs between their long and compact printed forms, running a program to its verdict, and
 * gating the logger. Each test builds its own board or tree from text. The logging test instead
 * touches the static Logger state, and it sets Enabled back to true before it ends.
 */
using System.Linq;
using Radiant;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using Xunit;

namespace Tests.Library
{
    /// <summary>
    /// One test per job of the library's example.
    /// </summary>
    public class LibraryJobTests
    {
        [Fact]
        public void ParsesALayoutAndPrintsIt()
        {
            var board = BoardFactory.ParseBoard(". . V\n# D Y\nP . .");

            // Printing puts a space after every cell and a newline after every row. Carriage
            // returns are stripped so the check holds whatever line ending is emitted.
            Assert.Equal(". . V \n# D Y \nP . . \n", board.ToString().Replace("\r", ""));
        }

        [Fact]
        public void ParsesBothPrintedFormsAndRefusesBadText()
        {
            var compact = "MoveNorth If(OnRedTile){MoveEast}RepeatUntil(OnYellowTile){MoveWest}RepeatTimes(2){MoveSouth}";
            // ToString gives the long form. Reparsing it and printing compactly must give back the
            // original compact text, so both forms pass through the parser.
            var code = new BoxesActionTree(BoxesParser.ParseTree(compact)).ToString();

            Assert.Equal(compact, new BoxesActionTree(BoxesParser.ParseTree(code)).ToCompactString());
            Radiant.Core.ActionTree.IActionTreeNode<BoxesGameBoard, Radiant.Boxes.Action.ABoxesAction> node;
            // TryParseTree reports refusal through its return value instead of throwing.
            Assert.False(BoxesParser.TryParseTree("MoveNorth If(OnPurple){}", out node));
        }

        [Fact]
        public void RunsAProgramToItsVerdict()
        {
            var board = BoardFactory.ParseBoard(". . V\n. D .\nP . .");
            var tree = new BoxesActionTree(BoxesParser.ParseTree("MoveEast MoveEast MoveNorth MoveNorth"));

            // From P at (0,0), two east moves reach (2,0) and two north moves reach V at (2,2).
            // This path avoids the D at (1,1) and records one step per move.
            Assert.Equal(4, tree.Perform(board).Count());
            Assert.True(tree.IsCorrectSolution(board));
        }

        [Fact]
        public void LogsOnlyWhileEnabled()
        {
            Logger.Enabled = true;
            Logger.Info("library job test", new { Steps = 4 });
            Logger.Enabled = false;
            Logger.Info("library job test", new { Steps = 5 });
            // Restoring Enabled keeps later users of the static Logger recording.
            Logger.Enabled = true;

            // Only the enabled call was recorded, so exactly one entry matches. Its Steps detail
            // compares as the text 4.
            var entry = Logger.Log.Single(i => i.Message == "library job test");
            Assert.Equal("4", entry.Details["Steps"]);
        }
    }
}
