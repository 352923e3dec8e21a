using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using System.Collections.Generic;

namespace SpeciesALRE.UI
{
    public class CollapsableLabelList : CollapsableGroupBox
    {
        Game1 game;
        UIManager uiManager;
        float currentLineHeight = 0.012f;
        public float scrollBarLocation = 0f;

        public CollapsableLabelList(Game1 game, UIManager uiManager)
        {
            this.game = game;
            this.uiManager = uiManager;
        }

        public float GroupBoxHeight
        {
            get
            {
                if (Visible)
                {
                    if (!Collapsed)
                    {
                        // Item height plus a fixed allowance for the header, e.g. three new lines
                        // give 0.012 + 3 × 0.024 + 0.027 = 0.111.
                        return currentLineHeight + 0.027f;
                    }
                    else
                    {
                        return 0.027f;
                    }
                }
                else
                {
                    // A hidden list reports a negative height, not zero, so anything summing list
                    // heights gets a small overlap for it.
                    return -0.02f;
                }
            }
        }

        public void AddHeaderLabel(string text, float xPosition)
        {
            Label l = new Label();
            l.Position = new Vector2(xPosition, 0.004f);
            l.Text = text;
            AddHeaderControl(l);
        }

        /// <summary>
        /// Adds a new label with the desired text, at the desired X position and either on a new line or the same as the last added.
        /// </summary>
        public void AddLabelListItem(string text, float xPosition, bool newLine)
        {
            if (newLine)
            {
                // The line advances before the label is placed, so an item added with newLine true
                // as the first item sits at 0.036, not 0.012.
                currentLineHeight += 0.024f;
            }

            Label l = new Label();
            l.Text = text;
            l.Position = new Vector2(xPosition, currentLineHeight);
            AddControl(l);
        }

        public void AddEmptyLine()
        {
            currentLineHeight += 0.024f;
        }

        public void AddEmptyLine(float height)
        {
            currentLineHeight += height;
        }

        public void AddStatLabelListItem(string stat, StatLabelType statType, float xPosition, bool newLine, Creature blankCreature)
        {
            if (newLine)
            {
                currentLineHeight += 0.024f;
            }

            StatLabel l = new StatLabel();
            l.Type = statType;
            l.Stat = stat;
            l.Position = new Vector2(xPosition, currentLineHeight);
            l.InitialiseAltText(blankCreature);
            AddControl(l);
        }

        /// <summary>
        /// Adds a new GeneValueSpinner, which is a label and up-down buttons.
        /// </summary>
        public void AddInputGeneLabelListItem(List<GeneValueSpinner> CreatureEditorGeneLabels, int geneIndex, float xPosition, bool newLine)
        {
            if (newLine)
            {
                currentLineHeight += 0.024f;
            }

            GeneValueSpinner g = new GeneValueSpinner(game);
            g.GeneIndex = geneIndex;
            g.Position = new Vector2(xPosition, currentLineHeight);
            g.Parent = this;
            AddControl(g);
            // The spinner is also appended to the caller's list, so both this panel and that list
            // hold it.
            CreatureEditorGeneLabels.Add(g);
        }

        public override void Draw()
        {
            // Height is recomputed on every draw so newly added lines, collapsing or hiding take
            // effect before the base class draws.
            Size = new Vector2(Size.X, GroupBoxHeight);

            base.Draw();

            //if we are a child of a collapsablelabellistcollection, we want to scroll when:
            //  never when collapsed
            //  always if this control is a child of the collection but outside of the lists scroll
            if (Parent as CollapsableLabelListCollection != null)
            {
                // The collection's scroll bar is only ever set while this list is expanded and
                // lies outside the collection's scroll.
                if (!Collapsed && OutsideScroll)
                {
                    ((CollapsableLabelListCollection)Parent).ScrollBar.ScrollPercentage = this.scrollBarLocation;
                }
            }
        }

        /// <summary>
        /// Drops every item and restores the first-line offset and the stored scroll position.
        /// </summary>
        internal void Reset()
        {
            Controls.Clear();
            // Must match the field's initial value so a reset list lays out like a new one.
            currentLineHeight = 0.012f;
            scrollBarLocation = 0f;
        }
    }
}
