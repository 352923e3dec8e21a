using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A line (or lines) of text drawn with its top left at the control's screen position.
    /// </summary>
    public class Label : Control
    {
        string text = "";
        public string Text { get { return text; } set { text = value; } }

        SpriteFont font;
        /// <summary>
        /// UIManager.genericSpriteFont unless set.
        /// </summary>
        public SpriteFont Font
        {
            get
            {
                if (font == null)
                    return UIManager.genericSpriteFont;
                return font;
            }
            set { font = value; }
        }

        Color colour = Color.White;
        /// <summary>
        /// The text colour; its alpha fades the text.
        /// </summary>
        public Color Colour { get { return colour; } set { colour = value; } }

        int wordWrap = 0;
        /// <summary>
        /// Width in pixels at which lines are broken between words; 0 does not wrap.
        /// </summary>
        public int WordWrap { get { return wordWrap; } set { wordWrap = value; } }

        public override void Draw()
        {
            if (Visible && text != null && text != "")
            {
                SpriteFont drawFont = Font;
                string drawnText = text;
                if (wordWrap > 0)
                    drawnText = WrapText(drawFont, text, wordWrap);

                Vector2 screenPosition = ToScreenPosition;
                UIManager.spriteBatch.DrawString(drawFont, drawnText, new Vector2((int)screenPosition.X, (int)screenPosition.Y), colour);
            }

            base.Draw();
        }

        /// <summary>
        /// Breaks each line of the text between words so that no line is wider than maxWidth
        /// pixels; a single word wider than that keeps a line of its own.
        /// </summary>
        static string WrapText(SpriteFont font, string text, int maxWidth)
        {
            StringBuilder wrapped = new StringBuilder();
            string[] lines = text.Replace("\r\n", "\n").Split('\n');

            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0)
                    wrapped.Append('\n');

                string line = "";
                foreach (string word in lines[l].Split(' '))
                {
                    string candidate = line == "" ? word : line + " " + word;
                    if (line != "" && font.MeasureString(candidate).X > maxWidth)
                    {
                        wrapped.Append(line);
                        wrapped.Append('\n');
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                wrapped.Append(line);
            }
            return wrapped.ToString();
        }
    }
}
