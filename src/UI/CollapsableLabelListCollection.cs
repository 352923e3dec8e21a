using System;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Stacks its CollapsableLabelLists one under another in a scrolling area, with a ScrollBar
    /// down the right edge and the mouse wheel to scroll. Lists whose header is out of view are
    /// not drawn. A collapsed list that would not fit in view once opened is marked OutsideScroll
    /// (its header turns blue), and opening it scrolls it to the top of the view (the list does
    /// this itself through ScrollBar and its scrollBarLocation).
    /// Other controls added to it keep their own positions.
    /// </summary>
    public class CollapsableLabelListCollection : GroupBox
    {
        ScrollBar scrollBar = new ScrollBar();
        public ScrollBar ScrollBar { get { return scrollBar; } }

        /// <summary>
        /// Width of the scroll bar in pixels.
        /// </summary>
        const int scrollBarWidth = 10;

        Vector2 mousePosition;
        bool isMouseDown;
        int oldScrollWheelValue = 0;
        bool scrollWheelKnown = false;
        float contentHeight = 0f;

        public CollapsableLabelListCollection()
        {
            scrollBar.Parent = this;
        }

        /// <summary>
        /// Takes the mouse for the scroll bar, the wheel and the lists' headers. Ignored while the
        /// collection is not drawn.
        /// </summary>
        public void Update(Vector2 mousePosition, bool isMouseDown)
        {
            this.mousePosition = mousePosition;
            this.isMouseDown = isMouseDown;

            foreach (Control control in Controls)
            {
                CollapsableGroupBox groupBox = control as CollapsableGroupBox;
                if (groupBox != null)
                {
                    groupBox.MousePosition = mousePosition;
                    groupBox.IsMouseDown = isMouseDown;
                }
            }

            int scrollWheelValue = Game1.gMouse != null ? Game1.gMouse.mouseState.ScrollWheelValue : 0;
            if (WasDrawnSinceLastUpdate())
            {
                scrollBar.Update(mousePosition, isMouseDown);

                Vector2 screenPosition = ToScreenPosition;
                Rectangle area = new Rectangle((int)screenPosition.X, (int)screenPosition.Y + yOffset, sizeWidth, sizeHeight);
                float hiddenHeight = contentHeight - sizeHeight;
                if (scrollWheelKnown && hiddenHeight > 0 && IsInside(mousePosition, area))
                {
                    // One notch (120) scrolls by about 40 pixels.
                    scrollBar.ScrollPercentage -= (scrollWheelValue - oldScrollWheelValue) / 120f * 40f / hiddenHeight;
                }
            }
            oldScrollWheelValue = scrollWheelValue;
            scrollWheelKnown = true;
        }

        public override void Draw()
        {
            if (!Visible)
                return;
            MarkDrawn();

            CalculatePixelSize();
            DrawBackground();

            Vector2 screenPosition = ToScreenPosition;
            int viewHeight = sizeHeight;

            // Content height: the lists' heights in pixels, one after another.
            contentHeight = 0f;
            foreach (Control control in Controls)
            {
                CollapsableLabelList list = control as CollapsableLabelList;
                if (list != null && list.Visible)
                    contentHeight += Math.Max(0f, list.GroupBoxHeight) * Game1.screenHeight;
            }
            float hiddenHeight = Math.Max(0f, contentHeight - viewHeight);
            float scrollOffset = scrollBar.ScrollPercentage * hiddenHeight;

            scrollBar.Layout(new Rectangle((int)screenPosition.X + sizeWidth - scrollBarWidth, (int)screenPosition.Y + yOffset, scrollBarWidth, viewHeight), contentHeight > 0 ? viewHeight / contentHeight : 1f);

            float top = 0f;
            foreach (Control control in Controls)
            {
                CollapsableLabelList list = control as CollapsableLabelList;
                if (list == null)
                {
                    DrawChild(control);
                    continue;
                }
                if (!list.Visible)
                    continue;

                float height = Math.Max(0f, list.GroupBoxHeight) * Game1.screenHeight;
                float listTop = top - scrollOffset;
                float headerHeight = list.HeaderHeight * (list.SizeFormat == Vector2Format.Relative ? Game1.screenHeight : 1f);

                // Lists are placed in pixels; their horizontal place is kept. The collection's
                // yOffset is added by ToScreenPosition.
                float x = list.PositionFormat == Vector2Format.Relative ? list.Position.X * Game1.screenWidth : list.Position.X;
                list.PositionFormat = Vector2Format.Absolute;
                list.Position = new Vector2(x, listTop);

                // The height it would have open: GroupBoxHeight reports the open height only
                // while not collapsed.
                float openHeight = height;
                if (list.Collapsed)
                {
                    list.Collapsed = false;
                    openHeight = Math.Max(0f, list.GroupBoxHeight) * Game1.screenHeight;
                    list.Collapsed = true;
                }

                // The scroll that brings this list's top to the top of the view once it is open.
                float hiddenHeightWhenOpen = Math.Max(0f, contentHeight - height + openHeight - viewHeight);
                list.scrollBarLocation = hiddenHeightWhenOpen > 0 ? MathHelper.Clamp(top / hiddenHeightWhenOpen, 0f, 1f) : 0f;
                list.OutsideScroll = list.Collapsed && (listTop < 0 || listTop + openHeight > viewHeight);

                // Drawn while its header is in view; a collapsed list's height (0.027 of the
                // screen) is a little less than its header's (0.028), so the smaller is used.
                if (listTop >= -0.5f && listTop + Math.Min(headerHeight, height) <= viewHeight + 0.5f)
                    list.Draw();

                top += height;
            }

            scrollBar.Draw();
        }
    }
}
