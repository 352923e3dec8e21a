using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A panel: draws the design for its Style over its area, then its children. Size is a
    /// fraction of the screen when SizeFormat is Relative and pixels when Absolute.
    /// </summary>
    public class GroupBox : Container
    {
        Vector2 size = Vector2.Zero;
        public Vector2 Size { get { return size; } set { size = value; } }

        Vector2Format sizeFormat = Vector2Format.Relative;
        public Vector2Format SizeFormat { get { return sizeFormat; } set { sizeFormat = value; } }

        GroupBoxStyle style = GroupBoxStyle.Basic;
        public GroupBoxStyle Style { get { return style; } set { style = value; } }

        /// <summary>
        /// Pixel width and height of the body, worked out on each Draw, so they hold the values of
        /// the last Draw. The body starts yOffset pixels below the top and its height excludes
        /// them, so the body and the offset together fill Size.
        /// </summary>
        public int sizeWidth;
        public int sizeHeight;

        /// <summary>
        /// Pixels by which the body and the children in Controls start below the top; set by
        /// CollapsableGroupBox to its header height, and 0 for a plain group box.
        /// </summary>
        public int yOffset;

        public override void Draw()
        {
            if (Visible)
            {
                CalculatePixelSize();
                DrawBackground();
                DrawControls();
            }
        }

        protected void CalculatePixelSize()
        {
            Vector2 pixelSize = ToPixels(size, sizeFormat);
            sizeWidth = (int)pixelSize.X;
            sizeHeight = (int)pixelSize.Y - yOffset;
        }

        /// <summary>
        /// Basic, Container, Hologram and Main_Menu use GroupBoxDesigns 0 to 3 (UI_Background,
        /// UI_Container, blankSprite, MainMenuGroupBox), tinted by the UI colour; None draws
        /// nothing.
        /// </summary>
        protected void DrawBackground()
        {
            if (style != GroupBoxStyle.None)
            {
                Vector2 screenPosition = ToScreenPosition;
                Texture2D design = UIManager.GroupBoxDesigns[(int)style - 1];
                UIManager.spriteBatch.Draw(design, new Rectangle((int)screenPosition.X, (int)screenPosition.Y + yOffset, sizeWidth, sizeHeight), UIManager.UIColour);
            }
        }
    }
}
