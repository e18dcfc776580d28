/*
 * Plays levels end to end through the host. Each test calls Play, which passes the level number
 * and a command script to HostRun.PlayLevel with this instance's save folder. The run opens the
 * world map on that level, taps it, and then performs the script's drags, clicks, prints and
 * waits. Afterwards the tests check three things: the host's text output, live scene objects
 * looked up by path through Host.Find or FindObjectsOfType, and the PlayerPrefs.json the host left
 * in the save folder. The folder name comes from a new Guid for each instance, and Dispose resets
 * the engine and deletes that folder, so one test's prefs and scene never reach the next.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Issue 6's job (build a program with blocks, run it, win or lose) played through the host: each test opens the
    /// world map in a fresh save folder with the level it plays as the last played one, taps it and plays.
    /// </summary>
    [Collection("Engine")]
    public class LevelJobTests : IDisposable
    {
        /// <summary>
        /// Prefix for every tablet UI path below, so a move of the tablet under the canvas changes
        /// only this string.
        /// </summary>
        private const string Ui = "Canvas/TabletUI/";
        /// <summary>
        /// Toolbox spawners are reached by appending names such as MoveWestSpawner. A drag from a
        /// spawner to a placement spawns a block there.
        /// </summary>
        private const string Box = Ui + "CodeView/ToolBox/";
        /// <summary>
        /// Placement right after the start block. A dropped block brings its own Placement child,
        /// so the second block of a chain is dropped on Slot + "/SimpleToken(Clone)/Placement".
        /// </summary>
        private const string Slot = Ui + "CodeView/CodeCanvas/OnStartPosition/OnStartToken(Clone)/Placement";
        private const string PlayButton = Ui + "TopRightCornerContainer/PlayButton";
        private const string Count = Ui + "TopRightCornerContainer/TokenCountText";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder under the
        /// temp path.
        /// </summary>
        private readonly string _save = Path.Combine(Path.GetTempPath(), "level-job-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Clears the engine state shared by the Engine collection before the next test. The
            // recursive delete then removes the prefs file and anything else the host wrote.
            Engine.Reset();
            Directory.Delete(_save, true);
        }

        [Fact]
        public void Level_1_a_move_dragged_onto_the_start_block_wins_saves_three_stars_and_unlocks_level_2()
        {
            // The HeroTutorial click is made before the drag. One MoveWest block goes on the start
            // slot, then Play, and five seconds let the run and its win finish.
            var output = Play(1, "click Canvas/TutorialManager/HeroTutorial\nwait 1\ndrag " + Box + "MoveWestSpawner " + Slot
                + "\nclick " + PlayButton + "\nwait 5");

            Assert.Contains("scene: OasisLevelScene", output);
            // The end tile after the single westward step.
            Assert.Equal(new Vector3(3, 0, 4.5f), Hero().transform.position);
            Assert.True(Host.Find(Ui + "ResultContainer/Panel").activeInHierarchy);
            // A one-block program earns 3 stars. UnlockedLevel rises from the seeded 1 to 2.
            Assert.Equal(3, (int)Prefs()["LevelStars1"]);
            Assert.Equal(2, (int)Prefs()["UnlockedLevel"]);
        }

        [Fact]
        public void Play_with_nothing_attached_flashes_the_empty_slot_and_runs_nothing()
        {
            // The print runs straight after Play, so it catches the slot while it shows the empty
            // sprite. The wait then gives any run time to appear in the output.
            var output = Play(4, "click " + PlayButton + "\nprint " + Slot + "\nwait 2");

            Assert.Contains("Placement sprite=EmptyPlacement", output);
            Assert.DoesNotContain("Analytics Simulation", output);
            // Level 4's start tile, which the other level 4 tests also use to show the hero did
            // not move or was put back.
            Assert.Equal(new Vector3(5, 0, 1), Hero().transform.position);
            Assert.False(Host.Find(Ui + "DebugUIPanel/DebugContainer").activeSelf);
        }

        [Fact]
        public void A_run_into_a_pit_ends_puts_the_board_back_brings_the_code_view_back_and_saves_no_stars()
        {
            // MoveWest then MoveSouth chained on level 4. The pit ends the run, and six seconds
            // cover the fall and the reset.
            var output = Play(4, "drag " + Box + "MoveWestSpawner " + Slot + "\ndrag " + Box + "MoveSouthSpawner " + Slot
                + "/SimpleToken(Clone)/Placement\nclick " + PlayButton + "\nwait 6");

            // The analytics line records the lost run: level 4, no stars, two blocks, and no
            // interruption by the player.
            Assert.Contains("Analytics Simulation {LevelID=4, NumberOfStars=0, TokenCount=2, UserInterrupted=False}", output);
            var hero = Hero();
            // After the reset the hero is back on the start tile and at full scale.
            Assert.Equal(new Vector3(5, 0, 1), hero.transform.position);
            Assert.Equal(Vector3.one, hero.transform.localScale);
            Assert.False(Host.Find(Ui + "DebugUIPanel/DebugContainer").activeSelf);
            // A lost run writes no LevelStars4 key, so the indexer gives null. UnlockedLevel stays
            // at the seeded 4.
            Assert.Null(Prefs()["LevelStars4"]);
            Assert.Equal(4, (int)Prefs()["UnlockedLevel"]);
            // The debug pointer slid down the code column, not toward world x 0.
            var content = Host.Find(Ui + "DebugUIPanel/DebugContainer/DebugCodeView/Content").transform;
            Assert.Equal(content.position.x, content.Find("Pointer").position.x);
        }

        [Fact]
        public void Played_twice_the_level_sends_each_steps_board_to_its_listeners_once()
        {
            // The handler is added to a static event, so it counts every board sent during the
            // whole host run below.
            int boards = 0;
            Action<Radiant.Boxes.BoxesGameBoard> count = board => boards++;
            GameController.OnGameBoardChanged += count;
            // One Play plus six seconds lets a losing run end. It is appended twice to run the
            // same program twice in one host session.
            const string PlayAndLose = "click " + PlayButton + "\nwait 6\n";
            Play(4, "drag " + Box + "MoveWestSpawner " + Slot + "\ndrag " + Box + "MoveSouthSpawner " + Slot
                + "/SimpleToken(Clone)/Placement\n" + PlayAndLose + PlayAndLose);

            // The level's start, then each run: its MoveWest and MoveSouth steps and the reset.
            Assert.Equal(1 + 2 * 3, boards);
        }

        [Fact]
        public void A_limited_toolbox_entry_counts_down_turns_off_at_zero_and_trashing_a_block_gives_it_back()
        {
            // One drag of a MoveNorth block onto the start slot. Each later drop lands in the same
            // slot.
            string north = "drag " + Box + "MoveNorthSpawner " + Slot + "\n";
            // Traced: three drags use up the entry (counter "0", count "3", spawner off). A fourth
            // drag at zero adds nothing, so the count text still reads "3". Dragging the chain's
            // first block onto a toolbox spawner trashes it, which gives the count "2", the
            // counter "1", the spawner back on, and two blocks left under Slot.
            var output = Play(2, north + north + north + "print " + Box + "MoveNorthSpawner\nprint " + Box
                + "MoveNorthSpawner/CounterText\n" + north + "print " + Count + "\ndrag " + Slot + "/SimpleToken(Clone) "
                + Box + "MoveEastSpawner");

            Assert.Contains("MoveNorthSpawner sprite=MoveNorthSpawner interactable=False", output);
            Assert.Contains("CounterText text=\"0\"", output);
            Assert.Contains("TokenCountText text=\"3\"", output);
            Assert.True(Host.Find(Box + "MoveNorthSpawner").GetComponent<Selectable>().interactable);
            Assert.Equal("1", Host.Find(Box + "MoveNorthSpawner/CounterText").GetComponent<Text>().text);
            Assert.Equal("2", Host.Find(Count).GetComponent<Text>().text);
            Assert.Equal(2, Host.Find(Slot).GetComponentsInChildren<SimpleToken>().Length);
        }

        [Fact]
        public void A_typed_program_that_does_not_parse_marks_the_field_red_and_runs_nothing_and_a_good_one_wins()
        {
            // RunCodeButton runs the program typed into CodeInput rather than the block chain.
            const string Run = "click " + Ui + "RunCodeButton\n";
            // MoveSouthWest is not a word the parser accepts, so the whole program is refused
            // before anything moves.
            var output = Play(4, "type " + Ui + "CodeInput MoveWest MoveSouthWest\n" + Run + "wait 2");

            Assert.Equal(Color.red, Host.Find(Ui + "CodeInput").GetComponent<Image>().color);
            Assert.DoesNotContain("Analytics Simulation", output);
            Assert.Equal(new Vector3(5, 0, 1), Hero().transform.position);

            // The second Play reuses the same folder, but PlayLevel rewrites PlayerPrefs.json from
            // its seed, so this run starts from the same prefs. The six steps walk around the pit
            // to a 3-star win.
            Play(4, "type " + Ui + "CodeInput MoveWest MoveWest MoveNorth MoveWest MoveWest MoveSouth\n" + Run + "wait 8");

            Assert.Equal(Color.green, Host.Find(Ui + "CodeInput").GetComponent<Image>().color);
            Assert.Equal(3, (int)Prefs()["LevelStars4"]);
        }

        [Fact]
        public void Walking_into_the_east_looking_enemys_sight_on_level_6_starts_its_kill_and_saves_no_stars()
        {
            // 1.8 seconds stops the script during the kill, after the two steps and before the run
            // ends, so the effects below are still active.
            Play(6, "type " + Ui + "CodeInput MoveNorth MoveNorth\nclick " + Ui + "RunCodeButton\nwait 1.8");

            // Assert.Single also requires level 6 to hold exactly one enemy vision.
            var vision = Assert.Single(UnityEngine.Object.FindObjectsOfType<LOSEnemyVision>());
            Assert.True(vision.transform.Find("LOS_EyeEffect/KillEffect").gameObject.activeSelf);
            Assert.True(Hero().DisintegrateParticles.gameObject.activeSelf);
            Assert.Null(Prefs()["LevelStars6"]);
        }

        /// <summary>
        /// Fails the test unless exactly one UnityHero exists in the loaded scene.
        /// </summary>
        private static UnityHero Hero()
        {
            return Assert.Single(UnityEngine.Object.FindObjectsOfType<UnityHero>());
        }

        private string Play(int level, string script)
        {
            return HostRun.PlayLevel(_save, level, script);
        }

        /// <summary>
        /// Reads the prefs file as the most recent host run left it.
        /// </summary>
        private JObject Prefs()
        {
            return HostRun.Prefs(_save);
        }
    }
}
