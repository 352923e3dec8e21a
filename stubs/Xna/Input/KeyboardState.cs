// Stand-in for XNA 3.1 (KeyboardState): written from the game's calls; the keys that were down when the state was taken.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public struct KeyboardState
    {
        readonly Keys[] pressedKeys;

        public KeyboardState(params Keys[] pressedKeys)
        {
            this.pressedKeys = pressedKeys;
        }

        public bool IsKeyDown(Keys key)
        {
            return pressedKeys != null && Array.IndexOf(pressedKeys, key) >= 0;
        }

        // A new array on every call: the game compares the arrays by reference.
        public Keys[] GetPressedKeys()
        {
            return pressedKeys == null ? new Keys[0] : (Keys[])pressedKeys.Clone();
        }
    }
}
