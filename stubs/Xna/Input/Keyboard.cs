// Stand-in for XNA 3.1 (Keyboard): written from the game's calls; the keys held down, kept from the game form's key events.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        // In the order they went down.
        static readonly List<Keys> down = new List<Keys>();

        internal static void Attach(Form form)
        {
            form.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                Keys key = FromFormKey(e.KeyCode);
                if (!down.Contains(key)) down.Add(key);
            };
            form.KeyUp += delegate(object sender, KeyEventArgs e) { down.Remove(FromFormKey(e.KeyCode)); };
            // Keys let go while another window has the focus send no KeyUp here.
            form.Deactivate += delegate { down.Clear(); };
        }

        // The form reports Shift, Control and Alt without their side; they count as the left ones.
        static Keys FromFormKey(System.Windows.Forms.Keys key)
        {
            switch (key)
            {
                case System.Windows.Forms.Keys.ShiftKey: return Keys.LeftShift;
                case System.Windows.Forms.Keys.ControlKey: return Keys.LeftControl;
                case System.Windows.Forms.Keys.Menu: return (Keys)System.Windows.Forms.Keys.LMenu;
                default: return (Keys)key;
            }
        }

        public static KeyboardState GetState()
        {
            return new KeyboardState(down.ToArray());
        }
    }
}
