/*
 * Shows one stat of UIManager.selectedCreature as text, choosing by Type between name, scaled
 * value, both, or the stat's value description. During Draw it hit-tests MousePosition against its
 * own text: on hover it turns yellow and becomes UIManager.ActiveStatLabel, and with IsMouseDown
 * it joins UIManager.CoupledStatLabels. InitialiseAltText must run before DrawAltText. It builds a
 * popup holding the stat's name and description. DrawAltText places that popup, keeps it on screen
 * and drops a coupled label once the mouse has left it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE.UI {
    public class StatLabel : Control {
        StatLabelType type = StatLabelType.NameAndValue;
        public StatLabelType Type { get { return type; } set { type = value; } }
        /// <summary>
        /// Holds the text Draw last built and is kept between frames, so with no creature selected
        /// the old text is redrawn. DrawAltText measures it to offset the popup.
        /// </summary>
        string text = "";

        string stat;
        public string Stat { get { return stat; } set { stat = value; } }
        float statMultiplier; public float StatMultiplier { get { return statMultiplier; } set { statMultiplier = value; } }

        /// <summary>
        /// Mouse position and button state are set from outside and read by Draw and DrawAltText.
        /// </summary>
        Vector2 mousePosition;
        public Vector2 MousePosition { get { return mousePosition; } set { mousePosition = value; } }

        bool isMouseDown;
        public bool IsMouseDown { get { return isMouseDown; } set { isMouseDown = value; } }


        public override void Draw() {
            if (UIManager.selectedCreature != null) {
                // The stat is looked up by name on every draw, so the label follows whichever
                // creature is selected at the time.
                World.Creatures.IStat iStat = UIManager.selectedCreature.GetStat(stat);

                switch (type) {
                    case StatLabelType.Value:
                        // Scaling uses the stat's own multiplier, not this label's StatMultiplier;
                        // for example, a value of 0.5 with multiplier 100 prints as 50.
                        text = ((iStat.GetValue(1)) * iStat.StatMultiplier).ToString();
                        break;
                    case StatLabelType.NameAndValue:
                        text = iStat.PrintableName + ": " + ((iStat.GetValue(1)) * iStat.StatMultiplier);
                        break;
                    case StatLabelType.Name:
                        text = iStat.PrintableName;
                        break;
                    case StatLabelType.ContextSensitive:
                        text = iStat.ValueDescription;
                        break;


                    default:
                        text = ""; break;
                }



            }



            Color colour = UIManager.UIFontColour;
            // The hit box is the measured text widened by 5 pixels on each side and 1 pixel above
            // and below, with strict bounds. A label at X 100 with text 60 wide reacts for X
            // strictly between 95 and 165.
            if (mousePosition.X > ToScreenPosition.X - 5 && mousePosition.X < ToScreenPosition.X + UIManager.genericSpriteFont.MeasureString(text).X + 5) {
                if (mousePosition.Y > ToScreenPosition.Y - 1 && mousePosition.Y < ToScreenPosition.Y + UIManager.genericSpriteFont.MeasureString(text).Y + 1) {
                    colour = Color.Yellow;
                    // Set on hover and not cleared here when the mouse leaves.
                    UIManager.ActiveStatLabel = this;

                    if (IsMouseDown) {
                        // A click does not add the label if it is already coupled or if another
                        // coupled label shows the same stat name.
                        if (!UIManager.CoupledStatLabels.Contains(UIManager.ActiveStatLabel)) {
                            bool isStatCoupled = true;
                            foreach (StatLabel statLabel in UIManager.CoupledStatLabels) {
                                if (statLabel.Stat == UIManager.ActiveStatLabel.Stat) {
                                    isStatCoupled = false;
                                }
                            }

                            if (isStatCoupled) {
                                // Add the currently active stat label to the coupled list.
                                UIManager.CoupledStatLabels.Add(UIManager.ActiveStatLabel);

                            }

                        }
                    }
                }
            }

            UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)ToScreenPosition.X, (int)ToScreenPosition.Y), colour);

            base.Draw();
        }


        AltText altText;
        public AltText AltText { get { return altText; } set { altText = value; } }

        /// <summary>
        /// Uses the given creature rather than the selected one. With Parent null and absolute
        /// positioning, the popup is placed in screen pixels by DrawAltText, while its children use
        /// fractional positions.
        /// </summary>
        public void InitialiseAltText(World.Creatures.Creature creature) {
            altText = new AltText();

            altText.Stat = stat;
            altText.Parent = null;
            altText.PositionFormat = Vector2Format.Absolute;

            CollapsableGroupBox collapsableGroupBox = new CollapsableGroupBox();
            collapsableGroupBox.Style = GroupBoxStyle.Container;
            collapsableGroupBox.Position = new Vector2(0.015f, 0.04f);
            collapsableGroupBox.Size = new Vector2(0.285f, 0.12f);
            altText.AddControl(collapsableGroupBox);

            Label header = new Label();
            header.Text = creature.GetStat(stat).PrintableName;
            header.Position = new Vector2(0.01f, 0.004f);
            collapsableGroupBox.AddControl(header);

            Label description = new Label();
            description.Text = creature.GetStat(stat).Description;
            description.Position = new Vector2(0.02f, 0.04f);
            description.WordWrap = 340;
            collapsableGroupBox.AddControl(description);

            // This is the group box's 0.12 plus 0.06, and 0.03 more is added, giving 0.21 of
            // screen height. On a 1280 by 720 screen the popup is about 403 by 151 pixels.
            float heightRequired = (0.12f) + 0.06f;

            altText.Size = new Vector2(0.315f * Game1.screenWidth, (heightRequired + 0.03f) * Game1.screenHeight);


        }

        /// <summary>
        /// count is passed by reference and lowered by one whenever this label leaves the coupled
        /// list, keeping the caller's tally in step.
        /// </summary>
        public void DrawAltText(bool isCoupled, ref int count) {

            altText.PositionFormat = Vector2Format.Absolute;



            // By default the popup sits 200 pixels left of the label and one text-line height
            // below it.
            altText.Position = new Vector2(ToScreenPosition.X - 200, ToScreenPosition.Y + UIManager.genericSpriteFont.MeasureString(text).Y);

            // If the popup overflows the bottom, it is moved above the label; if that overflows
            // the top, it is pinned against whichever edge it overflowed less. For example, on a
            // 360 pixel screen with a 300 pixel popup, a label at Y 100 with 20 pixel text
            // overflows by 60 below and 200 above, so the popup ends at Y 60.
            if (altText.Position.Y + altText.Size.Y > Game1.screenHeight) {
                float largerOffsetDifference = (altText.Position.Y + altText.Size.Y) - Game1.screenHeight;

                altText.Position = new Vector2(ToScreenPosition.X - 200, ToScreenPosition.Y  - altText.Size.Y);

                if (altText.Position.Y < 00) {
                    float smallerOffsetDifference = -altText.Position.Y;

                    if (largerOffsetDifference > smallerOffsetDifference) {
                        altText.Position = new Vector2(ToScreenPosition.X - 200, 00);
                    } else {
                        altText.Position = new Vector2(ToScreenPosition.X - 200, Game1.screenHeight - altText.Size.Y);
                    }
                }

            }

            altText.Style = GroupBoxStyle.Basic;
            // Size was already computed in pixels, so it must be read as absolute.
            altText.SizeFormat = Vector2Format.Absolute;

            altText.Draw();

            if (isCoupled) {
                // If this is a coupled stat, only remove it if the user hasn't moved the mouse near to its location last (indicating that they have finished viewing this stat).
                if (this == UIManager.ActiveStatLabel) {
                }
                else {
                    bool isMouseNearStatLabel = false;
                    if (mousePosition.X > altText.ToScreenPosition.X && mousePosition.X < altText.ToScreenPosition.X + altText.Size.X) {
                        if (mousePosition.Y > altText.ToScreenPosition.Y && mousePosition.Y < altText.ToScreenPosition.Y + altText.Size.Y) {
                            isMouseNearStatLabel = true;
                        }
                    }

                    // A coupled StatLabel among the popup's direct children also keeps this popup
                    // open.
                    foreach (Control control in altText.Controls) {
                        if (control as StatLabel != null) {
                            if (UIManager.CoupledStatLabels.Contains((StatLabel)control)) {
                                isMouseNearStatLabel = true;
                            }
                        }
                    }


                    if (!isMouseNearStatLabel) {
                        UIManager.CoupledStatLabels.Remove(this);
                        count--;
                    }
                }


            }
        }

    }
}
