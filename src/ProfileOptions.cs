/*
 * Holds the user settings in one static dictionary keyed by option, with typed properties that
 * read and write through it. LoadSettingsFromFile creates the settings when the dictionary is
 * empty, the push and pull methods move values between UI controls and the dictionary, and saving
 * and loading go through the settings one after another in the dictionary's enumeration order.
 * Screen width and height are plain fields parsed from the resolution setting only after a pull or
 * a load, so they lag behind that setting until then.
 */
using System.Collections.Generic;
using System.IO;
using SpeciesALRE.UI;

namespace SpeciesALRE
{
    public static class ProfileOptions
    {
        /// <summary>
        /// Names every setting after its key so each one knows its own option. Dictionary.Add
        /// throws on a key already present, so this can only run against an empty dictionary, which
        /// is how LoadSettingsFromFile calls it.
        /// </summary>
        private static void GenerateSettings()
        {
            allSettings.Add(ProfileOptionsEnum.Resolution, new ControlBoundString());
            allSettings.Add(ProfileOptionsEnum.IsFullScreen, new ControlBoundBool());
            allSettings.Add(ProfileOptionsEnum.VSync, new ControlBoundBool());

            // The two arguments are the setting's minimum and maximum.
            allSettings.Add(ProfileOptionsEnum.TerrainLODLevel, new ControlBoundFloat(3.5f, float.MaxValue));
            allSettings.Add(ProfileOptionsEnum.CreatureDrawCap, new ControlBoundInt(150, int.MaxValue));
            allSettings.Add(ProfileOptionsEnum.CreatureLODDetailCap, new ControlBoundInt(20, int.MaxValue));
            allSettings.Add(ProfileOptionsEnum.CreatureTotalCap, new ControlBoundInt(0, int.MaxValue));

            allSettings.Add(ProfileOptionsEnum.InvertMouse, new ControlBoundBool());
            allSettings.Add(ProfileOptionsEnum.MouseSensitivity, new ControlBoundFloat(0.01f, 10f));
            allSettings.Add(ProfileOptionsEnum.RestartOnMassExtinction, new ControlBoundBool());

            allSettings.Add(ProfileOptionsEnum.ShaderFormat, new ControlBoundString());


            allSettings.Add(ProfileOptionsEnum.MusicVolume, new ControlBoundFloat(0, 1f));

            allSettings.Add(ProfileOptionsEnum.DrawGrass, new ControlBoundBool());

            allSettings.Add(ProfileOptionsEnum.RoverControlMode, new ControlBoundString());

            allSettings.Add(ProfileOptionsEnum.MaxNumTrees, new ControlBoundInt(5000, int.MaxValue));

            foreach (KeyValuePair<ProfileOptionsEnum, IControlBoundSetting> keyValue in allSettings)
            {
                keyValue.Value.Name = keyValue.Key;
            }
        }

        /// <summary>
        /// These defaults hold until EstablishResolution runs; a failed TryParse there sets the
        /// field to 0, not back to its default.
        /// </summary>
        public static int screenWidth = 1280, screenHeight = 720;

        public static string resolution { get { return StringFromEnum(ProfileOptionsEnum.Resolution); } }
        public static bool isFullScreen { get { return BoolFromEnum(ProfileOptionsEnum.IsFullScreen); } }
        public static bool vSync { get { return BoolFromEnum(ProfileOptionsEnum.VSync); } }

        public static float terrainLODLevel { get { return FloatFromEnum(ProfileOptionsEnum.TerrainLODLevel); } }
        public static int creatureDrawCap { get { return IntFromEnum(ProfileOptionsEnum.CreatureDrawCap); } }
        public static int creatureLODDetailCap { get { return IntFromEnum(ProfileOptionsEnum.CreatureLODDetailCap); }
            set { ((ControlBoundInt)AllSettings[ProfileOptionsEnum.CreatureLODDetailCap]).SetValue(value);}
        }
        public static int creatureTotalCap { get { return IntFromEnum(ProfileOptionsEnum.CreatureTotalCap); }
            set { ((ControlBoundInt)AllSettings[ProfileOptionsEnum.CreatureTotalCap]).SetValue(value);} 
        }

        public static bool invertMouse { get { return BoolFromEnum(ProfileOptionsEnum.InvertMouse); } }
        public static float mouseSensitivity { get { return FloatFromEnum(ProfileOptionsEnum.MouseSensitivity); } }
        public static bool RestartOnMassExtinction { get { return BoolFromEnum(ProfileOptionsEnum.RestartOnMassExtinction); } }

        public static string ShaderFormat { get { return StringFromEnum(ProfileOptionsEnum.ShaderFormat); }
            set { ((ControlBoundString)AllSettings[ProfileOptionsEnum.ShaderFormat]).SetValue(value); }
        }


        public static float MusicVolume { get { return FloatFromEnum(ProfileOptionsEnum.MusicVolume); } }

        public static bool drawGrass
        {
            get { return BoolFromEnum(ProfileOptionsEnum.DrawGrass); }
            set { ((ControlBoundBool)AllSettings[ProfileOptionsEnum.DrawGrass]).SetValue(value); }
        }
        public static string directRoverControl
        {
            get { return StringFromEnum(ProfileOptionsEnum.RoverControlMode); }
            set { ((ControlBoundString)AllSettings[ProfileOptionsEnum.RoverControlMode]).SetValue(value); }
        }
        public static int MaximumNumberOfTrees { get { return IntFromEnum(ProfileOptionsEnum.MaxNumTrees);; }
            set { ((ControlBoundInt)AllSettings[ProfileOptionsEnum.MaxNumTrees]).SetValue(value);}
        }



        /// <summary>
        /// Each typed reader casts the entry to the class GenerateSettings registered for that key,
        /// as the property setters do. Using the wrong reader throws InvalidCastException, and a
        /// key that has not been registered yet throws KeyNotFoundException.
        /// </summary>
        static string StringFromEnum(ProfileOptionsEnum enumVal)
        {
            return ((ControlBoundString)AllSettings[enumVal]).Value;
        }

        static int IntFromEnum(ProfileOptionsEnum enumVal)
        {
            return ((ControlBoundInt)AllSettings[enumVal]).Value;
        }

        static bool BoolFromEnum(ProfileOptionsEnum enumVal)
        {
            return ((ControlBoundBool)AllSettings[enumVal]).Value;
        }

        static float FloatFromEnum(ProfileOptionsEnum enumVal)
        {
            return ((ControlBoundFloat)AllSettings[enumVal]).Value;
        }

        static Dictionary<ProfileOptionsEnum, IControlBoundSetting> allSettings = new Dictionary<ProfileOptionsEnum, IControlBoundSetting>();
        public static Dictionary<ProfileOptionsEnum, IControlBoundSetting> AllSettings
        {
            get { return allSettings; }
            // Replacing the dictionary drops every registered setting; if it is left empty, the
            // next LoadSettingsFromFile fills it again.
            set { allSettings = value; }
        }

        public static void BindControl(Control control, ProfileOptionsEnum profileOptionsEnum)
        {
            AllSettings[profileOptionsEnum].BindTo(control);
        }

        public static bool BoolFromYesNo(string input)
        {
            // Only "yes" in any letter case gives true; every other string, including "y" or
            // "true", gives false.
            if (input.ToLower() == "yes") return true;
            else return false;
        }

        public static string YesNoFomBool(bool input)
        {
            if (input) return "Yes";
            else return "No";
        }

        /// <summary>
        /// Pulls every setting from its control first, then parses the resolution again so
        /// screenWidth and screenHeight follow the new value.
        /// </summary>
        public static void PullSettingsFromControls()
        {
            foreach (IControlBoundSetting setting in AllSettings.Values)
            {
                setting.PullFromControl();
            }
            EstablishResolution();
        }

        private static void EstablishResolution()
        {
            // For "1920 x 1080" the split falls at 5, so width parses "1920" and height parses
            // "1080" once trimmed. Only a lowercase x splits. With none, the split becomes 0:
            // width parses an empty string to 0, and height parses the whole string minus its
            // first character.
            int indexOfSplit = resolution.IndexOf("x");
            if (indexOfSplit == -1) indexOfSplit = 0;
            int.TryParse(resolution.Substring(0, indexOfSplit).Trim(), out screenWidth);
            int.TryParse(resolution.Substring(indexOfSplit + 1).Trim(), out screenHeight);
        }

        public static void PushSettingsToControls()
        {
            foreach (IControlBoundSetting setting in AllSettings.Values)
                setting.PushToControl();
        }

        public static void SaveSettingsToFile(string gameOptionsFilepath)
        {
            // The StreamWriter constructor overwrites any file already at the path.
            StreamWriter F = new StreamWriter(gameOptionsFilepath);

            foreach (IControlBoundSetting setting in AllSettings.Values)
                setting.Save(F);

            F.Close();
        }

        public static bool LoadSettingsFromFile(string gameOptionsFilepath, out IControlBoundSetting erronousSetting)
        {
            // The reader opens before the try, so a missing file throws to the caller instead of
            // returning false.
            StreamReader F = new StreamReader(gameOptionsFilepath);

            if (AllSettings.Count == 0)
            {
                GenerateSettings();
            }

            erronousSetting = null;
            try
            {
                foreach (IControlBoundSetting setting in AllSettings.Values)
                {
                    // Set before each Load, so after a failure it holds the setting whose Load
                    // threw. After a full load it holds the last setting, not null.
                    erronousSetting = setting;
                    setting.Load(F);
                }

                F.Close();

                EstablishResolution();
            }
            catch
            {
                // Settings loaded before the failing one keep their new values; nothing is rolled
                // back.
                F.Close();
                return false;
            }

            return true;
        }
    }
}
