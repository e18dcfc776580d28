/*
 * Checks that bad program text is refused and that saved boards and levels come back intact.
 * ParseTree must throw FormatException for malformed programs, accept a lower-case keyword, and
 * build new action objects on every parse. SavedGameBoard and LevelInfo must survive a
 * Newtonsoft.Json round trip with equal boards.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using Radiant.Boxes.Parser;
using Radiant.Core;
using Xunit;

namespace Tests.Library
{
    public class ParserAndDataTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("MoveUp")]
        [InlineData("OnStart")]
        [InlineData("3")]
        [InlineData("MoveNorth }")]
        [InlineData("MoveNorth $")]
        [InlineData("If(OnYellow) MoveNorth")]
        [InlineData("RepeatUntil(OnYellow) { MoveWest")]
        [InlineData("RepeatTimes(OnRed){MoveNorth}")]
        [InlineData("RepeatUntil(2){MoveNorth}")]
        [InlineData("If(Unset){MoveNorth}")]
        public void RefusesBadPrograms(string code)
        {
            // The cases cover empty text, an unknown name, a condition or number where an action
            // belongs, a stray brace or character, a block without braces, an unclosed block, a
            // block given the wrong argument kind, and the Unset condition. Each must surface as
            // FormatException.
            Assert.Throws<FormatException>(() => BoxesParser.ParseTree(code));
        }

        [Fact]
        public void ReadsTheTutorialTextAndBuildsFreshActions()
        {
            var root = BoxesParser.ParseTree("repeatuntil(OnYellow) { MoveWest }");
            var again = BoxesParser.ParseTree("repeatuntil(OnYellow) { MoveWest }");

            Assert.Equal(ActionType.RepeatUntil, root.Action.Type);
            // Size 2 counts the RepeatUntil node and its single MoveWest child.
            Assert.Equal(2, root.Size);
            // Two parses of the same text yield different action instances, so no action object is
            // shared between trees.
            Assert.NotSame(root.Action, again.Action);
        }

        [Fact]
        public void UnknownConditionTypeThrows()
        {
            // Outside the parser, looking up Unset fails as KeyNotFoundException, not
            // FormatException.
            Assert.Throws<KeyNotFoundException>(() => ConditionalFactory.GetCondition(ConditionType.Unset));
        }

        [Fact]
        public void SavedGameBoardSurvivesJson()
        {
            // Double spaces separate rows, top row first. So V, the third cell of the first of
            // three rows, lands at (2,2).
            var board = BoardFactory.ParseBoard("E2S . V  # YP .  E R D");

            var json = JsonConvert.SerializeObject(new SavedGameBoard(board));
            var loaded = JsonConvert.DeserializeObject<SavedGameBoard>(json).ToGameBoard();

            Assert.Equal(board, loaded);
            Assert.Equal(new Location(2, 2), loaded.VictoryLocation);
            // Enemy-covered tiles are checked in addition to board equality.
            Assert.Equal(board.AllEnemyCoveredTiles(), loaded.AllEnemyCoveredTiles());
        }

        [Fact]
        public void LevelInfoSurvivesJson()
        {
            var toolBox = new Dictionary<ActionType, int> { { ActionType.MoveNorth, 2 }, { ActionType.If, 1 } };
            var level = new LevelInfo(BoardFactory.ParseBoard("P . . V"), toolBox, 3, 5);

            var loaded = JsonConvert.DeserializeObject<LevelInfo>(JsonConvert.SerializeObject(level));

            Assert.Equal(level.GetGameBoard(), loaded.GetGameBoard());
            // The tool box dictionary and the sub-optimal token count must come back unchanged.
            Assert.Equal(toolBox, loaded.ToolBoxSetup);
            Assert.Equal(5, loaded.SubOptimalTokenCount);
        }
    }
}
