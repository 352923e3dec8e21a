/*
 * Lists the species in game.world.speciesList as rows, one per species, starting at index
 * firstRow. Update reads the mouse from Game1.gMouse, stores the game and the mouse position,
 * scrolls and selects, and works out hoveredRow. Draw then uses those stored values to paint the
 * rows and calls MarkDrawn. Update only scrolls or selects when Draw has run since the last
 * Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// The living species as a list of rows (colour, name, number of creatures), for the
    /// ecosystem view. Releasing the mouse on a row selects that species (game.selectedSpecies and
    /// game.selectedSpeciesIndex); the selected row is highlighted. The wheel scrolls a list longer
    /// than the area. Update takes the mouse from Game1.gMouse; it is ignored while the list is not
    /// drawn.
    /// </summary>
    public class SpeciesButtonList : Container
    {
        Vector2 size = new Vector2(0.2f, 0.4f);
        public Vector2 Size { get { return size; } set { size = value; } }

        Vector2Format sizeFormat = Vector2Format.Relative;
        public Vector2Format SizeFormat { get { return sizeFormat; } set { sizeFormat = value; } }

        int rowHeight = 20;
        /// <summary>
        /// Height of a row in pixels.
        /// </summary>
        public int RowHeight { get { return rowHeight; } set { rowHeight = value; } }

        Game1 game;
        /// <summary>
        /// Index in speciesList of the top drawn row; Update keeps it between 0 and count -
        /// VisibleRows.
        /// </summary>
        int firstRow = 0;
        /// <summary>
        /// An absolute index into speciesList, not a row on screen, so Draw compares it with its
        /// loop index; -1 means no row.
        /// </summary>
        int hoveredRow = -1;
        Vector2 mousePosition;
        bool wasMouseDown = false;
        int oldScrollWheelValue = 0;
        /// <summary>
        /// Stays false until the first Update, so a wheel value gathered before then is not applied
        /// as one big scroll.
        /// </summary>
        bool scrollWheelKnown = false;

        public void Update(Game1 game)
        {
            this.game = game;

            GameMouse gameMouse = Game1.gMouse;
            bool wasDrawn = WasDrawnSinceLastUpdate();
            hoveredRow = -1;
            // This early return leaves wasMouseDown and oldScrollWheelValue as they were.
            if (gameMouse == null || game.world == null || game.world.speciesList == null)
                return;

            mousePosition = new Vector2(gameMouse.mousePositionX, gameMouse.mousePositionY);
            bool isMouseDown = gameMouse.leftButtonDown;
            int scrollWheelValue = gameMouse.mouseState.ScrollWheelValue;

            int count = game.world.speciesList.Count;
            int visibleRows = VisibleRows;
            Rectangle area = Area;

            // Scrolling and selecting happen only while the list was drawn and the mouse is over
            // it.
            if (wasDrawn && IsInside(mousePosition, area))
            {
                // The offset is truncated to pixels and then divided as integers; with area.Y 100,
                // mouse Y 145, rowHeight 20 and firstRow 3, the result is 3 + 45 / 20 = 5.
                hoveredRow = firstRow + (int)(mousePosition.Y - area.Y) / rowHeight;
                if (hoveredRow >= count)
                    hoveredRow = -1;

                // One notch moves one row.
                if (scrollWheelKnown)
                    firstRow -= (scrollWheelValue - oldScrollWheelValue) / 120;

                // Selection happens when the button is released, not when it is pressed, and only
                // over a row that exists.
                if (hoveredRow >= 0 && wasMouseDown && !isMouseDown)
                {
                    game.selectedSpecies = game.world.speciesList[hoveredRow];
                    game.selectedSpeciesIndex = hoveredRow;
                }
            }
            // With 12 species and 5 visible rows, firstRow is at most 7. With fewer species than
            // rows, count - visibleRows is negative, so the Max makes firstRow 0.
            firstRow = Math.Max(0, Math.Min(firstRow, count - visibleRows));

            wasMouseDown = isMouseDown;
            // This updates even when the mouse is outside the list, so turning the wheel elsewhere
            // never scrolls the list later.
            oldScrollWheelValue = scrollWheelValue;
            scrollWheelKnown = true;
        }

        Rectangle Area
        {
            get
            {
                Vector2 screenPosition = ToScreenPosition;
                Vector2 pixelSize = ToPixels(size, sizeFormat);
                return new Rectangle((int)screenPosition.X, (int)screenPosition.Y, (int)pixelSize.X, (int)pixelSize.Y);
            }
        }

        /// <summary>
        /// The inner Max guards against a division by zero, and the outer Max keeps at least one
        /// row.
        /// </summary>
        int VisibleRows { get { return Math.Max(1, Area.Height / Math.Max(1, rowHeight)); } }

        public override void Draw()
        {
            if (!Visible)
                return;
            MarkDrawn();

            Rectangle area = Area;
            if (IsInside(mousePosition, area))
                TakeFocus();

            if (game != null && game.world != null && game.world.speciesList != null)
            {
                SpriteFont font = UIManager.genericSpriteFont;
                int count = game.world.speciesList.Count;
                int lastRow = Math.Min(count, firstRow + VisibleRows);

                for (int i = firstRow; i < lastRow; i++)
                {
                    Species species = game.world.speciesList[i];
                    Rectangle row = new Rectangle(area.X, area.Y + (i - firstRow) * rowHeight, area.Width, rowHeight);

                    // The species objects are compared by reference.
                    if (species == game.selectedSpecies)
                        UIManager.spriteBatch.Draw(UIManager.GroupBoxHeaderDesigns[0], row, UIManager.UIColour);

                    // The colour square is inset 4 pixels on each side, so the name starts at
                    // rowHeight + 2.
                    DrawRectangle(new Rectangle(row.X + 4, row.Y + 4, rowHeight - 8, rowHeight - 8), new Color(species.IDcolour));

                    Color textColour = i == hoveredRow ? Color.Yellow : Color.White;
                    int textY = row.Y + (rowHeight - LineHeight(font)) / 2;
                    UIManager.spriteBatch.DrawString(font, species.Name.ToString(), new Vector2(row.X + rowHeight + 2, textY), textColour);

                    string population = "x" + species.creatures.Count;
                    Vector2 populationSize = font.MeasureString(population);
                    // The count is right-aligned 4 pixels in from the row's right edge.
                    UIManager.spriteBatch.DrawString(font, population, new Vector2((int)(row.X + row.Width - populationSize.X - 4), textY), textColour);
                }
            }

            base.Draw();
        }
    }
}
