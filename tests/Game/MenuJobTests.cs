/*
 * Plays menu, map and settings flows through the host. Each test passes a script, optional seed
 * prefs and host arguments to Run, which adds this instance's save folder and calls HostRun.Run.
 * The runs without --scene begin in MainMenu, as the first test's scene list shows. Tests check
 * the echoed "scene:" and print lines, objects found by path, Application.loadedLevelName and the
 * saved PlayerPrefs.json. Dispose resets the engine and deletes the per-test folder, so no test
 * sees another's progress or language.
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
    /// Issue 8's runs (menu, map, settings, parental lock, reset, HourOfCode certificate) played through the host
    /// with a short script each, in a fresh save folder.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobTests : IDisposable
    {
        /// <summary>
        /// The settings buttons sit under this layout. Each script clicks SettingsButton before any
        /// Layout entry.
        /// </summary>
        private const string Layout = "Canvas/SettingsMenu/SettingsButton/Mask/SettingsButtonLayout/";

        // Story seen, map intro done, level 1 won with 3 stars, level 2 unlocked, the rest locked.
        private const string MapPrefs = "\"FirstRun\":0,\"HasSeenUnlockAnim\":1,\"LastPlayedLevel\":1,\"LevelStars1\":3,"
            + "\"SeenStoryPageBeginning\":1,\"UnlockedLevel\":2";

        private readonly string _save = Path.Combine(Path.GetTempPath(), "menu-job-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(_save, true);
        }

        [Fact]
        public void First_start_plays_the_story_beginning_and_skipping_it_marks_it_seen_and_opens_the_map()
        {
            // Tap Play, give the story two seconds to load, then skip it.
            var output = Run("wait 1\nclick Canvas/PlayButton\nwait 2\nclick Canvas/SkipButton\nwait 1");

            // Keeps the lines the host prints for each scene load. Trim removes a trailing \r, and
            // Substring(7) cuts the seven characters of "scene: ".
            var scenes = output.Split('\n').Where(l => l.StartsWith("scene: ")).Select(l => l.Trim().Substring(7));
            // Each scene change passes through the Empty scene, so three real scenes give five
            // entries.
            Assert.Equal(new[] { "MainMenu", "Empty", "StoryBeginning", "Empty", "WorldMap" }, scenes);
            Assert.Equal(1, (int)Prefs()["SeenStoryPageBeginning"]);
        }

        [Fact]
        public void A_tap_on_a_locked_level_does_nothing_and_a_tap_on_an_unlocked_level_selects_it()
        {
            // MapPrefs unlock only up to level 2, so both taps on Level4 should change nothing.
            // Level2 then gets a single tap, which selects it without playing it.
            var output = Run("wait 1\nclick Canvas/WorldMap/Content/Level4\nwait 0.5\nclick Canvas/WorldMap/Content/Level4\nwait 2\n"
                + "print Canvas/WorldMap/Content/Level4/SelectedImage\nclick Canvas/WorldMap/Content/Level2\nwait 1",
                MapPrefs, "--scene", "WorldMap");

            // No "scene: Empty" means no scene load began, from either the locked taps or the
            // first tap on Level2.
            Assert.DoesNotContain("scene: Empty", output);
            Assert.Contains("SelectedImage (inactive)", output);
            Assert.True(Host.Find("Canvas/WorldMap/Content/Level2/SelectedImage").activeSelf);
            // Selecting Level2 takes the selection away from Level1, the seeded last played level.
            Assert.False(Host.Find("Canvas/WorldMap/Content/Level1/SelectedImage").activeSelf);
        }

        [Fact]
        public void The_chosen_language_changes_the_texts_and_is_kept_in_prefs_and_in_the_next_scene()
        {
            // The PlayButton text is printed before and after Icelandic is chosen. The script then
            // closes the window and panel and presses Play, which under MapPrefs leads to
            // WorldMap.
            var output = Run("wait 1\nprint Canvas/PlayButton/Text\nclick Canvas/SettingsMenu/SettingsButton\n"
                + "click " + Layout + "LanguageButton\nclick Canvas/LanguageWindow/Window/IcelandicButton\n"
                + "print Canvas/PlayButton/Text\nclick Canvas/LanguageWindow/Window/CloseButton\nclick Canvas/TransparencyPanel\n"
                + "wait 0.5\nclick Canvas/PlayButton\nwait 2", MapPrefs);

            Assert.Contains("Text text=\"Play\"", output);
            Assert.Contains("Text text=\"Spila\"", output);
            // The language is saved by its code, "is" for Icelandic.
            Assert.Equal("is", (string)Prefs()["Language"]);
            Assert.Equal("WorldMap", Application.loadedLevelName);
            // The WorldMap scene has its own Canvas/PlayButton, and its text comes up in Icelandic
            // too.
            Assert.Equal("Spila", Host.Find("Canvas/PlayButton/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void A_language_chosen_while_a_language_button_has_not_started_yet_moves_its_glow_too()
        {
            // A one-second run leaves the main menu loaded. The test then calls SelectLanguage on
            // the component directly, outside any script.
            Run("wait 1", MapPrefs);
            // The window was never opened, so its buttons are inactive and have not started.
            Host.Find("Canvas/LanguageWindow").GetComponent<LanguageWindow>().SelectLanguage(Language.ICELANDIC);

            // The glow moves off English and onto Icelandic even though neither button has
            // started.
            Assert.False(Host.Find("Canvas/LanguageWindow/Window/EnglishButton/Glow").activeSelf);
            Assert.True(Host.Find("Canvas/LanguageWindow/Window/IcelandicButton/Glow").activeSelf);
            Assert.Equal("is", (string)Prefs()["Language"]);
        }

        [Fact]
        public void The_parental_lock_refuses_a_short_hold_and_a_full_hold_opens_the_parents_window()
        {
            // A 2-second hold is too short. The two prints record the state after it: the parents
            // window hidden and the lock window still showing. A 3-second hold then unlocks.
            var output = Run("wait 1\nclick Canvas/SettingsMenu/SettingsButton\nclick " + Layout + "ParentsButton\nwait 0.5\n"
                + "hold Canvas/ParentalLockWindow/Window/LockButton 2\nwait 1\nprint Canvas/ParentsWindow/Window\n"
                + "print Canvas/ParentalLockWindow/Window\nhold Canvas/ParentalLockWindow/Window/LockButton 3\nwait 0.5");

            var lines = output.Split('\n').Select(l => l.Trim()).ToList();
            // The host echoes each print command as "> print path", and the next line holds its
            // result.
            Assert.StartsWith("Window (inactive", lines[lines.IndexOf("> print Canvas/ParentsWindow/Window") + 1]);
            Assert.StartsWith("Window sprite", lines[lines.IndexOf("> print Canvas/ParentalLockWindow/Window") + 1]);
            Assert.True(Host.Find("Canvas/ParentsWindow/Window").activeSelf);
            Assert.False(Host.Find("Canvas/ParentalLockWindow/Window").activeSelf);
        }

        [Fact]
        public void Reset_progress_clears_the_progress_but_keeps_the_language_and_the_mutes()
        {
            // A 3-second hold opens the parents window, and ResetProgressButton plus ConfirmButton
            // clear the progress. Language and both mutes are seeded beyond MapPrefs to show they
            // survive.
            Run("wait 1\nclick Canvas/SettingsMenu/SettingsButton\nclick " + Layout + "ParentsButton\n"
                + "hold Canvas/ParentalLockWindow/Window/LockButton 3\nclick Canvas/ParentsWindow/Window/ResetProgressButton\n"
                + "click Canvas/ResetProgressWindow/Window/ConfirmButton\nwait 0.5",
                MapPrefs + ",\"Language\":\"is\",\"MusicMuted\":1,\"SFXMuted\":1");

            var prefs = Prefs();
            Assert.Equal("is", (string)prefs["Language"]);
            Assert.Equal(1, (int)prefs["MusicMuted"]);
            Assert.Equal(1, (int)prefs["SFXMuted"]);
            // Progress keys are removed, not zeroed, so the JObject indexer gives null.
            Assert.Null(prefs["UnlockedLevel"]);
            Assert.Null(prefs["LevelStars1"]);
            Assert.Null(prefs["SeenStoryPageBeginning"]);
        }

        [Fact]
        public void HourOfCode_winning_the_last_level_4_and_returning_to_the_map_opens_the_certificate_window_and_level_2_does_not()
        {
            // In this template {0} is the level number and {1} the typed program. Braces inside a
            // string.Format argument are not parsed, so the programs' own braces need no doubling.
            const string Win = "click Canvas/WorldMap/Content/Level{0}\nwait 1\nclick Canvas/PlayButton\nwait 3\n"
                + "type Canvas/TabletUI/CodeInput {1}\nclick Canvas/TabletUI/RunCodeButton\nwait 10\n"
                + "click Canvas/TabletUI/ResultContainer/Panel/MapButton\nwait 2\nprint Canvas/CertificateWindow/Window\n";
            // The save starts empty, with the HourOfCode edition and map. Level 2 is won first,
            // then level 4, and each round prints the certificate window after returning to the
            // map.
            var output = Run("wait 1\n" + string.Format(Win, 2, "RepeatUntil(OnYellowTile){MoveWest}")
                + string.Format(Win, 4, "RepeatUntil(OnYellowTile){MoveWest}If(OnYellowTile){MoveWest}"),
                null, "--edition", "HourOfCode", "--scene", "HourOfCodeWorldMap");

            // The print after the level 2 round shows the window inactive. The one after level 4
            // shows it open, which the final check confirms.
            Assert.Contains("Window (inactive", output);
            Assert.Equal(3, (int)Prefs()["LevelStars2"]);
            Assert.Contains("scene: HourOfCodeLevelScene", output);
            Assert.Equal("HourOfCodeWorldMap", Application.loadedLevelName);
            Assert.True(Host.Find("Canvas/CertificateWindow/Window").activeSelf);
        }

        private string Run(string script, string prefs = null, params string[] args)
        {
            return HostRun.Run(_save, script, prefs, args);
        }

        private JObject Prefs()
        {
            return HostRun.Prefs(_save);
        }
    }
}
