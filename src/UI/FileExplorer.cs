/*
 * Shows a collapsible list of the files in one directory whose names end with a filter, one label
 * per file, and tracks which row the mouse last clicked. PopulateFileExplorer rebuilds the labels
 * and the matching list of paths. Draw colours the hovered row, takes a click as the new selection
 * and paints a bar over the selected row. Rows are stacked by a running height that both the list
 * builders and GroupBoxHeight read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.UI;

namespace SpeciesALRE.UI
{
    public class FileExplorer : CollapsableGroupBox
    {
        /// <summary>
        /// Vertical offset of the last row added, in units of screen height, as Draw's row height
        /// of 0.024 * screenHeight shows; each new line adds 0.024.
        /// </summary>
        float currentLineHeight = 0.012f;
        public float GroupBoxHeight
        {
            // With three files the body reaches 0.012 + 3 * 0.024 = 0.084, so an expanded box
            // reports 0.111, a collapsed one 0.027 and a hidden one -0.02.
            get
            {
                if (Visible)
                {
                    if (!Collapsed)
                        return currentLineHeight + 0.027f;
                    else
                        return 0.027f;
                }
                else
                    return -0.02f;
            }
        }

        int selectedIndex = 0;
        /// <summary>
        /// Set from selectedIndex at the start of each Draw, so after Draw the two differ only if
        /// that Draw took a click on another row.
        /// </summary>
        int oldSelectedIndex = 0;

        public int OldSelectedIndex
        {
            get { return oldSelectedIndex; }
            set { oldSelectedIndex = value; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }

        List<string> filePaths = new List<string>();
        public List<string> FilePaths
        {
            get { return filePaths; }
            set { filePaths = value; }
        }

        public void AddHeaderLabel(string text, float xPosition)
        {
            Label header = new Label();
            header.Position = new Vector2(xPosition, 0.004f);
            header.Text = text;

            AddHeaderControl(header);
        }

        /// <summary>
        /// Rebuilds the list from scratch. The label at index i matches filePaths[i], and this
        /// matching lets SelectedIndex pick both the label and its path; a selection past the new
        /// list's end moves to its last row.
        /// </summary>
        public void PopulateFileExplorer(string directory, string extentionFilter)
        {
            Controls.Clear();

            currentLineHeight = 0.012f;

            filePaths.Clear();
            foreach (string file in Directory.GetFiles(directory))
            {
                // EndsWith compares case-sensitively, so a filter of ".XML" skips "save.xml".
                if (file.EndsWith(extentionFilter))
                {
                    AddLabelListItem(Path.GetFileNameWithoutExtension(file), 0.036f, true);
                    filePaths.Add(file);
                }
            }

            if (selectedIndex >= filePaths.Count)
                selectedIndex = Math.Max(filePaths.Count - 1, 0);
        }

        public void AddLabelListItem(string text, float xPosition, bool newLine)
        {
            // With newLine false the label shares the previous row's height and is set apart only
            // by its x position.
            if (newLine) currentLineHeight += 0.024f;

            Label lilLabel = new Label();
            lilLabel.Text = text;
            lilLabel.Position = new Vector2(xPosition, currentLineHeight);
            AddControl(lilLabel);
        }

        public void AddEmptyLine()
        {
            currentLineHeight += 0.024f;
        }

        public void AddEmptyLine(float height)
        {
            currentLineHeight += height;
        }

        public override void Draw()
        {
            oldSelectedIndex = selectedIndex;

            base.Draw();

            int selectionIndex = 0;
            // The loop casts every body control to Label, and selectionIndex counts rows in
            // Controls order, which matches the order of filePaths.
            foreach (Label functionSelector in Controls)
            {
                functionSelector.Colour = Color.White;
                // A hover needs the mouse inside the box's width and within one row height below
                // the label's top edge; at 720 pixels high a row is about 17 pixels.
                if (MousePosition.X > ToScreenPosition.X && MousePosition.X < ToScreenPosition.X + sizeWidth)
                    if (MousePosition.Y > functionSelector.ToScreenPosition.Y && MousePosition.Y < functionSelector.ToScreenPosition.Y + 0.024f * Game1.screenHeight)
                    {
                        functionSelector.Colour = Color.Yellow;

                        if (IsMouseDown)
                        {
                            selectedIndex = selectionIndex;
                        }
                    }

                selectionIndex++;
            }

            // Draws a yellow bar over the selected row. A repopulate keeps the selected index
            // within Controls.
            if (Controls.Count > 0)
                UIManager.spriteBatch.Draw(UIManager.GroupBoxHeaderDesigns[0],
                    new Rectangle((int)ToScreenPosition.X, (int)Controls[selectedIndex].ToScreenPosition.Y,
                        (int)(ToScreenPosition.X + sizeWidth - ToScreenPosition.X),
                        (int)(Controls[selectedIndex].ToScreenPosition.Y + 0.024f * Game1.screenHeight -
                        Controls[selectedIndex].ToScreenPosition.Y)),
                    Color.Yellow);
        }
    }
}
