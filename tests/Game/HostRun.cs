using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Tests.Game
{
    /// <summary>
    /// Runs of the host for the job tests, each in the test's own save folder.
    /// </summary>
    static class HostRun
    {
        /// <summary>Runs the script in the save folder, seeded with the prefs given as JSON members.</summary>
        public static string Run(string save, string script, string prefs = null, params string[] args)
        {
            Directory.CreateDirectory(save);
            if (prefs != null)
            {
                File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{" + prefs + "}");
            }
            var output = new StringWriter();
            Host.Run(args.Concat(new[] { "--save", save }).ToArray(), new StringReader(script), output);
            return output.ToString();
        }

        /// <summary>
        /// Opens the world map with the level as the last played and highest unlocked one, taps it (a selected level
        /// plays), then runs the script in the level scene.
        /// </summary>
        public static string PlayLevel(string save, int level, string script)
        {
            return Run(save, "wait 1\nclick Canvas/WorldMap/Content/Level" + level + "\nwait 4\n" + script,
                "\"FirstRun\":0,\"HasSeenUnlockAnim\":1,\"SeenStoryPageBeginning\":1,\"LastPlayedLevel\":" + level
                + ",\"UnlockedLevel\":" + level, "--scene", "WorldMap");
        }

        public static JObject Prefs(string save)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
        }
    }
}
