/*
 * Plays the LevelEditor scene through Host.Run with a script of one command per line (wait, click,
 * mouse, key, type, print) and then inspects the result through LevelEditorController.CurrentBoard
 * and the objects in the scene. Each test gets its own temporary save and data folders.
 * DataFolderReader points Engine's data and Resources paths at the data folder when the host reads
 * the first line. Dispose resets the engine and deletes the folders, so tests in the Engine
 * collection start clean. Printed pairs each echoed print command with the line that follows it,
 * to tell found objects from missing ones.
 */
using System;
using System.IO;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Issue 9: the LevelEditor scene played through the host with a short script each, in a fresh save folder and
    /// a fresh data folder (so a saved level lands there, not in the repo's Resources).
    /// Tools: [1] Yellow [2] Red [4] Blue [5] FallThroughDeathTrap [9] PlayerCharacter [11] MovableBox [13] Victory.
    /// White tiles are listed row by row from (0,0), so on an all-white 3x3 board WhiteTile[i] is (i % 3, i / 3).
    /// </summary>
    [Collection("Engine")]
    public class EditorJobTests : IDisposable
    {
        private const string Tool = "click Canvas/Tools/List/TileManipulator(Clone)";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own pair of folders,
        /// and a restart within one test reuses the same save.
        /// </summary>
        private readonly string _save = Path.Combine(Path.GetTempPath(), "editor-job-" + Guid.NewGuid().ToString("N"));
        private readonly string _data = Path.Combine(Path.GetTempPath(), "editor-data-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(_save, true);
            if (Directory.Exists(_data))
            {
                Directory.Delete(_data, true);
            }
        }

        [Fact]
        public void A_painted_board_with_hero_and_goal_is_saved_and_loads_back_after_the_session_is_cleared()
        {
            // Painting a tile removes it from the WhiteTile list, so indices shift. Yellow goes on
            // [4], which is (1,1). The hero on [0] leaves (0,0) white. After that, [7] counts over
            // the remaining white tiles 0,1,2,3,5,6,7,8, so the goal lands on (2,2).
            var output = Run("wait 1\n" + Tool + "[1]\nmouse Board/WhiteTile(Clone)[4]\n" + Tool + "[9]\nmouse Board/WhiteTile(Clone)[0]\n"
                + Tool + "[13]\nmouse Board/WhiteTile(Clone)[7]\nclick Canvas/Buttons/OpenSavePanel\nwait 0.1\n"
                + "type Canvas/SavePanel/FileName EditorJob\nclick Canvas/SavePanel/Save\nclick Canvas/SavePanel/Close\n"
                + "click Canvas/Buttons/ClearSession\nwait 0.5\nprint Board/YellowTile(Clone)\nclick Canvas/Buttons/OpenLoadPanel\n"
                + "wait 0.1\nclick Canvas/LoadPanel/BoardList/FileSelector(Clone)[0]\nclick Canvas/LoadPanel/Load\nwait 0.5");

            Assert.True(File.Exists(Path.Combine(_data, "GameAssets/Resources/GeneratedLevels/EditorJob.json")));
            // The print between ClearSession and the load proves that the session clear removed
            // the yellow tile, so the later asserts can only pass through the load.
            Assert.Contains("not found: Board/YellowTile(Clone)", output);
            // Rows are printed from the top row (y = 2) down, so the P at the bottom left is the
            // hero at (0,0) and the V at the top right is the goal at (2,2).
            Assert.Equal(". . V \n. Y . \nP . . \n", Board().ToString().Replace("\r", ""));
            Assert.Equal(new Location(1, 1), Host.Find("Board/YellowTile(Clone)").GetComponent<Tile>().Location);
            Assert.NotNull(Host.Find("Board/WhiteTile(Clone)[0]/Hero(Clone)"));
        }

        [Fact]
        public void Placing_the_hero_twice_keeps_only_the_last_one()
        {
            // [3] is (0,1) and [4] is (1,1). A hero leaves its tile white, so the indices don't
            // shift between the two clicks.
            Run("wait 1\n" + Tool + "[9]\nmouse Board/WhiteTile(Clone)[3]\nmouse Board/WhiteTile(Clone)[4]\nwait 0.5");

            var board = Board();
            Assert.Equal(new Location(1, 1), board.HeroLocation);
            Assert.Single(board.BoardObjects, o => o.Value.Type == BoardObjectType.PlayerCharacter);
            var tiles = Host.Find("Board").GetComponentsInChildren<Tile>();
            Assert.Equal(new[] { new Location(1, 1) }, tiles.Where(t => t.transform.Find("Hero(Clone)") != null).Select(t => t.Location));
        }

        [Fact]
        public void A_trap_takes_neither_the_goal_nor_the_hero_nor_a_box_while_plain_tiles_do()
        {
            var trap = "mouse Board/FallThroughDeathTrapTile(Clone)\n";
            // The trap at [0] turns (0,0) into a trap tile, so the goal's [1] is (2,0). The goal,
            // hero and box tools are each tried on the trap. The box then goes on [0], which is
            // now (1,0).
            Run("wait 1\n" + Tool + "[5]\nmouse Board/WhiteTile(Clone)[0]\n" + Tool + "[13]\nmouse Board/WhiteTile(Clone)[1]\n" + trap
                + Tool + "[9]\n" + trap + Tool + "[11]\n" + trap + "mouse Board/WhiteTile(Clone)[0]\nwait 0.5");

            var board = Board();
            Assert.Equal(TileType.FallThroughDeathTrapTile, board.Tiles[0, 0]);
            Assert.Null(board.BoardObjects[0, 0]);
            Assert.False(board.ContainsHero);
            Assert.Equal(BoardObjectType.MovableBox, board.BoardObjects[1, 0].Type);
            Assert.Equal(new Location(2, 0), board.VictoryLocation);
        }

        [Fact]
        public void Ctrl_Z_steps_back_the_edits_newest_first_and_Ctrl_Y_redoes_them_oldest_first()
        {
            // The tiles shift the same way: yellow lands on (0,0), blue on (1,0) and red on (2,0).
            // The two undos remove red and then blue. The redos bring back blue first and then
            // red, which the prints and the final tile check follow.
            var output = Run("wait 1\n" + Tool + "[1]\nmouse Board/WhiteTile(Clone)[0]\n" + Tool + "[4]\nmouse Board/WhiteTile(Clone)[0]\n"
                + Tool + "[2]\nmouse Board/WhiteTile(Clone)[0]\nkey LeftControl+Z\nprint Board/RedTile(Clone)\nprint Board/BlueTile(Clone)\n"
                + "key LeftControl+Z\nprint Board/BlueTile(Clone)\nprint Board/YellowTile(Clone)\nkey LeftControl+Y\n"
                + "print Board/BlueTile(Clone)\nprint Board/RedTile(Clone)\nkey LeftControl+Y");

            Assert.Equal(new[] { "not", "BlueTile(Clone)", "not", "YellowTile(Clone)", "BlueTile(Clone)", "not" }, Printed(output));
            var board = Board();
            Assert.Equal(new[] { TileType.YellowTile, TileType.BlueTile, TileType.RedTile }, new[] { board.Tiles[0, 0], board.Tiles[1, 0], board.Tiles[2, 0] });
            Assert.Equal(TileType.RedTile, Host.Find("Board/RedTile(Clone)").GetComponent<Tile>().Type);
        }

        [Fact]
        public void Quitting_and_starting_again_with_the_same_save_restores_board_and_camera_and_undo_still_works()
        {
            Run("wait 1\nkey W\n" + Tool + "[1]\nmouse Board/WhiteTile(Clone)[0]\n" + Tool + "[4]\nmouse Board/WhiteTile(Clone)[0]\nwait 1");
            // The camera is read after the first session has ended, and is compared once the
            // second session has started from the same save.
            var camera = Camera.main.transform.position;

            var output = Run("wait 1\nprint Board/BlueTile(Clone)\nprint Board/YellowTile(Clone)\nkey LeftControl+Z\n"
                + "print Board/BlueTile(Clone)\nprint Board/YellowTile(Clone)\nkey LeftControl+Z");

            Assert.NotEqual(new Vector3(1, 7, -3), camera);
            Assert.Equal(camera, Camera.main.transform.position);
            Assert.Equal(new[] { "BlueTile(Clone)", "YellowTile(Clone)", "not", "YellowTile(Clone)" }, Printed(output));
            var board = Board();
            Assert.Equal(new[] { TileType.WhiteTile, TileType.WhiteTile }, new[] { board.Tiles[0, 0], board.Tiles[1, 0] });
        }

        /// <summary>
        /// Runs the script in the LevelEditor scene with this test's save folder; once the scene is built (the first
        /// line read), Application.dataPath and the Resources folder point into this test's data folder.
        /// </summary>
        private string Run(string script)
        {
            var output = new StringWriter();
            Host.Run(new[] { "--scene", "LevelEditor", "--save", _save }, new DataFolderReader(script, _data), output);
            return output.ToString();
        }

        private static BoxesGameBoard Board()
        {
            return Host.Find("LevelEditor").GetComponent<LevelEditorController>().CurrentBoard;
        }

        /// <summary>What each print found: the object's name, or "not" when it was not found.</summary>
        private static string[] Printed(string output)
        {
            var lines = output.Replace("\r", "").Split('\n');
            // For each "> print X" line, this takes the first word of the next line. A found
            // object gives its name, and "not found: X" gives "not".
            return lines.Select((l, i) => (l, i)).Where(p => p.l.StartsWith("> print ")).Select(p => lines[p.i + 1].Split(' ')[0]).ToArray();
        }

        private sealed class DataFolderReader : StringReader
        {
            private readonly string _data;
            private bool _started;

            public DataFolderReader(string script, string data) : base(script)
            {
                _data = data;
            }

            public override string ReadLine()
            {
                // The paths switch on the first ReadLine, not in the constructor, so whatever
                // Host.Run does before it reads the script still sees the engine's previous paths.
                if (!_started)
                {
                    _started = true;
                    Engine.DataPath = _data;
                    Engine.ResourcesFolder = Path.Combine(_data, "GameAssets", "Resources");
                }
                return base.ReadLine();
            }
        }
    }
}
