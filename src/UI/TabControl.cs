using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A group box with a row of tabs along its top, one per TabPage, and the active page below
    /// them. Releasing the mouse over a tab makes its page the only active one. Code may also set
    /// isActive directly; if no page is active the first one is shown.
    /// </summary>
    public class TabControl : GroupBox
    {
        List<TabPage> tabPages = new List<TabPage>();
        public List<TabPage> TabPages { get { return tabPages; } }

        /// <summary>
        /// Adds a page; the first page added starts active.
        /// </summary>
        public void AddTabPage(TabPage tabPage)
        {
            tabPage.Parent = this;
            tabPages.Add(tabPage);
            if (tabPages.Count == 1)
                tabPage.isActive = true;
        }

        Vector2 mousePosition;
        bool isMouseDown;
        bool wasMouseDown = false;
        List<Rectangle> tabAreas = new List<Rectangle>();

        /// <summary>
        /// Takes the mouse; a release over a tab (as drawn in the last Draw) activates its page.
        /// Ignored while the control is not drawn.
        /// </summary>
        public void Update(Vector2 mousePosition, bool isMouseDown)
        {
            this.mousePosition = mousePosition;
            this.isMouseDown = isMouseDown;

            if (WasDrawnSinceLastUpdate() && wasMouseDown && !isMouseDown)
            {
                for (int i = 0; i < tabAreas.Count && i < tabPages.Count; i++)
                {
                    if (IsInside(mousePosition, tabAreas[i]))
                    {
                        foreach (TabPage tabPage in tabPages)
                            tabPage.isActive = false;
                        tabPages[i].isActive = true;
                    }
                }
            }
            wasMouseDown = isMouseDown;
        }

        public override void Draw()
        {
            if (!Visible)
                return;
            MarkDrawn();

            // The design and any controls of the tab control itself.
            base.Draw();

            SpriteFont font = UIManager.genericSpriteFont;
            int tabHeight = LineHeight(font) + 8;
            Vector2 screenPosition = ToScreenPosition;

            tabAreas.Clear();
            TabPage activePage = null;
            foreach (TabPage tabPage in tabPages)
            {
                if (tabPage.isActive && activePage == null)
                    activePage = tabPage;
            }
            if (activePage == null && tabPages.Count > 0)
            {
                activePage = tabPages[0];
                activePage.isActive = true;
            }

            for (int i = 0; i < tabPages.Count; i++)
            {
                int tabWidth = sizeWidth / tabPages.Count;
                Rectangle tabArea = new Rectangle((int)screenPosition.X + i * tabWidth, (int)screenPosition.Y + yOffset, tabWidth, tabHeight);
                tabAreas.Add(tabArea);

                bool hovered = IsInside(mousePosition, tabArea);
                Color tint = tabPages[i] == activePage ? UIManager.UIColour : Color.Lerp(UIManager.UIColour, Color.Black, 0.5f);
                UIManager.spriteBatch.Draw(UIManager.GroupBoxHeaderDesigns[0], tabArea, tint);

                Vector2 textSize = font.MeasureString(tabPages[i].Text);
                UIManager.spriteBatch.DrawString(font, tabPages[i].Text, new Vector2((int)(tabArea.X + tabArea.Width / 2 - textSize.X / 2), (int)(tabArea.Y + tabArea.Height / 2 - textSize.Y / 2)), hovered ? Color.Yellow : Color.White);
            }

            if (IsInside(mousePosition, new Rectangle((int)screenPosition.X, (int)screenPosition.Y + yOffset, sizeWidth, sizeHeight)))
                TakeFocus();

            if (activePage != null)
            {
                // The page fills the control below the tabs, in pixels.
                activePage.Parent = this;
                activePage.PositionFormat = Vector2Format.Absolute;
                activePage.Position = new Vector2(0, yOffset + tabHeight);
                activePage.SizeFormat = Vector2Format.Absolute;
                activePage.Size = new Vector2(sizeWidth, sizeHeight - tabHeight);
                activePage.Draw();
            }
        }
    }
}
