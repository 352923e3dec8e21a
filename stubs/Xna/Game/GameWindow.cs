// Stand-in for XNA 3.1 (GameWindow): written from the game's calls; the game's Windows Forms form, seen through its handle.
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        readonly Form form;

        internal GameWindow(Form form)
        {
            this.form = form;
        }

        public IntPtr Handle { get { return form.Handle; } }
    }
}
