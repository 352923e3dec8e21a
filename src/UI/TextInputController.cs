/*
 * Turns raw keyboard state into typed text for one input field. Update is called once per frame
 * with the current KeyboardState. While HasFocus is set, it maps each newly pressed key to a
 * string through ConvertKeyToChar, filters some keys out and appends the result, treating Back as
 * a delete. A frame counter drives a blinking caret that Text adds when read, and the keys held at
 * the last update are remembered so that a held key types only once.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE.UI
{
    public class TextInputController
    {
        private string text = "";
        /// <summary>
        /// Counts Update calls from 0 to 30 and then wraps; Text shows the caret during the upper
        /// half of that cycle.
        /// </summary>
        private float timer = 0;
        /// <summary>
        /// Read by the filter in Update: allowEnter lets Enter through, and allowSymbolCharacters
        /// lets the nine blocked symbols through.
        /// </summary>
        private bool allowEnter = false;
        private bool allowSymbolCharacters = true;

        /// <summary>
        /// Keys that were down at the previous focused Update; it starts empty, so every key held
        /// at the first update counts as new.
        /// </summary>
        private Keys[] oldPressedKeys = new Keys[0];

        public bool HasFocus
        {
            get;
            set;
        }
        public string Text
        {
            get
            {
                // Trace: for timer values 0 to 14 the bare text is returned, and for 15 to 30 a
                // "|" is added at the end, so reading Text while the caret shows includes it.
                if (timer < 15) return text;
                else return text + "|";
            }
            set
            {
                text = value;
            }
        }

        public void Update(KeyboardState kState)
        {
            // Without focus the key history is not updated, but the caret timer below still runs.
            if (HasFocus)
            {
                Keys[] pressedKeys = kState.GetPressedKeys();
                if (oldPressedKeys != pressedKeys)
                {
                    foreach (Keys key in pressedKeys)
                    {
                        // Either Shift key selects the shifted character.
                        string keyAsString = ConvertKeyToChar(key, kState.IsKeyDown(Keys.LeftShift) || kState.IsKeyDown(Keys.RightShift));
                        // && binds tighter than ||, so the nine symbol tests form one group and
                        // allowSymbolCharacters overrides all of them; Enter passes only when
                        // allowEnter is set.
                        if ((key != Keys.Enter || allowEnter) && (keyAsString != "/" && keyAsString != "\\" && keyAsString != ":" && keyAsString != "*" && keyAsString != "?" && keyAsString != "\"" && keyAsString != ">" && keyAsString != "<" && keyAsString != "|" || allowSymbolCharacters))
                        {
                            // Only keys that were not down at the previous update are typed, so
                            // holding a key types it once rather than every frame.
                            if (!oldPressedKeys.Contains(key))
                            {
                                text += keyAsString;
                                // Back maps to the empty string, so the append above leaves text
                                // unchanged and this step drops the last character; on empty text
                                // it does nothing.
                                if (key == Keys.Back)
                                {
                                    if (text.Length > 0)
                                        text = text.Substring(0, text.Length - 1);
                                }
                            }
                        }
                    }
                }
                oldPressedKeys = pressedKeys;
            }
            // Trace: timer reaches 31 on the 31st call and resets to 0, which gives a caret cycle
            // of 31 updates.
            timer ++;
            if (timer > 30)
                timer = 0;
        }
        /// <summary>
        /// Maps a key to the text it types on a US layout, with the shift flag choosing the upper
        /// symbol; keys that are not listed return the empty string, which Update appends without
        /// effect.
        /// </summary>
        public static String ConvertKeyToChar(Keys key, Boolean shift)
        {
            switch (key)
            {
                // Arrows
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                    return string.Empty;

                // Symbols
                case Keys.Space:
                    return " ";

                case Keys.Enter:
                    return "\n";

                case Keys.Tab:
                    return "\t";

                case Keys.D0:
                    return (shift ? ")" : "0");

                case Keys.D1:
                    return (shift ? "!" : "1");

                case Keys.D2:
                    return (shift ? "@" : "2");

                case Keys.D3:
                    return (shift ? "#" : "3");

                case Keys.D4:
                    return (shift ? "$" : "4");

                case Keys.D5:
                    return (shift ? "%" : "5");

                case Keys.D6:
                    return (shift ? "^" : "6");

                case Keys.D7:
                    return (shift ? "&" : "7");

                case Keys.D8:
                    return (shift ? "*" : "8");

                case Keys.D9:
                    return (shift ? "(" : "9");

                // Numeric keypad keys ignore the shift flag.
                case Keys.NumPad0:
                    return "0";

                case Keys.NumPad1:
                    return "1";

                case Keys.NumPad2:
                    return "2";

                case Keys.NumPad3:
                    return "3";

                case Keys.NumPad4:
                    return "4";

                case Keys.NumPad5:
                    return "5";

                case Keys.NumPad6:
                    return "6";

                case Keys.NumPad7:
                    return "7";

                case Keys.NumPad8:
                    return "8";

                case Keys.NumPad9:
                    return "9";

                case Keys.Add:
                    return "+";

                case Keys.Subtract:
                    return "-";

                case Keys.Multiply:
                    return "*";

                case Keys.Divide:
                    return "/";

                case Keys.Decimal:
                    return ".";

                case Keys.A:
                    return (shift ? "A" : "a");

                case Keys.B:
                    return (shift ? "B" : "b");

                case Keys.C:
                    return (shift ? "C" : "c");

                case Keys.D:
                    return (shift ? "D" : "d");

                case Keys.E:
                    return (shift ? "E" : "e");

                case Keys.F:
                    return (shift ? "F" : "f");

                case Keys.G:
                    return (shift ? "G" : "g");

                case Keys.H:
                    return (shift ? "H" : "h");

                case Keys.I:
                    return (shift ? "I" : "i");

                case Keys.J:
                    return (shift ? "J" : "j");

                case Keys.K:
                    return (shift ? "K" : "k");

                case Keys.L:
                    return (shift ? "L" : "l");

                case Keys.M:
                    return (shift ? "M" : "m");

                case Keys.N:
                    return (shift ? "N" : "n");

                case Keys.O:
                    return (shift ? "O" : "o");

                case Keys.P:
                    return (shift ? "P" : "p");

                case Keys.Q:
                    return (shift ? "Q" : "q");

                case Keys.R:
                    return (shift ? "R" : "r");

                case Keys.S:
                    return (shift ? "S" : "s");

                case Keys.T:
                    return (shift ? "T" : "t");

                case Keys.U:
                    return (shift ? "U" : "u");

                case Keys.V:
                    return (shift ? "V" : "v");

                case Keys.W:
                    return (shift ? "W" : "w");

                case Keys.X:
                    return (shift ? "X" : "x");

                case Keys.Y:
                    return (shift ? "Y" : "y");

                case Keys.Z:
                    return (shift ? "Z" : "z");

                case Keys.OemOpenBrackets:
                    return (shift ? "{" : "[");

                case Keys.OemCloseBrackets:
                    return (shift ? "}" : "]");

                case Keys.OemComma:
                    return (shift ? "<" : ",");

                case Keys.OemPeriod:
                    return (shift ? ">" : ".");

                case Keys.OemMinus:
                    return (shift ? "_" : "-");

                case Keys.OemPlus:
                    return (shift ? "+" : "=");

                case Keys.OemQuestion:
                    return (shift ? "?" : "/");

                case Keys.OemSemicolon:
                    return (shift ? ":" : ";");

                case Keys.OemQuotes:
                    return (shift ? "\"" : "'");

                case Keys.OemPipe:
                    return (shift ? "|" : "\\");

                case Keys.OemTilde:
                    return (shift ? "~" : "`");
                // Covers Back, Delete, function keys and modifier keys, none of which produce
                // text.
                default:
                    return string.Empty;

            }
        }
    }
}
