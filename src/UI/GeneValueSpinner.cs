using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// One gene of the creature editor: the gene's kind (GeneIcons[0] discreet, [1] continuous, [2]
    /// while typing), a text field with the gene's value, up and down arrows (GeneIcons[3] and [4])
    /// and, when CheckboxVisible, the gene-pressure checkbox (GeneIcons[10] to [13]).
    /// The editor reads Text every frame and writes it into game.creatureEditorGenome, so the
    /// spinner only edits its text; ImportValue makes it take the genome's value instead.
    /// A spinner that nobody feeds (the facial feature list adds them at run time, outside the
    /// UIManager's active controls) reads the mouse from Game1.gMouse and the keys from the
    /// keyboard itself while it is drawn.
    /// </summary>
    public class GeneValueSpinner : Control
    {
        Game1 game;

        public GeneValueSpinner(Game1 game)
        {
            this.game = game;
        }

        int geneIndex;
        public int GeneIndex { get { return geneIndex; } set { geneIndex = value; } }

        string text = "";
        /// <summary>
        /// The value as typed, without the caret; the editor parses it with the invariant culture.
        /// </summary>
        public string Text { get { return text; } }

        bool importValue = true;
        /// <summary>
        /// While true, the next Update or Draw replaces the text with the value of
        /// game.creatureEditorGenome.GeneticValues[GeneIndex] and clears it. A new spinner starts
        /// with it set, so it first shows the genome's value.
        /// </summary>
        public bool ImportValue { get { return importValue; } set { importValue = value; } }

        bool isChecked = false;
        /// <summary>
        /// The gene-pressure checkbox.
        /// </summary>
        public bool Checked { get { return isChecked; } set { isChecked = value; } }

        bool checkboxVisible = false;
        public bool CheckboxVisible { get { return checkboxVisible; } set { checkboxVisible = value; } }

        /// <summary>
        /// Tint of the text field; the editor sets it red while the text is not a number.
        /// </summary>
        public Color backgroundTint = Color.White;

        Vector2 mousePosition;
        public Vector2 MousePosition { get { return mousePosition; } set { mousePosition = value; fedSinceDraw = true; } }
        bool isMouseDown;
        public bool IsMouseDown { get { return isMouseDown; } set { isMouseDown = value; fedSinceDraw = true; } }

        bool fedSinceDraw = false;
        bool updatedSinceDraw = false;
        bool wasMouseDown = false;
        bool typing = false;
        bool enterWasDown = false;
        TextInputController textInput = new TextInputController();

        public void Update(KeyboardState kState)
        {
            updatedSinceDraw = true;
            Import();

            if (!WasDrawnSinceLastUpdate())
            {
                if (typing)
                    StopTyping();
            }
            else
            {
                ReadKeys(kState);
            }
        }

        void ReadKeys(KeyboardState kState)
        {
            bool enterDown = kState.IsKeyDown(Keys.Enter);
            if (typing)
            {
                if ((enterDown && !enterWasDown) || kState.IsKeyDown(Keys.Escape))
                    StopTyping();
                else
                {
                    textInput.Update(kState);
                    text = ValueSpinner.NumericText(textInput.Text);
                }
            }
            enterWasDown = enterDown;
        }

        void Import()
        {
            if (importValue && game.creatureEditorGenome != null && geneIndex >= 0 && geneIndex < game.creatureEditorGenome.GeneticValues.Count)
            {
                // Anything being typed is dropped.
                typing = false;
                textInput.HasFocus = false;
                // "R" gives a text that parses back to the same float, so the editor, which writes
                // the text into the genome every frame, leaves an untouched gene exactly as it was.
                text = game.creatureEditorGenome.GeneticValues[geneIndex].ToString("R", CultureInfo.InvariantCulture);
                importValue = false;
            }
        }

        /// <summary>
        /// Discreet and mapped genes hold whole numbers, so their arrows step by 1; the others by
        /// 0.05.
        /// </summary>
        bool IsDiscreet
        {
            get
            {
                return (Genome.discreetIndices != null && Array.IndexOf(Genome.discreetIndices, geneIndex) >= 0)
                    || (Genome.mappedIndices != null && Array.IndexOf(Genome.mappedIndices, geneIndex) >= 0);
            }
        }

        public override void Draw()
        {
            if (!fedSinceDraw && Game1.gMouse != null)
            {
                mousePosition = new Vector2(Game1.gMouse.mousePositionX, Game1.gMouse.mousePositionY);
                isMouseDown = Game1.gMouse.leftButtonDown;
            }
            if (!updatedSinceDraw)
            {
                Import();
                ReadKeys(Keyboard.GetState());
            }
            fedSinceDraw = false;
            updatedSinceDraw = false;

            if (!Visible)
            {
                if (typing)
                    StopTyping();
                wasMouseDown = isMouseDown;
                return;
            }
            MarkDrawn();

            SpriteFont font = UIManager.genericSpriteFont;
            int height = LineHeight(font) + 4;
            int arrowSize = height / 2;
            Vector2 screenPosition = ToScreenPosition;

            Rectangle icon = new Rectangle((int)screenPosition.X, (int)screenPosition.Y, height, height);
            Rectangle field = new Rectangle(icon.X + icon.Width + 2, icon.Y, (int)(0.045f * Game1.screenWidth), height);
            Rectangle upArrow = new Rectangle(field.X + field.Width, field.Y, arrowSize, arrowSize);
            Rectangle downArrow = new Rectangle(field.X + field.Width, field.Y + arrowSize, arrowSize, arrowSize);
            Rectangle checkbox = new Rectangle(upArrow.X + arrowSize + 4, field.Y, height, height);
            Rectangle whole = new Rectangle(icon.X, icon.Y, (checkboxVisible ? checkbox.X + checkbox.Width : upArrow.X + arrowSize) - icon.X, height);

            bool pressed = isMouseDown && !wasMouseDown;
            bool released = !isMouseDown && wasMouseDown;
            wasMouseDown = isMouseDown;

            if (pressed)
            {
                if (IsInside(mousePosition, upArrow))
                    StepValue(1);
                else if (IsInside(mousePosition, downArrow))
                    StepValue(-1);
                else if (IsInside(mousePosition, field))
                {
                    if (!typing)
                    {
                        typing = true;
                        textInput.HasFocus = true;
                        textInput.Text = text;
                    }
                }
                else if (typing)
                    StopTyping();
            }

            bool overCheckbox = checkboxVisible && IsInside(mousePosition, checkbox);
            if (overCheckbox && released)
                isChecked = !isChecked;

            if (IsInside(mousePosition, whole))
                TakeFocus();

            Texture2D kind = typing ? UIManager.GeneIcons[2] : (IsDiscreet ? UIManager.GeneIcons[0] : UIManager.GeneIcons[1]);
            UIManager.spriteBatch.Draw(kind, icon, Color.White);
            UIManager.spriteBatch.Draw(UIManager.GroupBoxDesigns[0], field, backgroundTint);
            UIManager.spriteBatch.DrawString(font, typing ? textInput.Text : text, new Vector2(field.X + 4, field.Y + 2), typing ? Color.Yellow : Color.White);
            UIManager.spriteBatch.Draw(UIManager.GeneIcons[3], upArrow, IsInside(mousePosition, upArrow) ? Color.Yellow : Color.White);
            UIManager.spriteBatch.Draw(UIManager.GeneIcons[4], downArrow, IsInside(mousePosition, downArrow) ? Color.Yellow : Color.White);

            if (checkboxVisible)
            {
                // 10 False, 11 Hover, 12 True, 13 TrueHover.
                int checkboxIcon = (isChecked ? 12 : 10) + (overCheckbox ? 1 : 0);
                UIManager.spriteBatch.Draw(UIManager.GeneIcons[checkboxIcon], checkbox, Color.White);
            }

            base.Draw();
        }

        /// <summary>
        /// Moves the text's value one step; text that is not a number starts again from 0.
        /// </summary>
        void StepValue(int direction)
        {
            if (typing)
                StopTyping();

            float current;
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out current))
                current = 0f;

            float next = current + direction * (IsDiscreet ? 1f : 0.05f);
            if (!IsDiscreet)
                next = (float)Math.Round(next, 4);
            text = next.ToString("R", CultureInfo.InvariantCulture);
        }

        void StopTyping()
        {
            text = ValueSpinner.NumericText(textInput.Text);
            typing = false;
            textInput.HasFocus = false;
        }
    }
}
