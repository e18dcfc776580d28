/*
 * Plays the tutorial lessons through the host and checks how their pointing hands and toolbox
 * spawners react to each player step. Most tests play level 5 through PlayLevel5 and follow the If
 * lesson with the path constants: drop an If after the preset RepeatUntil, pick yellow, put
 * MoveWest inside the If, and press Play. The other tests cover the level 1 and level 2 hands and
 * the HourOfCode level 3 Repeat lesson. After finds the line a given print produced, and live
 * components and saved prefs are checked at the end. Dispose resets the engine and deletes the
 * per-test folder.
 */
using System;
using System.IO;
using System.Linq;
using Radiant.Boxes.Action;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Issue 7's If lesson (level 5: a preset, locked RepeatUntil(yellow){MoveWest}; the player adds If(yellow){MoveWest})
    /// played through the host from the world map, in a fresh save folder.
    /// </summary>
    [Collection("Engine")]
    public class TutorialJobTests : IDisposable
    {
        private const string Box = "Canvas/TabletUI/CodeView/ToolBox/";
        private const string CodeCanvas = "Canvas/TabletUI/CodeView/CodeCanvas";
        private const string Chain = CodeCanvas + "/OnStartPosition/OnStartToken(Clone)/Placement";
        /// <summary>
        /// The placement after the preset RepeatUntil, reached through the end container of its
        /// branch.
        /// </summary>
        private const string AfterRepeat = Chain + "/TwoBranchToken(Clone)/Token/BranchContainer/EndContainer/outsideBranchPlacement";
        /// <summary>
        /// Inside the If that DropIf places at AfterRepeat. The path exists only after DropIf has
        /// run.
        /// </summary>
        private const string InsideIf = AfterRepeat + "/TwoBranchToken(Clone)/Token/BranchContainer/InsideBranchPlacement";
        private const string Hands = "Canvas/IfTutorialManager/";

        /// <summary>
        /// The half-second wait lets the lesson move to its next step before the script goes on.
        /// </summary>
        private const string DropIf = "drag " + Box + "IfSpawner " + AfterRepeat + "\nwait 0.5\n";
        /// <summary>
        /// Yellow becomes the If's condition, the same color as the preset RepeatUntil's condition.
        /// </summary>
        private const string PickYellow = "click Canvas/TabletUI/ColorPicker/YellowButton\nwait 0.5\n";

        private readonly string _save = Path.Combine(Path.GetTempPath(), "tutorial-job-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(_save, true);
        }

        [Fact]
        public void The_If_lesson_moves_on_with_each_of_the_players_steps_and_its_program_wins()
        {
            // Each print records a hand at the step where the lesson should show it, between the
            // player's steps. The ten-second wait covers the whole winning run.
            var output = PlayLevel5("print " + Hands + "TwoBranchTokenDragger\n" + DropIf + "print " + Hands
                + "ColorPickerButtonPointer\nprint Canvas/TabletUI/ColorPicker/RedButton\n" + PickYellow + "print " + Hands
                + "SimpleTokenDragger\ndrag " + Box + "MoveWestSpawner " + InsideIf + "\nwait 1\nprint " + Hands
                + "PlayButtonPointer\nclick Canvas/TabletUI/TopRightCornerContainer/PlayButton\nwait 10");

            // "name @" is how the host printed these hands at their steps, while RedButton printed
            // as inactive at the color step.
            Assert.StartsWith("TwoBranchTokenDragger @", After(output, "TwoBranchTokenDragger"));
            Assert.StartsWith("ColorPickerButtonPointer @", After(output, "ColorPickerButtonPointer"));
            Assert.StartsWith("RedButton (inactive)", After(output, "RedButton"));
            Assert.StartsWith("SimpleTokenDragger @", After(output, "SimpleTokenDragger"));
            Assert.StartsWith("PlayButtonPointer @", After(output, "PlayButtonPointer"));
            var prefs = HostRun.Prefs(_save);
            Assert.Equal(3, (int)prefs["LevelStars5"]);
            // Winning level 5 unlocks level 6.
            Assert.Equal(6, (int)prefs["UnlockedLevel"]);
        }

        [Fact]
        public void Each_step_lets_only_its_taught_spawner_spawn_and_a_block_dropped_loose_is_taken_away()
        {
            // At the first step the script drags an untaught MoveWest and drops an If loose on the
            // Play button. Then it does the taught If and yellow steps, and finally drags a second
            // If into InsideIf, where MoveWest is the taught block.
            var output = PlayLevel5("print " + Box + "MoveWestSpawner\nprint " + Box + "IfSpawner\ndrag " + Box
                + "MoveWestSpawner " + AfterRepeat + "\ndrag " + Box + "IfSpawner Canvas/TabletUI/TopRightCornerContainer/PlayButton\n"
                + "wait 0.5\n" + DropIf + PickYellow + "drag " + Box + "IfSpawner " + InsideIf + "\nwait 0.5");

            // At the first step MoveWest prints as not interactable. The If spawner's line has no
            // interactable field.
            Assert.Contains("interactable=False", After(output, "MoveWestSpawner"));
            Assert.DoesNotContain("interactable", After(output, "IfSpawner"));
            // The preset MoveWest and the If are all: no MoveWest from the first step, no second If from the third,
            // the loose If gone from the canvas.
            Assert.Single(Host.Find(Chain).GetComponentsInChildren<SimpleToken>());
            // Two branch blocks on the chain: the preset RepeatUntil and the single taught If.
            Assert.Equal(2, Host.Find(Chain).GetComponentsInChildren<TwoBranchToken>().Length);
            // The same count over the whole canvas shows the loose If was removed.
            Assert.Equal(2, Host.Find(CodeCanvas).GetComponentsInChildren<TwoBranchToken>().Length);
            // At the last step only MoveWest is offered: the If spawner is off and MoveWest is on.
            Assert.False(Host.Find(Box + "IfSpawner").GetComponent<Selectable>().interactable);
            Assert.True(Host.Find(Box + "MoveWestSpawner").GetComponent<Selectable>().interactable);
        }

        [Fact]
        public void On_level_1_a_block_taken_from_the_lessons_hand_goes_into_the_program_and_the_lesson_moves_on()
        {
            // On level 1 the block hanging from the tutorial hand's pointer is taken straight from
            // the hand and dropped on the start slot.
            var output = HostRun.PlayLevel(_save, 1, "click Canvas/TutorialManager/HeroTutorial\nwait 1\ndrag Canvas/TutorialManager/"
                + "TokenDraggerHand/TutorialTokenDragger/pointer/SimpleToken(Clone) " + Chain + "\nwait 1");

            // The lesson, paused by the take, waits for no dragged block of the pool.
            Assert.DoesNotContain("Exception", output);
            // The chain holds exactly one block, and it is the hand's MoveWest.
            Assert.Equal(ActionType.MoveWest, Assert.Single(Host.Find(Chain).GetComponentsInChildren<SimpleToken>()).TokenType);
            // The Play button hand appearing shows the lesson went on to its next step.
            Assert.True(Host.Find("Canvas/TutorialManager/PlayButtonHand").activeSelf);
        }

        [Fact]
        public void On_level_2_the_hand_pointing_at_MoveNorth_pauses_for_a_drag_comes_back_without_one_and_goes_with_one()
        {
            const string Hand = "Canvas/TutorialManager/TokenPointerHand";
            // An untaught MoveWest is dropped first, and the hand is printed before and after a
            // half-second wait. Then the taught MoveNorth is dragged.
            var output = HostRun.PlayLevel(_save, 2, "drag " + Box + "MoveWestSpawner " + Chain + "\nprint " + Hand
                + "\nwait 0.5\nprint " + Hand + "\ndrag " + Box + "MoveNorthSpawner " + Chain + "\nwait 0.5");

            // The hand's pointer rests on the MoveNorth spawner.
            Assert.Equal(Host.Find(Box + "MoveNorthSpawner").transform.position, Host.Find(Hand + "/pointer").transform.position);
            // The first print shows the hand faded out after the untaught drop. A later print
            // without alpha shows it came back.
            Assert.StartsWith("TokenPointerHand alpha=0 @", After(output, "TokenPointerHand"));
            Assert.Contains("TokenPointerHand @", output);
            // After the MoveNorth drag the hand stays paused and fully transparent.
            Assert.Equal(TutorialState.Paused, Host.Find(Hand).GetComponent<TutorialHandPointer>().State);
            Assert.Equal(0, Host.Find(Hand).GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void HourOfCode_level_3_starts_the_Repeat_lesson()
        {
            // HourOfCode edition and map: tap level 3, press Play, and give the level four seconds
            // to start its lesson.
            HostRun.Run(_save, "wait 1\nclick Canvas/WorldMap/Content/Level3\nwait 1\nclick Canvas/PlayButton\nwait 4", null,
                "--edition", "HourOfCode", "--scene", "HourOfCodeWorldMap");

            Assert.True(Host.Find("Canvas/RepeatTutorialManager").GetComponent<RepeatTutorialManager>().IsInTutorialLevel);
            Assert.Equal(TutorialState.Playing, Host.Find("Canvas/RepeatTutorialManager/TwoBranchTokenDragger")
                .GetComponent<TutorialHandTokenDragger>().State);
        }

        /// <summary>The line printed for the first "print" command whose path ends with the name.</summary>
        private static string After(string output, string name)
        {
            // Lines are trimmed to drop a trailing \r and the indentation before matching.
            var lines = output.Split('\n').Select(l => l.Trim()).ToList();
            // Only the first print whose path ends in "/" + name matches. With no match FindIndex
            // gives -1, and the first output line is returned.
            return lines[lines.FindIndex(l => l.StartsWith("> print ") && l.EndsWith("/" + name)) + 1];
        }

        private string PlayLevel5(string script)
        {
            return HostRun.PlayLevel(_save, 5, script);
        }
    }
}
