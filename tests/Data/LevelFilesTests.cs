/*
 * Checks the generated level data of the Normal and HourOfCode editions against a table of known
 * winning programs. In each edition folder, GameLevelList.json must name exactly the level files
 * beside it. Each named level is loaded into a board that must hold a hero and a goal, be won by
 * its program, and take that program within its OptimalTokenCount. A final check ties the levels
 * visited in both editions back to the table's keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using Xunit;

namespace Tests.Data
{
    public class LevelFilesTests
    {
        /// <summary>
        /// The program made for each level file, in the compact form.
        /// </summary>
        private static readonly Dictionary<string, string> s_winningPrograms = new Dictionary<string, string>
        {
            { "Level01_FirstStep", "MoveWest" },
            { "Level02_Climb", "MoveNorth MoveNorth MoveNorth MoveWest MoveWest" },
            { "Level03_RepeatLesson", "RepeatUntil(OnYellowTile){MoveWest}" },
            { "Level04_BoxAndPit", "MoveWest MoveWest MoveNorth MoveWest MoveWest MoveSouth" },
            { "Level05_IfLesson", "RepeatUntil(OnYellowTile){MoveWest}If(OnYellowTile){MoveWest}" },
            { "Level06_Lookout", "MoveNorth MoveEast RepeatUntil(OnRedTile){MoveNorth} RepeatUntil(OnYellowTile){MoveWest}" },
            { "HourOfCode01_FirstStep", "MoveWest" },
            { "HourOfCode02_Repeat", "RepeatUntil(OnYellowTile){MoveWest}" },
            { "HourOfCode03_RepeatLesson", "RepeatUntil(OnYellowTile){MoveWest}" },
            { "HourOfCode04_IfLesson", "RepeatUntil(OnYellowTile){MoveWest}If(OnYellowTile){MoveWest}" }
        };

        /// <summary>
        /// Walks up the parent folders from the test's output directory until one holds Game.sln,
        /// so the repo's level files are found from wherever the tests are built.
        /// </summary>
        private static string LevelsFolder()
        {
            var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "002_Assets", "GameAssets", "Resources", "GeneratedLevels");
        }

        [Fact]
        public void EveryListedLevelHasAHeroAGoalAndIsWonByItsProgram()
        {
            var checkedNames = new List<string>();
            foreach (var edition in new[] { "Normal", "HourOfCode" })
            {
                var folder = Path.Combine(LevelsFolder(), edition);
                var names = JsonConvert.DeserializeObject<string[]>(File.ReadAllText(Path.Combine(folder, "GameLevelList.json")));
                var files = Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension)
                                     .Where(name => name != "GameLevelList" && name != "EnvironmentList");
                // Both sides are sorted, so the order of the list doesn't matter, but a missing,
                // extra or repeated name fails; for example, a list naming Level02_Climb twice
                // against one such file has one name too many.
                Assert.Equal(files.OrderBy(name => name), names.OrderBy(name => name));

                foreach (var name in names)
                {
                    var level = JsonConvert.DeserializeObject<LevelInfo>(File.ReadAllText(Path.Combine(folder, name + ".json")));
                    var board = level.GetGameBoard();

                    Assert.True(board.ContainsHero, name + " has no hero");
                    Assert.True(board.VictoryLocation != null, name + " has no goal");
                    // A listed level with no entry in the table makes the dictionary indexer
                    // throw, so every level added to a list needs its program here.
                    var tree = new BoxesActionTree(BoxesParser.ParseTree(s_winningPrograms[name]));
                    Assert.True(tree.IsCorrectSolution(board), name + " is not won by " + s_winningPrograms[name]);
                    Assert.True(tree.Size <= level.OptimalTokenCount, name + " gives its program less than three stars");
                    checkedNames.Add(name);
                }
            }
            // This is the reverse check: a table entry whose level is listed in neither edition
            // fails here.
            Assert.Equal(s_winningPrograms.Keys.OrderBy(name => name), checkedNames.OrderBy(name => name));
        }
    }
}
