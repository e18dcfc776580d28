/*
 * Checks game rules by parsing a layout and a program, running the program, and inspecting the
 * recorded steps. Run returns a list of StateActionPair, each holding an Action and a GameBoard.
 * Names flattens that list to action names for comparison. The tests cover fatal moves, enemy
 * beams blocked by boxes, box pushing, trails, how If, RepeatUntil and RepeatTimes record their
 * branches, the step cap, a game-over start, and the victory check.
 */
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using Radiant.Core;
using Xunit;

namespace Tests.Library
{
    /// <summary>
    /// Move outcomes and block kinds of a run. Layouts list rows top (highest Y) first.
    /// </summary>
    public class RulesTests
    {
        private static List<BoxesActionTree.StateActionPair> Run(string layout, string code)
        {
            var tree = new BoxesActionTree(BoxesParser.ParseTree(code));
            // ToList materialises the steps so tests can index and count them more than once.
            return tree.Perform(BoardFactory.ParseBoard(layout)).ToList();
        }

        private static string Names(List<BoxesActionTree.StateActionPair> steps)
        {
            return string.Join(" ", steps.Select(i => i.Action.Name));
        }

        [Theory]
        [InlineData(". . .  . . .  P D .", "MoveEast MoveEast", 1, 0)]
        [InlineData(". . .  . . .  P . .", "MoveWest MoveEast", -1, 0)]
        [InlineData(". . .  . . .  P E .", "MoveEast MoveEast", 1, 0)]
        [InlineData(". . .  . E1W .  P . .", "MoveNorth MoveEast", 0, 1)]
        public void AFatalMoveKillsTheHeroThereAndEndsTheRun(string layout, string code, int x, int y)
        {
            var steps = Run(layout, code);

            var last = steps.Single().GameBoard;
            // Both flags hold, which is why Single finds no second step.
            Assert.True(last.HeroKilled && last.IsGameOver);
            Assert.Equal(new Location(x, y), last.HeroLocation);
        }

        [Fact]
        public void ABoxInTheBeamShieldsTheHero()
        {
            // The hero moves from (2,2) to (2,1), in line with the enemy at (0,1). Only the first
            // layout puts a box at (1,1) between them.
            Assert.False(Run(". . P  E2E # .  . . .", "MoveSouth").Single().GameBoard.HeroKilled);
            Assert.True(Run(". . P  E2E . .  . . .", "MoveSouth").Single().GameBoard.HeroKilled);
        }

        [Theory]
        [InlineData("P # # .  . . . .  . . . .  . . . .", 2)]
        [InlineData("P # # #  . . . .  . . . .  . . . .", 2)]
        [InlineData("P # # D  . . . .  . . . .  . . . .", 1)]
        public void PushesTheRowAndDropsTheLastOffTheBoardOrIntoATrap(string layout, int boxesLeft)
        {
            // The hero at (0,3) pushes the row one cell east. Two boxes with room end at (2,3) and
            // (3,3). With three boxes, the one at (3,3) leaves the board. With a trap at (3,3),
            // the box landing there is lost, leaving one at (2,3).
            var last = Run(layout, "MoveEast").Single().GameBoard;

            Assert.Equal(new Location(1, 3), last.HeroLocation);
            Assert.False(last.HeroKilled);
            Assert.Equal(boxesLeft, last.BoardObjects.Count(i => i.Value.Type == BoardObjectType.MovableBox));
            Assert.Equal(BoardObjectType.MovableBox, last.BoardObjects[2, 3].Type);
        }

        [Fact]
        public void WalksOverATrail()
        {
            var objects = new Dictionary<Location, ABoxesBoardObject>
            {
                { new Location(0, 0), BoardFactory.Hero },
                { new Location(1, 0), BoardFactory.PlayerTrail }
            };
            // The board is built directly as 2 by 1, with the goal at (1,0), holding only the hero
            // and a trail tile.
            var board = new BoxesGameBoard(2, 1, false, false, new Location(1, 0), objects);

            var tree = new BoxesActionTree(BoxesParser.ParseTree("MoveEast"));

            Assert.True(tree.IsCorrectSolution(board));
            // Only one board object remains after the hero steps onto the trail.
            Assert.Single(tree.Perform(board).Last().GameBoard.BoardObjects);
        }

        [Theory]
        [InlineData("Y . .  . . .  P . .", "If(OnYellow){MoveEast}MoveNorth", "If MoveNorth")]
        [InlineData(". . .  . . .  Y P .", "MoveWest If(OnYellow){MoveNorth}MoveEast", "MoveWest If MoveNorth MoveEast")]
        [InlineData("Y . .  . . .  P . .", "RepeatUntil(OnYellow){MoveNorth}MoveEast", "RepeatUntil MoveNorth RepeatUntil MoveNorth RepeatUntil MoveEast")]
        [InlineData(". . .  . . .  YP . .", "RepeatUntil(OnYellow){MoveNorth}", "RepeatUntil")]
        [InlineData(". . .  . . .  P . .", "RepeatTimes(2){MoveEast}MoveNorth", "RepeatTimes MoveEast RepeatTimes MoveEast RepeatTimes MoveNorth")]
        public void BlocksRunTheirBranches(string layout, string code, string names)
        {
            // Blocks record their own step before each branch. From (0,0), RepeatUntil checks,
            // moves north twice to yellow at (0,2), checks a third time and stops, then MoveEast
            // runs. A false If adds only its own name, and a hero already on yellow gives a single
            // RepeatUntil.
            Assert.Equal(names, Names(Run(layout, code)));
        }

        [Fact]
        public void ABlockStepKeepsTheBoardItTested()
        {
            var steps = Run(". . .  . . .  Y P .", "MoveWest If(OnYellow){MoveNorth}");

            // The If step shares the board object of the MoveWest before it, since testing a
            // condition changes nothing.
            Assert.Same(steps[0].GameBoard, steps[1].GameBoard);
        }

        [Fact]
        public void AnEndlessLoopStopsAtTheStepCap()
        {
            var steps = Run(". . .  . . .  P . .", "RepeatUntil(OnRed){MoveNorth MoveSouth}");

            // North then south never lands on red, so the run is cut at exactly StepCap steps.
            Assert.Equal(BoxesActionTree.StepCap, steps.Count);
        }

        [Fact]
        public void AGameOverBoardGivesNoSteps()
        {
            var board = BoardFactory.ParseBoard("P V . .").WithGameOver(true);

            // A board already marked game over yields no steps at all.
            Assert.Empty(new BoxesActionTree(BoxesParser.ParseTree("MoveEast")).Perform(board));
        }

        [Fact]
        public void StandingOnTheGoalMidRunDoesNotWin()
        {
            var steps = Run(". . .  . . .  P V .", "MoveEast MoveEast");

            Assert.Equal(2, steps.Count);
            // Reaching V at (1,0) does not end the run. Both moves are recorded, and the final
            // board at (2,0) is not a victory.
            Assert.False(BoxesActionTree.InVictoryState(steps.Last().GameBoard));
        }
    }
}
