/*
 * Container that lays out its SideBarButtons in a vertical stack every time Draw runs and tracks
 * which button is expanded. Releasing a click on a button that is not yet expanded collapses the
 * others, leaving only that index expanded. An expanded button takes its UnfoldingGroupBox's
 * height, and every other button takes 32 pixels. After layout, each expanded button is pressed
 * and hidden, its group box is shown, and its ActiveButton is drawn in its place.
 */
using System.Collections.Generic;

namespace SpeciesALRE.UI
{
    public class SideBarCollection : Container
    {
        /// <summary>
        /// Indexes into sideBarButtons.
        /// </summary>
        List<int> expandedButtons = new List<int>();
        List<SideBarButton> sideBarButtons = new List<SideBarButton>();

        /// <summary>
        /// Clears only the expansion, and the buttons stay registered.
        /// </summary>
        public void Nullify()
        {
            expandedButtons.Clear();
        }

        public void AddSideBarButton(SideBarButton button)
        {
            button.Parent = this;
            this.sideBarButtons.Add(button);
            // Both the button and its ActiveButton are registered with the UIManager, since either
            // one can be on screen.
            UIManager.CurrentInstance.ControlActives.Add(button);
            UIManager.CurrentInstance.ControlActives.Add(button.ActiveButton);
        }

        public override void Draw()
        {
            int height = 0;
            int i = 0;
            for (; i < sideBarButtons.Count; i++)
            {
                sideBarButtons[i].Position = new Microsoft.Xna.Framework.Vector2(0, height);
                sideBarButtons[i].Draw();

                if (sideBarButtons[i].UnfoldingGroupBox != null)
                {
                    // Every group box is hidden here, and the second loop re-shows only the
                    // expanded ones.
                    sideBarButtons[i].UnfoldingGroupBox.Visible = false;
                    sideBarButtons[i].UnfoldingGroupBox.Position = new Microsoft.Xna.Framework.Vector2(0, height);
                }

                if (expandedButtons.Contains(i) && sideBarButtons[i].UnfoldingGroupBox != null)
                {
                    // Example: with button 1 expanded and a box 120 high, buttons 0, 1 and 2 sit
                    // at y = 0, 32 and 152.
                    height += (int)sideBarButtons[i].UnfoldingGroupBox.Size.Y;
                }
                else
                {
                    height += 32;
                }

                // This runs after the height step, so a newly expanded button still takes 32
                // pixels on this frame and grows on the next Draw.
                if (sideBarButtons[i].State == ButtonState.Hover && sideBarButtons[i].OldState == ButtonState.Down)
                {
                    if (!expandedButtons.Contains(i))
                    {
                        // Buttons being collapsed are set back to Up before the list is reset.
                        foreach (int collapse in expandedButtons)
                            sideBarButtons[collapse].State = ButtonState.Up;
                        expandedButtons.Clear();
                        expandedButtons.Add(i);
                    }
                }
                sideBarButtons[i].Visible = true;
            }

            foreach (int j in expandedButtons)
            {
                i = j;
                if (sideBarButtons[i].UnfoldingGroupBox != null)
                    sideBarButtons[i].UnfoldingGroupBox.Visible = true;

                sideBarButtons[i].Press();
                sideBarButtons[i].Visible = false;
                // The ActiveButton takes the hidden button's place and size.
                sideBarButtons[i].ActiveButton.Position = sideBarButtons[i].Position;
                sideBarButtons[i].ActiveButton.Size = sideBarButtons[i].Size;
                sideBarButtons[i].ActiveButton.Parent = this;
                sideBarButtons[i].ActiveButton.Draw();
            }
        }
    }
}
