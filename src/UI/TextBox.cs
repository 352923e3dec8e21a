/*
 * Turns keyboard state into typed text for a focused label and draws a blinking caret. A key's
 * character is added once, on the first frame the key shows among the pressed keys. Update must
 * run once per frame: it keeps the previous frame's keys for that check and drives the frame
 * counter that Draw reads for the blink.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE.UI
{
    public class TextBox : Label
    {
        private bool allowEnter = false;
        public bool AllowEnter
        {
            get { return allowEnter; }
            set { allowEnter = value; }
        }

        private bool allowSymbolCharacters = false;
        public bool AllowSymbolCharacters
        {
            get { return allowSymbolCharacters; }
            set { allowSymbolCharacters = value; }
        }

        private bool hasFocus = false;
        public bool HasFocus
        {
            get { return hasFocus; }
            set { hasFocus = value; }
        }

        Keys[] oldPressedKeys = new Keys[0];

        public void Update(KeyboardState kState)
        {
            if (hasFocus)
            {
                Keys[] pressedKeys = kState.GetPressedKeys();

                if (oldPressedKeys != pressedKeys)
                {
                    //Some keys have just been pressed
                    foreach (Keys key in pressedKeys)
                    {
                        string charStr = TextInputController.ConvertKeyToChar(key, kState.IsKeyDown(Keys.LeftShift) || kState.IsKeyDown(Keys.RightShift));
                        
                        // Enter is dropped unless AllowEnter is set, and the characters / \ : * ?
                        // " > < | are dropped unless AllowSymbolCharacters is set.
                        if (key != Keys.Enter || AllowEnter)
                        
                            if ((charStr != @"/" && charStr != @"\" && charStr != ":" && charStr != "*" && charStr != "?" && charStr != "\"" && charStr != ">" && charStr != "<" && charStr != "|") || AllowSymbolCharacters)
                                if (!oldPressedKeys.Contains(key))
                                {
                                    Text += charStr;
                                    if (key == Keys.Back)
                                    {
                                        if (Text.Length > 0)
                                            Text = Text.Substring(0, Text.Length - 1);
                                    }
                                }
                    }
                }
                oldPressedKeys = pressedKeys;
            }

            // timer cycles through 0 to 30; Draw shows the caret while it is above 15, so the
            // caret is on for 15 of every 31 frames.
            timer++;
            if (timer > 30)
                timer = 0;
        }

        int timer = 0;
        public override void Draw()
        {
            // The caret is appended only for base.Draw and removed right after, so Text holds no
            // caret between frames.
            if (timer > 15)
                Text += "|";

            base.Draw();

            if (timer > 15)
                Text = Text.Substring(0, Text.Length - 1);
        }
    }
}
