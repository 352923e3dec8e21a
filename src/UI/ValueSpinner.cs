using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A number with up and down arrows (GeneIcons[5] and [6]) and a text field. Pressing an arrow
    /// changes Value by Step; pressing the field lets the player type a number, which is taken on
    /// Enter or when the mouse is pressed elsewhere (Escape drops it). Both are kept within
    /// MinValue and MaxValue; setting Value from code is not limited.
    /// The mouse is worked out in Draw, like Button, and the keys in Update, which only types while
    /// the spinner was drawn since the last Update, so a spinner in a view that is not shown
    /// neither takes clicks nor keys.
    /// </summary>
    public class ValueSpinner : Control
    {
        float value = 0f;
        public float Value { get { return value; } set { this.value = value; } }

        /// <summary>
        /// Width of the text field as a fraction of the screen width.
        /// </summary>
        public float width = 0.05f;

        float minValue = 0f;
        public float MinValue { get { return minValue; } set { minValue = value; } }

        float maxValue = float.MaxValue;
        public float MaxValue { get { return maxValue; } set { maxValue = value; } }

        float step = 1f;
        public float Step { get { return step; } set { step = value; } }

        int decimalPlaces = 0;
        /// <summary>
        /// Decimal places shown when not typing.
        /// </summary>
        public int DecimalPlaces { get { return decimalPlaces; } set { decimalPlaces = value; } }

        Vector2 mousePosition;
        public Vector2 MousePosition { get { return mousePosition; } set { mousePosition = value; } }
        bool isMouseDown;
        public bool IsMouseDown { get { return isMouseDown; } set { isMouseDown = value; } }

        bool wasMouseDown = false;
        bool typing = false;
        bool enterWasDown = false;
        TextInputController textInput = new TextInputController();

        public void Update(KeyboardState kState)
        {
            bool enterDown = kState.IsKeyDown(Keys.Enter);

            if (!WasDrawnSinceLastUpdate())
            {
                if (typing)
                    StopTyping(true);
            }
            else if (typing)
            {
                if (kState.IsKeyDown(Keys.Escape))
                    StopTyping(false);
                else if (enterDown && !enterWasDown)
                    StopTyping(true);
                else
                    textInput.Update(kState);
            }
            enterWasDown = enterDown;
        }

        public override void Draw()
        {
            if (!Visible)
            {
                if (typing)
                    StopTyping(true);
                wasMouseDown = isMouseDown;
                return;
            }
            MarkDrawn();

            SpriteFont font = UIManager.genericSpriteFont;
            int height = LineHeight(font) + 4;
            int arrowSize = height / 2;
            Vector2 screenPosition = ToScreenPosition;

            Rectangle field = new Rectangle((int)screenPosition.X, (int)screenPosition.Y, (int)(width * Game1.screenWidth), height);
            Rectangle upArrow = new Rectangle(field.X + field.Width, field.Y, arrowSize, arrowSize);
            Rectangle downArrow = new Rectangle(field.X + field.Width, field.Y + arrowSize, arrowSize, arrowSize);
            Rectangle whole = new Rectangle(field.X, field.Y, field.Width + arrowSize, height);

            bool pressed = isMouseDown && !wasMouseDown;
            wasMouseDown = isMouseDown;

            if (pressed)
            {
                if (IsInside(mousePosition, upArrow))
                {
                    if (typing)
                        StopTyping(true);
                    value = MathHelper.Clamp(value + step, minValue, maxValue);
                }
                else if (IsInside(mousePosition, downArrow))
                {
                    if (typing)
                        StopTyping(true);
                    value = MathHelper.Clamp(value - step, minValue, maxValue);
                }
                else if (IsInside(mousePosition, field))
                {
                    if (!typing)
                    {
                        typing = true;
                        HasFocus = true;
                        textInput.HasFocus = true;
                        textInput.Text = FormatValue();
                    }
                }
                else if (typing)
                {
                    StopTyping(true);
                }
            }

            bool hovered = IsInside(mousePosition, whole);
            if (hovered)
                TakeFocus();

            UIManager.spriteBatch.Draw(UIManager.GroupBoxDesigns[0], field, typing ? Color.White : UIManager.UIColour);
            string shown = typing ? textInput.Text : FormatValue();
            UIManager.spriteBatch.DrawString(font, shown, new Vector2(field.X + 4, field.Y + 2), hovered || typing ? Color.Yellow : Color.White);
            UIManager.spriteBatch.Draw(UIManager.GeneIcons[5], upArrow, IsInside(mousePosition, upArrow) ? Color.Yellow : Color.White);
            UIManager.spriteBatch.Draw(UIManager.GeneIcons[6], downArrow, IsInside(mousePosition, downArrow) ? Color.Yellow : Color.White);

            if (hovered && !typing)
                DrawToolTip(new Vector2(whole.X + whole.Width + 8, whole.Y));

            base.Draw();
        }

        string FormatValue()
        {
            return value.ToString("F" + decimalPlaces, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Ends typing; when keeping, the typed number (read with the invariant culture, so "0.5"
        /// means a half everywhere) becomes the value within the bounds, and text that is not a
        /// number leaves the value as it was.
        /// </summary>
        void StopTyping(bool keep)
        {
            if (keep)
            {
                float typedValue;
                if (float.TryParse(NumericText(textInput.Text), NumberStyles.Float, CultureInfo.InvariantCulture, out typedValue))
                    value = MathHelper.Clamp(typedValue, minValue, maxValue);
            }
            typing = false;
            HasFocus = false;
            textInput.HasFocus = false;
        }

        /// <summary>
        /// Keeps only the characters a number can have, which also drops the caret that
        /// TextInputController adds to its text while blinking.
        /// </summary>
        internal static string NumericText(string text)
        {
            string numeric = "";
            foreach (char c in text)
            {
                if ((c >= '0' && c <= '9') || c == '.' || c == '-' || c == '+' || c == 'e' || c == 'E')
                    numeric += c;
            }
            return numeric;
        }
    }
}
