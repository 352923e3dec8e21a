// Stand-in for XNA 3.1 (MouseState): written from the game's calls; cursor position in the form's client area, buttons, and the wheel's total (120 a notch).
namespace Microsoft.Xna.Framework.Input
{
    public struct MouseState
    {
        internal MouseState(int x, int y, ButtonState leftButton, ButtonState rightButton, ButtonState middleButton, int scrollWheelValue)
        {
            X = x;
            Y = y;
            LeftButton = leftButton;
            RightButton = rightButton;
            MiddleButton = middleButton;
            ScrollWheelValue = scrollWheelValue;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState RightButton { get; private set; }
        public ButtonState MiddleButton { get; private set; }
        public int ScrollWheelValue { get; private set; }
    }
}
