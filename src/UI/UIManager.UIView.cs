using System.Collections.Generic;

namespace SpeciesALRE.UI
{
    public partial class UIManager
    {
        /// <summary>
        /// Which screen a UIView is; Update switches on it to run that screen's update. Loading is
        /// the screen shown while a world is built or loaded, which needs no update.
        /// </summary>
        public enum UIViewKey
        {
            None,
            MainMenu,
            NewWorld,
            LoadWorld,
            Loading,
            Options,
            Paused,
            Paused_SaveWorld,
            Paused_LoadWorld,
            Paused_Options,
            Compact,
            Creature,
            Species,
            Ecosystem,
            HighlightFilter,
            Devices,
            Rovers,
            Nursery,
            Paused_GameOver,
            UltraTime,
            Paused_Export,
            Paused_Import,
            Paused_Editor
        }

        /// <summary>
        /// One screen: the controls drawn while it is the active view. Views are told apart by
        /// reference.
        /// </summary>
        public class UIView
        {
            UIViewKey key;
            public UIViewKey Key { get { return key; } }

            List<Control> controls = new List<Control>();
            public List<Control> Controls { get { return controls; } }

            public UIView(UIViewKey key)
            {
                this.key = key;
            }

            /// <summary>
            /// Draws the controls in the order they were added, later ones over earlier ones.
            /// </summary>
            public void Draw()
            {
                for (int i = 0; i < controls.Count; i++)
                    Container.DrawChild(controls[i]);
            }
        }
    }
}
