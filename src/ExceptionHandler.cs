using System;
using System.IO;
using System.Windows.Forms;
using SpeciesALRE.UI;

namespace SpeciesALRE
{
    /// <summary>
    /// The checks made before the game starts. Each one tells the player what is wrong and
    /// returns false, so the game can exit.
    /// </summary>
    public static class ExceptionHandler
    {
        static bool Fail(string message)
        {
            MessageBox.Show(message, "Species", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        public static bool NotStillInZipFile(Game1 game, string profilePath)
        {
            // A program started from inside a zip archive runs from a temporary copy of it.
            if (AppDomain.CurrentDomain.BaseDirectory.IndexOf(".zip", StringComparison.OrdinalIgnoreCase) != -1)
                return Fail("The game is still inside its zip file. Please extract the whole folder first, then start it from there.");
            return true;
        }

        /// <summary>
        /// A missing profile is written anew from the default settings.
        /// </summary>
        public static bool ProfileFileExists(Game1 game, string profilePath)
        {
            if (!File.Exists(profilePath))
                File.WriteAllText(profilePath, Profile.DefaultProfile);
            return true;
        }

        public static bool ContentFolderExists(Game1 game, string profilePath)
        {
            if (!Directory.Exists(game.Content.RootDirectory))
                return Fail("The Content folder was not found beside the game. Please reinstall the game.");
            return true;
        }

        public static bool ReferencedDLLsExist(Game1 game, string profilePath)
        {
            foreach (string dll in new string[] { "Microsoft.Xna.Framework.dll", "DotNetZip.dll" })
                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll)))
                    return Fail(dll + " was not found beside the game. Please reinstall the game.");
            return true;
        }

        public static bool HasPermissionToAccessOwnFolder(Game1 game, string profilePath)
        {
            try
            {
                using (FileStream profile = new FileStream(profilePath, FileMode.Open, FileAccess.ReadWrite)) { }
            }
            catch (UnauthorizedAccessException)
            {
                return Fail("The game may not write to its own folder. Please move it to a folder you can write to, or run it as administrator.");
            }
            return true;
        }

        /// <summary>
        /// Puts the default value back on the line of the setting that failed to load.
        /// </summary>
        public static void RepairProfileFile(Game1 game, string profilePath, IControlBoundSetting invalidSetting)
        {
            string[] defaults = Profile.DefaultProfile.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            string[] lines = File.ReadAllText(profilePath).Split(new string[] { "\r\n" }, StringSplitOptions.None);
            if (lines.Length < defaults.Length) Array.Resize(ref lines, defaults.Length);
            for (int i = 0; i < defaults.Length; i++)
                if (lines[i] == null || i == (int)invalidSetting.Name) lines[i] = defaults[i];
            File.WriteAllText(profilePath, string.Join("\r\n", lines));
        }
    }
}
