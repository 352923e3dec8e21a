using Microsoft.Xna.Framework;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A group box whose content can be zoomed with the mouse wheel about the cursor. ZoomPan is
    /// the part of the screen, in screen pixels, that is shown enlarged to the whole screen: a
    /// point q on the screen is drawn at (q - ZoomPan's top left) / (ZoomPan's size / the screen's
    /// size). It starts as the whole screen (no zoom), and is kept so that the control's own area
    /// stays covered, so zooming never shows anything outside the content.
    /// grid is a PictureBox the size of the control, tiled and zoomed with ZoomPan (SatMap shows
    /// the terrain in it). The grid and the Style design are drawn by DrawUnderlay, which the
    /// containing Container or UIView calls before Draw, so they lie under what a subclass draws
    /// before calling base.Draw.
    /// </summary>
    public class ZoomPannableControl : GroupBox
    {
        protected Game1 game;

        /// <summary>
        /// The game's current world.
        /// </summary>
        protected World.World world { get { return game.world; } }

        public PictureBox grid = new PictureBox();

        /// <summary>
        /// Width and height of ZoomPan as a fraction of the screen's (1 is no zoom), and its top
        /// left corner in screen pixels; kept as floats so repeated zooming does not drift.
        /// </summary>
        float zoomRatio = 1f;
        Vector2 zoomPanCorner = Vector2.Zero;

        /// <summary>
        /// The most the content is enlarged: 20 times.
        /// </summary>
        const float minimumZoomRatio = 0.05f;

        public Rectangle ZoomPan
        {
            get { return new Rectangle((int)zoomPanCorner.X, (int)zoomPanCorner.Y, (int)(zoomRatio * Game1.screenWidth), (int)(zoomRatio * Game1.screenHeight)); }
            set
            {
                zoomPanCorner = new Vector2(value.X, value.Y);
                zoomRatio = Game1.screenWidth > 0 ? MathHelper.Clamp((float)value.Width / Game1.screenWidth, minimumZoomRatio, 1f) : 1f;
            }
        }

        Vector2 mousePosition;
        bool isMouseDown;
        int oldScrollWheelValue = 0;
        bool scrollWheelKnown = false;

        protected Vector2 MousePosition { get { return mousePosition; } }
        protected bool IsMouseDown { get { return isMouseDown; } }

        public ZoomPannableControl()
        {
            grid.Parent = this;
            grid.PositionFormat = Vector2Format.Absolute;
            grid.Position = Vector2.Zero;
            grid.StretchFormat = PictureStretchFormat.Zoomable;
        }

        /// <summary>
        /// Takes the mouse; turning the wheel over the control zooms in (away from you) or out
        /// about the cursor, 20% per notch. Ignored while the control is not drawn.
        /// </summary>
        public void Update(Vector2 mousePosition, bool isMouseDown)
        {
            UpdateZoom(mousePosition, isMouseDown, WasDrawnSinceLastUpdate());
        }

        /// <summary>
        /// Update's work, for subclasses that need to know themselves whether they were drawn.
        /// </summary>
        protected void UpdateZoom(Vector2 mousePosition, bool isMouseDown, bool wasDrawn)
        {
            this.mousePosition = mousePosition;
            this.isMouseDown = isMouseDown;

            int scrollWheelValue = Game1.gMouse != null ? Game1.gMouse.mouseState.ScrollWheelValue : 0;
            if (wasDrawn && scrollWheelKnown && scrollWheelValue != oldScrollWheelValue && IsInside(mousePosition, ScreenArea))
            {
                float notches = (scrollWheelValue - oldScrollWheelValue) / 120f;
                Zoom((float)System.Math.Pow(0.8f, notches), mousePosition);
            }
            oldScrollWheelValue = scrollWheelValue;
            scrollWheelKnown = true;
        }

        /// <summary>
        /// Multiplies the zoom ratio by factor (below 1 enlarges), keeping the content under the
        /// given screen point where it is.
        /// </summary>
        public void Zoom(float factor, Vector2 about)
        {
            float newRatio = MathHelper.Clamp(zoomRatio * factor, minimumZoomRatio, 1f);

            // The content point under the cursor is about * ratio + corner; it stays under it.
            Vector2 contentPoint = about * zoomRatio + zoomPanCorner;
            zoomPanCorner = contentPoint - about * newRatio;
            zoomRatio = newRatio;

            // The control's area S..S+size is drawn at (S - corner) / ratio ..; keeping the corner
            // within S * (1 - ratio) and (S + size) * (1 - ratio) keeps that area covered.
            Rectangle area = ScreenArea;
            zoomPanCorner.X = MathHelper.Clamp(zoomPanCorner.X, area.X * (1f - zoomRatio), (area.X + area.Width) * (1f - zoomRatio));
            zoomPanCorner.Y = MathHelper.Clamp(zoomPanCorner.Y, area.Y * (1f - zoomRatio), (area.Y + area.Height) * (1f - zoomRatio));
        }

        /// <summary>
        /// Where a screen point is drawn with the current ZoomPan.
        /// </summary>
        protected Vector2 ToZoomed(Vector2 screenPoint)
        {
            return (screenPoint - zoomPanCorner) / zoomRatio;
        }

        /// <summary>
        /// The control's area on the screen, as of the last Draw.
        /// </summary>
        protected Rectangle ScreenArea
        {
            get
            {
                Vector2 screenPosition = ToScreenPosition;
                return new Rectangle((int)screenPosition.X, (int)screenPosition.Y + yOffset, sizeWidth, sizeHeight);
            }
        }

        /// <summary>
        /// The Style design and the grid image, under the content.
        /// </summary>
        internal void DrawUnderlay()
        {
            CalculatePixelSize();
            DrawBackground();

            if (grid.Image != null)
            {
                grid.Size = Size;
                grid.SizeFormat = SizeFormat;
                grid.ZoomPan = ZoomPan;
                grid.Draw();
            }
        }

        /// <summary>
        /// The children; the design and grid are drawn by DrawUnderlay.
        /// </summary>
        public override void Draw()
        {
            if (!Visible)
                return;
            MarkDrawn();

            CalculatePixelSize();
            if (IsInside(mousePosition, ScreenArea))
                TakeFocus();

            DrawControls();
        }
    }
}
