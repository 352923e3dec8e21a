using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures.AI;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// One emotion of the selected creature (UIManager.selectedCreature) as a bar: its name over a
    /// dark bar filled in proportion to the emotion's Value against MaxValue (full at or above
    /// it). While the mouse is over it, the emotion's description is shown as a tooltip.
    /// </summary>
    public class EmotionFillBar : Control
    {
        string emotionName;
        /// <summary>
        /// The key of the emotion in the creature's brain: Hunger, Anger, Amorousness,
        /// Discomfort, Fear or Fatigue.
        /// </summary>
        public string EmotionName { get { return emotionName; } set { emotionName = value; } }

        Vector2 size = new Vector2(0.1f, 0.02f);
        public Vector2 Size { get { return size; } set { size = value; } }

        Vector2Format sizeFormat = Vector2Format.Relative;
        public Vector2Format SizeFormat { get { return sizeFormat; } set { sizeFormat = value; } }

        float maxValue = 1f;
        public float MaxValue { get { return maxValue; } set { maxValue = value; } }

        Vector2 mousePosition;
        public Vector2 MousePosition { get { return mousePosition; } set { mousePosition = value; } }

        public EmotionFillBar(string emotionName)
        {
            this.emotionName = emotionName;
        }

        public override void Draw()
        {
            if (!Visible)
                return;

            Vector2 screenPosition = ToScreenPosition;
            Vector2 pixelSize = ToPixels(size, sizeFormat);
            Rectangle bar = new Rectangle((int)screenPosition.X, (int)screenPosition.Y, (int)pixelSize.X, (int)pixelSize.Y);

            Emotion emotion = null;
            if (UIManager.selectedCreature != null && UIManager.selectedCreature.brain != null)
                UIManager.selectedCreature.brain.emotions.TryGetValue(emotionName, out emotion);

            float fill = 0f;
            if (emotion != null && maxValue > 0f)
                fill = MathHelper.Clamp(emotion.Value / maxValue, 0f, 1f);

            bool hovered = IsInside(mousePosition, bar);

            DrawRectangle(bar, new Color(0, 0, 0, 160));
            DrawRectangle(new Rectangle(bar.X, bar.Y, (int)(bar.Width * fill), bar.Height), UIManager.UIColour);
            UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, emotionName, new Vector2(bar.X + 4, bar.Y + bar.Height / 2 - LineHeight(UIManager.genericSpriteFont) / 2), hovered ? Color.Yellow : Color.White);

            if (hovered && emotion != null)
            {
                ToolTip = emotion.Description;
                DrawToolTip(new Vector2(bar.X + bar.Width + 8, bar.Y));
            }

            base.Draw();
        }
    }
}
