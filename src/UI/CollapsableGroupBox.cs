/*
 * A group box whose header strip toggles whether its body is drawn. Each Draw first hit-tests the
 * stored mouse position against the header and flips collapsed on a button release. It then
 * converts the size and header dimensions to pixels and draws the tinted header, then the header
 * controls, then the body through GroupBox.Draw unless collapsed. The box reads no input itself:
 * the caller must set MousePosition and IsMouseDown before every Draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    public class CollapsableGroupBox : GroupBox
    {
        bool collapsed = false;
        /// <summary>
        /// Cast to int to index UIManager.GroupBoxHeaderDesigns, so each style needs a matching
        /// entry there.
        /// </summary>
        GroupBoxHeaderStyle headerStyle = GroupBoxHeaderStyle.Basic;
        /// <summary>
        /// Fraction of screen height when SizeFormat is Relative, read as pixels otherwise.
        /// </summary>
        float headerHeight = 0.028f;
        float headerPadding = 0.0037f;
        List<Control> headerControls = new List<Control>();

        //Header height and padding in pixels
        int headerSizeHeight;
        int headerSizePadding;
        public bool Collapsed { get { return collapsed; } set { collapsed = value; } }

        public GroupBoxHeaderStyle HeaderStyle { get { return headerStyle; } set { headerStyle = value; } }
        public float HeaderHeight { get { return headerHeight; } set { headerHeight = value; } }
        public float HeaderPadding { get { return headerPadding; } set { headerPadding = value; } }
        public List<Control> HeaderControls { get { return headerControls; } set { headerControls = value; } }
        public Vector2 MousePosition { get { return mousePosition; } set { mousePosition = value; } }
        public bool IsMouseDown { get { return isMouseDown; } set { isMouseDown = value; } }

        Vector2 mousePosition;
        bool isMouseDown;

        bool wasMouseDown;

        public void AddHeaderControl(Control control)
        {
            // Header controls are drawn with the header even while the body is collapsed.
            control.Parent = this;
            headerControls.Add(control);
        }

        bool outsideScroll = false;
        public bool OutsideScroll { get { return outsideScroll; } set { outsideScroll = value; } }

        public override void Draw()
        {

            Color headerColour;
            // Blue marks a box flagged OutsideScroll; hovering over the header overrides either
            // colour with yellow.
            if (!OutsideScroll)
                headerColour = Color.White;
            else
                headerColour = Color.Blue;

            // Uses sizeWidth and headerSizeHeight from the previous visible Draw. On the first
            // call headerSizeHeight is 0, so the header cannot be hit until it has been drawn
            // once.
            if (MousePosition.X > ToScreenPosition.X && MousePosition.X < ToScreenPosition.X + sizeWidth)
            {
                if (MousePosition.Y > ToScreenPosition.Y && MousePosition.Y < ToScreenPosition.Y + headerSizeHeight)
                {
                    // Toggles only when the button goes from down to up over the header, so one
                    // click flips the state once and holding the button does nothing more.
                    if (!isMouseDown && wasMouseDown)
                    {
                        collapsed = !collapsed;
                    }
                    headerColour = Color.Yellow;
                }

            }
            // Saved after the test so the next call can detect a release.
            wasMouseDown = isMouseDown;

            if (Visible)
            {
                if (SizeFormat == Vector2Format.Relative)
                {
                    sizeWidth = (int)(Size.X * Game1.screenWidth);
                    // The body height excludes the header and padding. For example, on a
                    // 1080-pixel screen with Size.Y 0.5: body = (0.5 - 0.028 - 0.0037) x 1080 ->
                    // 505, header -> 30, padding 3.996 -> 3 after truncation.
                    sizeHeight = (int)((Size.Y - headerHeight - headerPadding) * Game1.screenHeight);

                    headerSizeHeight = (int)(headerHeight * Game1.screenHeight);
                    headerSizePadding = (int)(headerPadding * Game1.screenHeight);

                }
                else
                {
                    sizeWidth = (int)Size.X;
                    // In absolute mode the default header fractions truncate to 0 pixels, so
                    // HeaderHeight and HeaderPadding must be set in pixels there.
                    sizeHeight = (int)(Size.Y - headerHeight - headerPadding);

                    headerSizeHeight = (int)headerHeight;
                    headerSizePadding = (int)headerPadding;
                }

                //Hack to get controls to start below the header box
                yOffset = headerSizeHeight + headerSizePadding;

                // Each channel multiplies UIColour by the tint, both on 0-255, divided by 255x255
                // to give 0-1. White keeps UIColour, yellow removes blue, and blue keeps only the
                // blue channel.
                UIManager.spriteBatch.Draw(UIManager.GroupBoxHeaderDesigns[(int)headerStyle],
                    new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, sizeWidth, headerSizeHeight),
                    new Color(UIManager.UIColour.R * headerColour.R / (255f * 255f), UIManager.UIColour.G * headerColour.G / (255f * 255f), UIManager.UIColour.B * headerColour.B / (255f * 255f)));

                foreach (Control control in headerControls)
                {
                    control.Draw();
                }

                if (!collapsed)
                    base.Draw();
            }
        }
    }
}
