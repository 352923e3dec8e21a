using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A drop-down list. The closed box shows the selected option and the drop-down arrow;
    /// releasing the mouse over it opens the list below it, and releasing over an option selects
    /// it and closes the list (releasing anywhere else just closes it). Like Button, it works out
    /// the mouse in Draw, from MousePosition and IsMouseDown as set by the UIManager.
    /// Size.X is the width; Size.Y is the most the open list may be tall before it continues in
    /// another column (with MultiColumn, each column holds ColumnHeight options instead).
    /// </summary>
    public class ComboBox : GroupBox
    {
        string[] optionList = new string[0];
        /// <summary>
        /// The option texts; callers create the array and fill it element by element.
        /// </summary>
        public string[] OptionList { get { return optionList; } set { optionList = value; } }

        int selectedIndex = 0;
        public int SelectedIndex { get { return selectedIndex; } set { selectedIndex = value; } }

        /// <summary>
        /// The selected option's text, or null when SelectedIndex is not an option. Setting it
        /// selects the first option with exactly that text; a text that is not an option leaves
        /// the selection as it was.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                if (optionList != null && selectedIndex >= 0 && selectedIndex < optionList.Length)
                    return optionList[selectedIndex];
                return null;
            }
            set
            {
                if (optionList == null)
                    return;
                int index = Array.IndexOf(optionList, value);
                if (index >= 0)
                    selectedIndex = index;
            }
        }

        bool multiColumn = false;
        public bool MultiColumn { get { return multiColumn; } set { multiColumn = value; } }

        int columnHeight = 10;
        /// <summary>
        /// Options per column of the open list when MultiColumn is set.
        /// </summary>
        public int ColumnHeight { get { return columnHeight; } set { columnHeight = value; } }

        Vector2 mousePosition;
        public Vector2 MousePosition { get { return mousePosition; } set { mousePosition = value; } }
        bool isMouseDown;
        public bool IsMouseDown { get { return isMouseDown; } set { isMouseDown = value; } }

        bool wasMouseDown = false;
        bool isOpen = false;
        bool justPicked = false;

        /// <summary>
        /// Whether any list was drawn open this frame, and in the frame before (UIManager.Draw moves
        /// one to the other). A release opens a box only when no list was open before it, so the
        /// release that picks a row or closes a list opens no box that lies under it.
        /// </summary>
        internal static bool listOpenThisFrame, listOpenLastFrame;

        /// <summary>
        /// True while the list is open, and until the next Draw after an option was picked, so an
        /// Update between two Draws sees the pick.
        /// </summary>
        public bool CurrentlySelectingSomething { get { return isOpen || justPicked; } }

        public override void Draw()
        {
            justPicked = false;

            if (!Visible)
            {
                // A hidden list closes, so it does not reopen when shown again.
                isOpen = false;
                wasMouseDown = isMouseDown;
                return;
            }

            SpriteFont font = UIManager.genericSpriteFont;
            int lineHeight = LineHeight(font) + 4;
            Vector2 screenPosition = ToScreenPosition;
            Vector2 pixelSize = ToPixels(Size, SizeFormat);
            int boxWidth = (int)pixelSize.X;

            Rectangle box = new Rectangle((int)screenPosition.X, (int)screenPosition.Y, boxWidth, lineHeight);

            int count = optionList == null ? 0 : optionList.Length;
            int rowsPerColumn;
            if (multiColumn)
                rowsPerColumn = Math.Max(1, columnHeight);
            else if (pixelSize.Y >= lineHeight)
                rowsPerColumn = Math.Max(1, (int)(pixelSize.Y / lineHeight));
            else
                rowsPerColumn = Math.Max(1, count);
            int columns = (count + rowsPerColumn - 1) / rowsPerColumn;
            Rectangle list = new Rectangle(box.X, box.Y + box.Height, boxWidth * columns, lineHeight * Math.Min(rowsPerColumn, count));

            bool overBox = IsInside(mousePosition, box);
            int hoveredIndex = -1;
            if (isOpen && IsInside(mousePosition, list))
            {
                int column = (int)(mousePosition.X - list.X) / boxWidth;
                int row = (int)(mousePosition.Y - list.Y) / lineHeight;
                int index = column * rowsPerColumn + row;
                if (index < count)
                    hoveredIndex = index;
            }

            if (isOpen)
                listOpenThisFrame = true;
            // Everything happens on release, so a press that opened the list cannot also pick.
            if (wasMouseDown && !isMouseDown)
            {
                if (isOpen)
                {
                    if (hoveredIndex >= 0)
                    {
                        selectedIndex = hoveredIndex;
                        justPicked = true;
                    }
                    isOpen = false;
                }
                else if (overBox && !listOpenLastFrame)
                {
                    isOpen = true;
                }
            }
            wasMouseDown = isMouseDown;

            if (isOpen)
            {
                sizeWidth = Math.Max(box.Width, list.Width);
                sizeHeight = box.Height + list.Height;
            }
            else
            {
                sizeWidth = box.Width;
                sizeHeight = box.Height;
            }

            if (overBox || (isOpen && IsInside(mousePosition, list)))
                TakeFocus();

            // The closed box: design, selected text and the drop-down arrow (GeneIcons[7]).
            DrawDesign(box);
            string selected = SelectedItem;
            if (selected != null)
                UIManager.spriteBatch.DrawString(font, selected, new Vector2(box.X + 4, box.Y + 2), overBox ? Color.Yellow : Color.White);
            Texture2D arrow = UIManager.GeneIcons[7];
            UIManager.spriteBatch.Draw(arrow, new Rectangle(box.X + box.Width - lineHeight, box.Y, lineHeight, lineHeight), Color.White);

            if (isOpen)
            {
                DrawDesign(list);
                for (int i = 0; i < count; i++)
                {
                    Rectangle row = new Rectangle(list.X + (i / rowsPerColumn) * boxWidth, list.Y + (i % rowsPerColumn) * lineHeight, boxWidth, lineHeight);
                    if (i == selectedIndex)
                        UIManager.spriteBatch.Draw(UIManager.GroupBoxHeaderDesigns[0], row, UIManager.UIColour);
                    UIManager.spriteBatch.DrawString(font, optionList[i] ?? "", new Vector2(row.X + 4, row.Y + 2), i == hoveredIndex ? Color.Yellow : Color.White);
                }
            }
            else if (overBox)
            {
                DrawToolTip(new Vector2(box.X + box.Width + 8, box.Y));
            }

            DrawControls();
        }

        void DrawDesign(Rectangle area)
        {
            if (Style != GroupBoxStyle.None)
                UIManager.spriteBatch.Draw(UIManager.GroupBoxDesigns[(int)Style - 1], area, UIManager.UIColour);
        }
    }
}
