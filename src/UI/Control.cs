using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// The root of the game's own widget tree. A control is placed by Position, read as a fraction
    /// of the screen when PositionFormat is Relative and as pixels when Absolute, and measured from
    /// its Parent's screen position (from the screen's top left when it has no parent).
    /// </summary>
    public class Control
    {
        Control parent;
        public Control Parent { get { return parent; } set { parent = value; } }

        Vector2 position = Vector2.Zero;
        public Vector2 Position { get { return position; } set { position = value; } }

        Vector2Format positionFormat = Vector2Format.Relative;
        public Vector2Format PositionFormat { get { return positionFormat; } set { positionFormat = value; } }

        bool hasFocus = false;
        public bool HasFocus { get { return hasFocus; } set { hasFocus = value; } }

        bool visible = true;
        public bool Visible { get { return visible; } set { visible = value; } }

        string toolTip = "";
        /// <summary>
        /// Shown in a box beside the control while the mouse is over it; empty shows nothing.
        /// </summary>
        public string ToolTip { get { return toolTip; } set { toolTip = value; } }

        /// <summary>
        /// The top left corner in screen pixels: the parent's screen position plus this control's
        /// own position. Children in a GroupBox's Controls list are also moved down by its yOffset,
        /// which is how a CollapsableGroupBox keeps its body below its header; its header controls
        /// are not in that list and so stay in the header.
        /// </summary>
        public Vector2 ToScreenPosition
        {
            get
            {
                Vector2 screenPosition = ToPixels(position, positionFormat);

                if (parent != null)
                {
                    screenPosition += parent.ToScreenPosition;

                    GroupBox groupBox = parent as GroupBox;
                    if (groupBox != null && groupBox.yOffset != 0 && groupBox.Controls.Contains(this))
                        screenPosition.Y += groupBox.yOffset;
                }
                return screenPosition;
            }
        }

        public virtual void Draw()
        {
        }

        /// <summary>
        /// Converts a relative (fraction of the screen) or absolute (pixel) vector to pixels.
        /// </summary>
        protected static Vector2 ToPixels(Vector2 value, Vector2Format format)
        {
            if (format == Vector2Format.Relative)
                return new Vector2(value.X * Game1.screenWidth, value.Y * Game1.screenHeight);
            else
                return value;
        }

        /// <summary>
        /// The height of one line of text in the font.
        /// </summary>
        protected static int LineHeight(SpriteFont font)
        {
            return (int)font.MeasureString("A").Y;
        }

        /// <summary>
        /// Strict comparisons, like Button's hit test: a point on an edge pixel counts as outside.
        /// </summary>
        protected static bool IsInside(Vector2 point, Rectangle area)
        {
            return point.X > area.X && point.X < area.X + area.Width && point.Y > area.Y && point.Y < area.Y + area.Height;
        }

        /// <summary>
        /// The first hovered control in a frame takes the focus, as Button does, so that the game
        /// does not also treat the click as one in the world.
        /// </summary>
        protected void TakeFocus()
        {
            if (UIManager.ActiveFocus == null)
            {
                hasFocus = true;
                UIManager.ActiveFocus = this;
            }
        }

        bool drawnSinceUpdate = false;

        /// <summary>
        /// Called from Draw. Update methods are called for every control the UIManager knows, also
        /// for those in views that are not shown, so the controls that take input in Update use
        /// this to ignore it while they are not drawn.
        /// </summary>
        protected void MarkDrawn()
        {
            drawnSinceUpdate = true;
        }

        /// <summary>
        /// True when Draw ran since the previous call; each call starts a new period.
        /// </summary>
        protected bool WasDrawnSinceLastUpdate()
        {
            bool drawn = drawnSinceUpdate;
            drawnSinceUpdate = false;
            return drawn;
        }

        /// <summary>
        /// Fills a rectangle with the plain white design (GroupBoxDesigns[2], blankSprite) tinted
        /// by the colour.
        /// </summary>
        protected static void DrawRectangle(Rectangle area, Color colour)
        {
            UIManager.spriteBatch.Draw(UIManager.GroupBoxDesigns[2], area, colour);
        }

        /// <summary>
        /// Draws a line of the given thickness from start to end with the plain white design.
        /// </summary>
        protected static void DrawLine(Vector2 start, Vector2 end, Color colour, float thickness)
        {
            Vector2 direction = end - start;
            float length = direction.Length();
            if (length <= 0f)
                return;

            Texture2D blank = UIManager.GroupBoxDesigns[2];
            float angle = (float)System.Math.Atan2(direction.Y, direction.X);
            // The texture is scaled to length by thickness pixels and turned about its left middle.
            UIManager.spriteBatch.Draw(blank, start, null, colour, angle, new Vector2(0f, blank.Height / 2f),
                new Vector2(length / blank.Width, thickness / blank.Height), SpriteEffects.None, 0f);
        }

        static GroupBox toolTipBox;
        static Label toolTipLabel;

        /// <summary>
        /// Draws ToolTip in a Basic box with its top left at the anchor, moved back onto the screen
        /// if it would run off the right or bottom edge. The box is 20 pixels wider and 8 taller
        /// than the text, like Button's tooltip.
        /// </summary>
        protected void DrawToolTip(Vector2 anchor)
        {
            if (toolTip == null || toolTip == "")
                return;

            if (toolTipBox == null)
            {
                toolTipBox = new GroupBox();
                toolTipBox.SizeFormat = Vector2Format.Absolute;
                toolTipBox.PositionFormat = Vector2Format.Absolute;

                toolTipLabel = new Label();
                toolTipLabel.PositionFormat = Vector2Format.Absolute;
                toolTipLabel.Position = new Vector2(10, 3);
                toolTipBox.AddControl(toolTipLabel);
            }

            Vector2 textSize = UIManager.genericSpriteFont.MeasureString(toolTip);
            Vector2 boxSize = new Vector2((int)textSize.X + 20, (int)textSize.Y + 8);

            if (anchor.X + boxSize.X > Game1.screenWidth)
                anchor.X = Game1.screenWidth - boxSize.X;
            if (anchor.Y + boxSize.Y > Game1.screenHeight)
                anchor.Y = Game1.screenHeight - boxSize.Y - 10;

            toolTipLabel.Font = UIManager.genericSpriteFont;
            toolTipLabel.Text = toolTip;
            toolTipBox.Size = boxSize;
            toolTipBox.Position = new Vector2((int)anchor.X, (int)anchor.Y);
            toolTipBox.Draw();
        }
    }
}
