using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A vertical scroll bar: a track and a thumb that the mouse drags. ScrollPercentage runs from
    /// 0 (top) to 1 (bottom). The owner sets its screen area and how much of the content is
    /// visible through Layout, passes the mouse through Update, and draws it.
    /// </summary>
    public class ScrollBar : Control
    {
        float scrollPercentage = 0f;
        /// <summary>
        /// Kept within 0 and 1.
        /// </summary>
        public float ScrollPercentage { get { return scrollPercentage; } set { scrollPercentage = MathHelper.Clamp(value, 0f, 1f); } }

        Rectangle track;
        float visibleFraction = 1f;
        bool dragging = false;
        float dragOffset;
        bool wasMouseDown = false;

        /// <summary>
        /// The track's screen area and the fraction of the content that fits in view, which sets
        /// the thumb's length.
        /// </summary>
        public void Layout(Rectangle track, float visibleFraction)
        {
            this.track = track;
            this.visibleFraction = MathHelper.Clamp(visibleFraction, 0f, 1f);
        }

        Rectangle Thumb
        {
            get
            {
                int thumbHeight = System.Math.Max(8, (int)(track.Height * visibleFraction));
                int travel = track.Height - thumbHeight;
                return new Rectangle(track.X, track.Y + (int)(travel * scrollPercentage), track.Width, thumbHeight);
            }
        }

        /// <summary>
        /// Pressing the thumb drags it; pressing the track elsewhere jumps the thumb there.
        /// </summary>
        public void Update(Vector2 mousePosition, bool isMouseDown)
        {
            Rectangle thumb = Thumb;
            int travel = track.Height - thumb.Height;

            if (isMouseDown && !wasMouseDown && visibleFraction < 1f)
            {
                if (IsInside(mousePosition, thumb))
                {
                    dragging = true;
                    dragOffset = mousePosition.Y - thumb.Y;
                }
                else if (IsInside(mousePosition, track))
                {
                    dragging = true;
                    dragOffset = thumb.Height / 2f;
                }
            }
            if (!isMouseDown)
                dragging = false;

            if (dragging && travel > 0)
                ScrollPercentage = (mousePosition.Y - dragOffset - track.Y) / travel;

            wasMouseDown = isMouseDown;
        }

        public override void Draw()
        {
            if (Visible && visibleFraction < 1f)
            {
                DrawRectangle(track, new Color(0, 0, 0, 128));
                DrawRectangle(Thumb, dragging ? Color.Yellow : UIManager.UIColour);
            }
            base.Draw();
        }
    }
}
