// Stand-in for XNA 3.1 (Mouse): written from the game's calls; the mouse as the game form's mouse events last left it.
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public static class Mouse
    {
        static Form form;
        static int x, y, scrollWheelValue;
        static ButtonState left, right, middle;

        internal static void Attach(Form gameForm)
        {
            form = gameForm;
            form.MouseMove += delegate(object sender, MouseEventArgs e) { x = e.X; y = e.Y; };
            form.MouseDown += delegate(object sender, MouseEventArgs e) { SetButtons(e, ButtonState.Pressed); };
            form.MouseUp += delegate(object sender, MouseEventArgs e) { SetButtons(e, ButtonState.Released); };
            form.MouseWheel += delegate(object sender, MouseEventArgs e) { scrollWheelValue += e.Delta; };
        }

        static void SetButtons(MouseEventArgs e, ButtonState state)
        {
            x = e.X;
            y = e.Y;
            if ((e.Button & MouseButtons.Left) != 0) left = state;
            if ((e.Button & MouseButtons.Right) != 0) right = state;
            if ((e.Button & MouseButtons.Middle) != 0) middle = state;
        }

        public static MouseState GetState()
        {
            return new MouseState(x, y, left, right, middle, scrollWheelValue);
        }

        // Moves the cursor to (x, y) in the form's client area.
        public static void SetPosition(int x, int y)
        {
            Mouse.x = x;
            Mouse.y = y;
            if (form != null) Cursor.Position = form.PointToScreen(new System.Drawing.Point(x, y));
        }
    }
}
