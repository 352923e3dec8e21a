/*
 * Runs once per frame to turn mouse and keyboard input into UI and game state. It first pushes the
 * mouse position, left-button state or keyboard state into every active control, depending on its
 * type. While a game is running it then handles the speed buttons, the selection-mode sidebar
 * buttons, the view-switch buttons and the compact world readout. After that it animates the main
 * menu backdrop, flips the latched toggle buttons, applies interaction tools and climate changes,
 * raises one-off extreme-climate messages and sets the selected-entity buttons. It ends by running
 * the active view's own update and storing this frame's mouse position and scroll value for the
 * next call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE.UI
{
    public partial class UIManager
    {
        /// <summary>
        /// Controls get their input first, so every button State and OldState read further down
        /// already reflects this frame. The per-view update in the switch at the end runs after all
        /// the shared handling.
        /// </summary>
        public void Update(GameMouse gameMouse, KeyboardState kState)
        {
            // The mouse coordinates are converted to floats once here and reused by every control
            // and by the menu backdrop below.
            Vector2 mousePosition = new Vector2((float)gameMouse.mousePositionX, (float)gameMouse.mousePositionY);
            // Only the left button is passed on, so every control here sees a single
            // pressed/not-pressed flag.
            bool isMouseDown = gameMouse.leftButtonDown;

            // Each type test is a separate if, not else-if. A control that is an instance of more
            // than one listed type therefore runs every branch it matches.
            foreach (Control control in ControlActives)
            {
                // Buttons only receive input here. Their State and OldState are read later in this
                // method through ControlAccess.
                if (control is Button)
                {
                    ((Button)control).MousePosition = mousePosition;
                    ((Button)control).IsMouseDown = isMouseDown;
                }
                // The tab control is updated only during play, so tab clicks are ignored while
                // paused or on menus.
                if (control is TabControl)
                {
                    // Outside GameStateMode.Game the tab control gets no update call at all this
                    // frame.
                    if (game.GameState == GameStateMode.Game)
                        ((TabControl)control).Update(mousePosition, isMouseDown);
                }
                // Stat labels take the same mouse position and pressed flag as buttons.
                if (control is StatLabel)
                {
                    ((StatLabel)control).MousePosition = mousePosition;
                    ((StatLabel)control).IsMouseDown = isMouseDown;
                }
                // Collapsable group boxes are fed the mouse state without an Update call.
                if (control is CollapsableGroupBox)
                {
                    ((CollapsableGroupBox)control).MousePosition = mousePosition;
                    ((CollapsableGroupBox)control).IsMouseDown = isMouseDown;
                }
                // The list collection takes the mouse state through its own Update method instead
                // of properties.
                if (control is CollapsableLabelListCollection)
                {
                    ((CollapsableLabelListCollection)control).Update(mousePosition, isMouseDown);
                }
                // Combo boxes receive mouse state only; keyboard input is not passed to them.
                if (control is ComboBox)
                {
                    ((ComboBox)control).MousePosition = mousePosition;
                    ((ComboBox)control).IsMouseDown = isMouseDown;
                }
                // Text boxes receive only the keyboard state.
                if (control is TextBox)
                {
                    ((TextBox)control).Update(kState);
                }
                // Gene spinners get both mouse and keyboard input.
                if (control is GeneValueSpinner)
                {
                    ((GeneValueSpinner)control).MousePosition = mousePosition;
                    ((GeneValueSpinner)control).IsMouseDown = isMouseDown;
                    ((GeneValueSpinner)control).Update(kState);
                }
                // Value spinners take the same three inputs as gene spinners.
                if (control is ValueSpinner)
                {
                    ((ValueSpinner)control).MousePosition = mousePosition;
                    ((ValueSpinner)control).IsMouseDown = isMouseDown;
                    ((ValueSpinner)control).Update(kState);
                }
                // The clade diagram is rebuilt from the live species list and the total simulation
                // time on every frame it is active.
                if (control is CladeDiagram)
                {
                    ((CladeDiagram)control).Update(world.speciesList, mousePosition, isMouseDown, world.totalSimulationTime);
                    // Outside the Ecosystem view the diagram may not hold focus. Otherwise
                    // ActiveFocus could keep pointing at a control the user cannot see.
                    if (ActiveUIView != UIViews["Ecosystem"])
                    {
                        // Both the control's own flag and the manager-wide ActiveFocus are
                        // checked, because either one may still mark the diagram as focused.
                        if (control.HasFocus || ActiveFocus == control)
                        {
                            // The flag and the shared reference are cleared together so they stay
                            // in agreement.
                            control.HasFocus = false;
                            // Clearing ActiveFocus lets another control take focus on a later
                            // frame.
                            ActiveFocus = null;
                        }
                    }
                }
                // Species icons in the clade legend take mouse position and button state.
                if (control is CladeLegSpeciesIcon)
                {
                    ((CladeLegSpeciesIcon)control).MousePosition = mousePosition;
                    ((CladeLegSpeciesIcon)control).IsMouseDown = isMouseDown;
                }
                // The web of life is updated only when its tab page is active. The cast requires
                // its Parent to be a TabPage.
                if (control is WebOfLife)
                {
                    // While its tab is active it gets input even though the focus checks below are
                    // skipped.
                    if (((TabPage)control.Parent).isActive)
                        ((WebOfLife)control).Update(mousePosition, isMouseDown);
                    else if (ActiveUIView != UIViews["Ecosystem"])
                    {
                        // Focus is released only when the Ecosystem view itself is not shown, the
                        // same rule used for the clade diagram.
                        if (control.HasFocus || ActiveFocus == control)
                        {
                            // The control flag and ActiveFocus are cleared together, as above.
                            control.HasFocus = false;
                            // ActiveFocus is set to null only when it was this control or the
                            // control flagged itself as focused.
                            ActiveFocus = null;
                        }
                    }
                }
                // The satellite map follows the same rule as the web of life: it is updated only
                // on its active tab page, and its Parent must be a TabPage.
                if (control is SatMap)
                {
                    // The map receives the shared mouse position and left-button flag only while
                    // its tab is shown.
                    if (((TabPage)control.Parent).isActive)
                        ((SatMap)control).Update(mousePosition, isMouseDown);
                    else if (ActiveUIView != UIViews["Ecosystem"])
                    {
                        // When the Ecosystem view is gone, any focus the map held is dropped.
                        if (control.HasFocus || ActiveFocus == control)
                        {
                            // The control flag and ActiveFocus are reset as a pair.
                            control.HasFocus = false;
                            // The shared focus reference is cleared only in this case.
                            ActiveFocus = null;
                        }
                    }
                }
                // The emotion bar gets only the mouse position, not the button state.
                if (control is EmotionFillBar)
                {
                    ((EmotionFillBar)control).MousePosition = mousePosition;
                }
                // The map preview receives mouse state and then updates in the same step, so it
                // reacts to this frame's input.
                if (control is MapPreview)
                {
                    ((MapPreview)control).MousePosition = mousePosition;
                    ((MapPreview)control).IsMouseDown = isMouseDown;
                    ((MapPreview)control).Update();
                }
                // The nursery exists only once a world has been built.
                if (control is NurseryGeneticDistanceBar && world.Nursery != null)
                {
                    ((NurseryGeneticDistanceBar)control).Update(world.Nursery.Creatures, world.Nursery.TargetGenome, ActiveGenePressures);
                }
                // The messaging handler gets the game's real elapsed seconds, not simulation time,
                // so its timing does not follow the speed multiplier.
                if (control is GameMessagingHandler)
                {
                    ((GameMessagingHandler)control).TotalSeconds = game.totalRealSeconds;
                }
            }

            ((TextBox)ControlAccess["SaveWorldInputText"]).HasFocus = false;
            ((TextBox)ControlAccess["ExportInputText"]).HasFocus = false;

            // Everything in this block runs only while a game is being played. On menus and while
            // paused the speed, sidebar and readout logic is skipped.
            if (game.GameState == GameStateMode.Game)
            {
                // The multiplier is read once, so every comparison in the chain below tests the
                // speed as it was at the start of the frame, even after one branch has changed it.
                float speed = world.gameSpeedMultiplier;

                // The branches are checked in order, and each button or key only counts when the
                // speed differs from its target. Holding "1" while already at x1 therefore falls
                // through to the last branches, which re-press the button for the current speed.
                // That keeps the button row showing the real multiplier even when the speed was
                // set by keyboard or elsewhere. Pause can be reached by the button, by "0" or by
                // the tilde key. A re-pressed button stays Down frame after frame (OldState Down
                // too), so only a fresh Down counts as a click; otherwise the button left pressed
                // would undo a speed set elsewhere, such as a new world's x1.
                if ((((Button)ControlAccess["TimeAccelPauseButton"]).State == ButtonState.Down && ((Button)ControlAccess["TimeAccelPauseButton"]).OldState != ButtonState.Down && speed != 0f)
                    || (kState.IsKeyDown(Keys.D0) && speed != 0f)
                    || (kState.IsKeyDown(Keys.OemTilde) && speed != 0f))
                    world.gameSpeedMultiplier = 0f;
                else if ((((Button)ControlAccess["TimeAccelPlayButton"]).State == ButtonState.Down && ((Button)ControlAccess["TimeAccelPlayButton"]).OldState != ButtonState.Down && speed != 1f)
                    || (kState.IsKeyDown(Keys.D1) && speed != 1f))
                    world.gameSpeedMultiplier = 1f;
                else if ((((Button)ControlAccess["TimeAccelFFWButton"]).State == ButtonState.Down && ((Button)ControlAccess["TimeAccelFFWButton"]).OldState != ButtonState.Down && speed != 3f)
                    || (kState.IsKeyDown(Keys.D2) && speed != 3f))
                    world.gameSpeedMultiplier = 3f;
                else if ((((Button)ControlAccess["TimeAccelWarpButton"]).State == ButtonState.Down && ((Button)ControlAccess["TimeAccelWarpButton"]).OldState != ButtonState.Down && speed != 10f)
                    || (kState.IsKeyDown(Keys.D3) && speed != 10f))
                    world.gameSpeedMultiplier = 10f;
                else if (speed == 0f)
                    ((Button)ControlAccess["TimeAccelPauseButton"]).Press();
                else if (speed == 1f)
                    ((Button)ControlAccess["TimeAccelPlayButton"]).Press();
                else if (speed == 3f)
                    ((Button)ControlAccess["TimeAccelFFWButton"]).Press();
                else if (speed == 10f)
                    ((Button)ControlAccess["TimeAccelWarpButton"]).Press();

                ((Label)ControlAccess["TimeAccelLabel"]).Text = "x" + Math.Round((double)world.gameSpeedMultiplier).ToString();
                // Runs after the speed chain, so it sees the multiplier chosen this frame.
                UltraTimeButton_Update();

                // Creature selection
                if (((SideBarButton)ControlAccess["SharedCreatureButton"]).OnRelease() || ((SideBarButton)ControlAccess["SharedCreature2Button"]).OnRelease())
                {
                    // A release on either creature sidebar button switches to creature mode and
                    // resets the tool to the plain cursor.
                    game.SelectionMode = SelectionMode.Creature;
                    // Clearing the tool stops a previously chosen tool from staying active in the
                    // new mode.
                    game.CurrentInteractionTool = InteractionTool.None;
                    ((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).Press();
                    // Creature mode uses the colour (0.6, 0.8, 1) for the UI.
                    UIColour = new Color(0.6f, 0.8f, 1f);
                    ((SideBarButton)ControlAccess["SharedCreatureButton"]).OldState = ButtonState.Hover;
                    ((SideBarButton)ControlAccess["SharedCreature2Button"]).OldState = ButtonState.Hover;
                    ((SideBarCollection)ControlAccess["InteractionToolSidebar"]).Nullify();
                }
                // The sidebar button's ActiveButton, or the Stat button while already in creature
                // mode, toggles between the creature detail view and the compact view.
                if (((SideBarButton)ControlAccess["SharedCreatureButton"]).ActiveButton.OnRelease()
                    || ((SideBarButton)ControlAccess["SharedCreature2Button"]).ActiveButton.OnRelease()
                    || (game.SelectionMode == SelectionMode.Creature && ((Button)ControlAccess["StatButton"]).OnRelease()))
                {
                    // The view is looked up by the selection mode's name before that mode is set
                    // to Creature below, so the lookup uses the mode that was current at the time
                    // of the click.
                    if (ActiveUIView != UIViews[game.SelectionMode.ToString()])
                    {
                        // The current camera type is stored when the detail view is opened, before
                        // the orbit switch further down can change it.
                        ActiveUIView = UIViews[game.SelectionMode.ToString()];
                        // oldCameraType holds the camera type from just before the detail view
                        // opened.
                        cCamera.oldCameraType = cCamera.cameraType;
                    }
                    else
                    {
                        // A second press while the view is already open falls back to the compact
                        // view.
                        ActiveUIView = UIViews["Compact"];
                    }
                    // Whichever view was chosen, the mode ends as Creature with no tool.
                    game.SelectionMode = SelectionMode.Creature;
                    // The tool is reset here as well, matching the plain sidebar release above.
                    game.CurrentInteractionTool = InteractionTool.None;
                    ((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).Press();
                    // The same creature colour is applied as in the plain release branch.
                    UIColour = new Color(0.6f, 0.8f, 1f);
                    ((SideBarButton)ControlAccess["SharedCreatureButton"]).ActiveButton.OldState = ButtonState.Hover;
                    ((SideBarButton)ControlAccess["SharedCreature2Button"]).ActiveButton.OldState = ButtonState.Hover;
                    ((Button)ControlAccess["StatButton"]).OldState = ButtonState.Hover;
                }
                // While a creature is selected and its detail view is open, the camera is forced
                // to orbit around it.
                if (game.SelectionMode == SelectionMode.Creature && selectedCreature != null)
                {
                    // The check compares against the view for the current selection mode, which is
                    // Creature here.
                    if (ActiveUIView == UIViews[game.SelectionMode.ToString()])
                    {
                        // The type is saved only when it is not already Orbit, so
                        // rememberedCameraType never becomes Orbit. The camera toggle below
                        // restores from it.
                        if (cCamera.cameraType != CameraType.Orbit)
                        {
                            // This remembered type is what the V key or camera toggle returns to
                            // when leaving orbit.
                            cCamera.rememberedCameraType = cCamera.cameraType;
                            // Orbit is kept on every frame for as long as the condition holds.
                            cCamera.cameraType = CameraType.Orbit;
                        }
                    }
                }

                // Species selection
                if ((((SideBarButton)ControlAccess["SharedSpeciesButton"]).State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedSpeciesButton"]).OldState == ButtonState.Down)
                    || (((SideBarButton)ControlAccess["SharedSpecies2Button"]).State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedSpecies2Button"]).OldState == ButtonState.Down))
                {
                    // A release is detected directly as State Hover with OldState Down: the button
                    // was down last frame and the cursor is still over it.
                    game.SelectionMode = SelectionMode.Species;
                    // As in creature mode, the tool drops back to none.
                    game.CurrentInteractionTool = InteractionTool.None;
                    ((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).Press();
                    // Species mode uses the colour (1, 0.8, 0.6).
                    UIColour = new Color(1f, 0.8f, 0.6f);
                    ((SideBarCollection)ControlAccess["InteractionToolSidebar"]).Nullify();
                    ((SideBarButton)ControlAccess["SharedSpeciesButton"]).OldState = ButtonState.Hover;
                    ((SideBarButton)ControlAccess["SharedSpecies2Button"]).OldState = ButtonState.Hover;
                }

                // The timer only counts down during play. The climate buttons further down set it
                // to 40.
                if (ecoChangingTimer > 0)
                    ecoChangingTimer--;
                ((Label)ControlAccess["AutosaveLabel"]).Visible = game.readyToAutosave > 0;
                ((Label)ControlAccess["ecoChangeLabel"]).Visible = ecoChangingTimer > 0;
                ((Label)ControlAccess["ecoChangeLabel"]).Colour = new Color(Color.White, ecoChangingTimer / 40f);

                // As for creatures, the ActiveButton or the Stat button in species mode toggles
                // the species view against the compact view. Each release is detected by the same
                // Hover-after-Down test.
                if ((((SideBarButton)ControlAccess["SharedSpeciesButton"]).ActiveButton.State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedSpeciesButton"]).ActiveButton.OldState == ButtonState.Down)
                    || (((SideBarButton)ControlAccess["SharedSpecies2Button"]).ActiveButton.State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedSpecies2Button"]).ActiveButton.OldState == ButtonState.Down)
                    || (game.SelectionMode == SelectionMode.Species && ((Button)ControlAccess["StatButton"]).State == ButtonState.Hover && ((Button)ControlAccess["StatButton"]).OldState == ButtonState.Down))
                {
                    // The lookup again uses the mode from before the click, before it is set to
                    // Species below.
                    if (ActiveUIView != UIViews[game.SelectionMode.ToString()])
                    {
                        // The species view is opened when it is not already active.
                        ActiveUIView = UIViews[game.SelectionMode.ToString()];
                    }
                    else
                    {
                        // Pressing again while the view is open returns to the compact view.
                        ActiveUIView = UIViews["Compact"];
                    }
                    // The mode is set to Species after the view toggle.
                    game.SelectionMode = SelectionMode.Species;
                    // The tool is cleared, matching the plain sidebar release.
                    game.CurrentInteractionTool = InteractionTool.None;
                    ((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).Press();
                    // The species colour is applied again here.
                    UIColour = new Color(1f, 0.8f, 0.6f);
                    ((SideBarButton)ControlAccess["SharedSpeciesButton"]).ActiveButton.OldState = ButtonState.Hover;
                    ((SideBarButton)ControlAccess["SharedSpecies2Button"]).ActiveButton.OldState = ButtonState.Hover;
                    ((Button)ControlAccess["StatButton"]).OldState = ButtonState.Hover;
                }

                // Ecosystem selection
                if ((((SideBarButton)ControlAccess["SharedEcosystemButton"]).State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedEcosystemButton"]).OldState == ButtonState.Down)
                    || (((SideBarButton)ControlAccess["SharedEcosystem2Button"]).State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedEcosystem2Button"]).OldState == ButtonState.Down))
                {
                    // Ecosystem sidebar releases use the same Hover-after-Down test and switch to
                    // ecosystem mode.
                    game.SelectionMode = SelectionMode.Ecosystem;
                    // Switching mode resets the interaction tool.
                    game.CurrentInteractionTool = InteractionTool.None;
                    ((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).Press();
                    // Ecosystem mode uses the colour (0.8, 1, 0.6).
                    UIColour = new Color(0.8f, 1f, 0.6f);
                    ((SideBarCollection)ControlAccess["InteractionToolSidebar"]).Nullify();
                    ((SideBarButton)ControlAccess["SharedEcosystemButton"]).OldState = ButtonState.Hover;
                    ((SideBarButton)ControlAccess["SharedEcosystem2Button"]).OldState = ButtonState.Hover;
                }
                // The ecosystem view toggle works like the other two, but it names the Ecosystem
                // view directly instead of looking it up by the current mode.
                if ((((SideBarButton)ControlAccess["SharedEcosystemButton"]).ActiveButton.State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedEcosystemButton"]).ActiveButton.OldState == ButtonState.Down)
                    || (((SideBarButton)ControlAccess["SharedEcosystem2Button"]).ActiveButton.State == ButtonState.Hover && ((SideBarButton)ControlAccess["SharedEcosystem2Button"]).ActiveButton.OldState == ButtonState.Down)
                    || (game.SelectionMode == SelectionMode.Ecosystem && ((Button)ControlAccess["StatButton"]).State == ButtonState.Hover && ((Button)ControlAccess["StatButton"]).OldState == ButtonState.Down))
                {
                    // Because the key is fixed, this branch always opens or closes the Ecosystem
                    // view, whatever mode was active before.
                    if (ActiveUIView != UIViews["Ecosystem"])
                    {
                        // The Ecosystem view is opened from any other view.
                        ActiveUIView = UIViews["Ecosystem"];
                    }
                    else
                    {
                        // A repeat press returns to the compact view.
                        ActiveUIView = UIViews["Compact"];
                    }
                    // The mode is set after the view toggle, as in the other two groups.
                    game.SelectionMode = SelectionMode.Ecosystem;
                    // The tool is reset to none.
                    game.CurrentInteractionTool = InteractionTool.None;
                    ((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).Press();
                    // The ecosystem colour is applied again.
                    UIColour = new Color(0.8f, 1f, 0.6f);
                    ((SideBarButton)ControlAccess["SharedEcosystemButton"]).ActiveButton.OldState = ButtonState.Hover;
                    ((SideBarButton)ControlAccess["SharedEcosystem2Button"]).ActiveButton.OldState = ButtonState.Hover;
                    ((Button)ControlAccess["StatButton"]).OldState = ButtonState.Hover;
                }

                // Each of these one-shot buttons opens a view and is forced back to Up, so its
                // release is not reported again on the next frame.
                if (((Button)ControlAccess["HighlightButton"]).OnRelease())
                {
                    // The highlight filter view replaces whatever view was open.
                    ActiveUIView = UIViews["HighlightFilter"];
                    ((Button)ControlAccess["HighlightButton"]).State = ButtonState.Up;
                }
                // The rover button works the same way.
                if (((Button)ControlAccess["RoverButton"]).OnRelease())
                {
                    // The Rovers view becomes active.
                    ActiveUIView = UIViews["Rovers"];
                    ((Button)ControlAccess["RoverButton"]).State = ButtonState.Up;
                }
                // The nursery button opens its view and primes its spinner.
                if (((Button)ControlAccess["NurseryButton"]).OnRelease())
                {
                    // The Nursery view becomes active before the spinner is set.
                    ActiveUIView = UIViews["Nursery"];
                    // The view copies its spinner into the nursery, so the spinner starts at its value.
                    ((ValueSpinner)ControlAccess["NurseryRadiationSpinner"]).Value = world.Nursery.AppliedRadiation;
                    ((Button)ControlAccess["NurseryButton"]).State = ButtonState.Up;
                }
                // Opens the Ecosystem view on the tab page at index 1. Every page is deactivated
                // first, so exactly one page ends up active.
                if (((Button)ControlAccess["cladeogramButton"]).OnRelease())
                {
                    // The view is set before the tab pages are changed.
                    ActiveUIView = UIViews["Ecosystem"];
                    // Clearing every page first keeps more than one page from being active at
                    // once.
                    foreach (TabPage tabPage in ((TabControl)ControlAccess["ecosystemTabControl"]).TabPages)
                        tabPage.isActive = false;
                    ((TabControl)ControlAccess["ecosystemTabControl"]).TabPages[1].isActive = true;
                    ((Button)ControlAccess["cladeogramButton"]).State = ButtonState.Up;
                    // The mode is set to Ecosystem to match the view that was opened.
                    game.SelectionMode = SelectionMode.Ecosystem;
                }
                // Works like the cladeogram button, but selects the tab page at index 3.
                if (((Button)ControlAccess["satMapButton"]).OnRelease())
                {
                    // The Ecosystem view becomes active.
                    ActiveUIView = UIViews["Ecosystem"];
                    // All pages are cleared before one is chosen.
                    foreach (TabPage tabPage in ((TabControl)ControlAccess["ecosystemTabControl"]).TabPages)
                        tabPage.isActive = false;
                    ((TabControl)ControlAccess["ecosystemTabControl"]).TabPages[3].isActive = true;
                    ((Button)ControlAccess["satMapButton"]).State = ButtonState.Up;
                    // The selection mode follows the view.
                    game.SelectionMode = SelectionMode.Ecosystem;
                }

                ((Label)ControlAccess["CompactWorldSidebarLabel"]).Text = Math.Round((double)cCamera.temperature) + "°c\r\n\r\nx" + world.speciesList.Count + "\r\n\r\nx" + world.creatureList.liveCreatures.ToString();

                // The arrow icon and its size show how fast the population count is changing.
                // Thresholds are at ±6, ±12 and ±18.
                PictureBox popAccelerationImage = (PictureBox)ControlAccess["popAccelerationImage"];
                // The acceleration is read once, so the icon choice and the size choice both use
                // the same value.
                float popAcceleration = world.creatureList.populationAccelleration;
                // Above +6 icon 8 is shown; below −6 icon 9; anywhere in between the image is
                // cleared.
                if (popAcceleration > 6f)
                    popAccelerationImage.Image = GeneIcons[8];
                else if (popAcceleration < -6f)
                    popAccelerationImage.Image = GeneIcons[9];
                else
                    popAccelerationImage.Image = null;

                // Each tier grows the icon by 6 and moves its corner back by 3, keeping its centre
                // at (66, 80): 54+12, 57+9 and 60+6 all give 66. For example, −15 fails the ±18
                // test, passes the ±12 test, and gets an 18×18 icon at (57, 71).
                if (popAcceleration > 18f || (popAcceleration <= 6f && popAcceleration < -18f))
                {
                    // This is the largest tier, 24×24.
                    popAccelerationImage.Position = new Vector2(54f, 68f);
                    // The size matches the position shift above.
                    popAccelerationImage.Size = new Vector2(24f, 24f);
                }
                else if (popAcceleration > 12f || (popAcceleration <= 6f && popAcceleration < -12f))
                {
                    // This is the middle tier, 18×18.
                    popAccelerationImage.Position = new Vector2(57f, 71f);
                    // The size is set alongside the position.
                    popAccelerationImage.Size = new Vector2(18f, 18f);
                }
                else if (popAcceleration > 6f || popAcceleration < -6f)
                {
                    // This is the smallest tier, used between 6 and 12 in either direction.
                    popAccelerationImage.Position = new Vector2(60f, 74f);
                    // Between −6 and 6 no branch runs and the size is left as it was, but the
                    // image is already null, so nothing is drawn.
                    popAccelerationImage.Size = new Vector2(12f, 12f);
                }

                // When the creature cap is reached, the readout turns red and a CAPPED line is
                // added after the text built above. Otherwise the colour is reset to white every
                // frame.
                if (game.hittingCreatureCap)
                {
                    ((Label)ControlAccess["CompactWorldSidebarLabel"]).Colour = Color.Red;
                    ((Label)ControlAccess["CompactWorldSidebarLabel"]).Text += "\r\nCAPPED";
                }
                else
                    ((Label)ControlAccess["CompactWorldSidebarLabel"]).Colour = Color.White;
            }

            // Main menu tree of life
            ((PictureBox)ControlAccess["MainMenuBackgroundSprite"]).rotation = TreeOfLifeScreenRotation + TreeOfLifeContinualRotation + TreeOfLifeSpinRotation;
            // The screen rotation moves 10% of the remaining gap toward its target each frame, for
            // example 0 → 0.1 → 0.19 for a target of 1. The sprite was already given this frame's
            // rotation above, so it shows the values from before this update.
            TreeOfLifeScreenRotation += (TreeOfLifeModifierTarget - TreeOfLifeScreenRotation) * 0.1f;
            // Spin speed loses 2% per frame, so a flick fades out smoothly.
            TreeOfLifeSpinVelocity *= 0.98f;
            // The constant drift keeps the backdrop turning even with no input.
            TreeOfLifeContinualRotation += 0.0001f;
            // Spin is subtracted, so a positive velocity turns the backdrop the opposite way from
            // the drift.
            TreeOfLifeSpinRotation -= TreeOfLifeSpinVelocity;
            // Dragging upward while pressed adds speed in proportion to the vertical movement
            // since last frame, as a fraction of screen height. With a 1000-pixel screen, moving
            // from 500 to 400 adds 0.1 × 0.1 = 0.01.
            if (isMouseDown)
                TreeOfLifeSpinVelocity += (TreeOfLifeCatchMousePosition / screenHeight - mousePosition.Y / screenHeight) * 0.1f;
            // The position is saved every frame, pressed or not, so the next drag delta is
            // measured only from the last frame.
            TreeOfLifeCatchMousePosition = mousePosition.Y;
            // Stores the pressed state for the next frame.
            wasMouseDown = isMouseDown;

            // The visibility flips once per press. The latch stays true while the button is held,
            // so holding it does not flip visibility again on every frame.
            if (((SideBarButton)ControlAccess["ThoughtBubbleToggleButton"]).State == ButtonState.Down)
            {
                // Only the first Down frame after a release gets through this test.
                if (!thoughtBubbleToggle)
                {
                    // Visibility is inverted and the tooltip is set to match the new state.
                    game.BehaviorSpriteManager.Visible = !game.BehaviorSpriteManager.Visible;
                    if (game.BehaviorSpriteManager.Visible)
                        ((SideBarButton)ControlAccess["ThoughtBubbleToggleButton"]).TooltipText = "Thoughts: Shown";
                    else
                        ((SideBarButton)ControlAccess["ThoughtBubbleToggleButton"]).TooltipText = "Thoughts: Hidden";
                }
                // The latch is set on every held frame.
                thoughtBubbleToggle = true;
            }
            else
            {
                // Releasing the button resets the latch, ready for the next press.
                thoughtBubbleToggle = false;
            }

            // The same latch pattern serves the camera button and the V key. Either one starts a
            // single switch per press.
            if (((SideBarButton)ControlAccess["CameraModeToggleButton"]).State == ButtonState.Down || kState.IsKeyDown(Keys.V))
            {
                // Only the first frame of a press or key hold reaches the switch.
                if (!cameraModeToggle)
                {
                    // FPS and RTS swap with each other. Any other type, such as the forced Orbit,
                    // returns to rememberedCameraType.
                    if (cCamera.cameraType == CameraType.FPS)
                        cCamera.cameraType = CameraType.RTS;
                    else if (cCamera.cameraType == CameraType.RTS)
                        cCamera.cameraType = CameraType.FPS;
                    else
                        cCamera.cameraType = cCamera.rememberedCameraType;

                    // The tooltip is updated only for FPS and RTS. After a restore to another type
                    // it keeps its previous text.
                    if (cCamera.cameraType == CameraType.FPS)
                        ((SideBarButton)ControlAccess["CameraModeToggleButton"]).TooltipText = "Camera Mode: FPS [V]";
                    else if (cCamera.cameraType == CameraType.RTS)
                        ((SideBarButton)ControlAccess["CameraModeToggleButton"]).TooltipText = "Camera Mode: RTS [V]";
                }
                // The latch is held while the input stays down.
                cameraModeToggle = true;
            }
            else
            {
                // The latch clears once neither the button nor V is down.
                cameraModeToggle = false;
            }

            // Rover control mode uses the same one-shot latch.
            if (((SideBarButton)ControlAccess["roverDriveToggleButton"]).State == ButtonState.Down)
            {
                // Only the first Down frame changes the mode.
                if (!roverDriveModeToggle)
                {
                    // The mode cycles Direct → Indirect → None → Direct. Any unexpected value also
                    // goes to Direct.
                    if (ProfileOptions.directRoverControl == "Direct")
                        ProfileOptions.directRoverControl = "Indirect";
                    else if (ProfileOptions.directRoverControl == "Indirect")
                        ProfileOptions.directRoverControl = "None";
                    else
                        ProfileOptions.directRoverControl = "Direct";

                    // The tooltip always names the mode that was just set.
                    if (ProfileOptions.directRoverControl == "Direct")
                        ((SideBarButton)ControlAccess["roverDriveToggleButton"]).TooltipText = "Rover Control Mode: Direct";
                    else if (ProfileOptions.directRoverControl == "Indirect")
                        ((SideBarButton)ControlAccess["roverDriveToggleButton"]).TooltipText = "Rover Control Mode: Indirect";
                    else
                        ((SideBarButton)ControlAccess["roverDriveToggleButton"]).TooltipText = "Rover Control Mode: None";
                }
                // The latch is held until the button leaves Down.
                roverDriveModeToggle = true;
            }
            else
            {
                // The latch resets on release.
                roverDriveModeToggle = false;
            }

            // Player interaction tools
            if (((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).OnRelease())
            {
                // Each tool button, on release, switches to creature mode, applies the same colour
                // and picks its tool.
                game.SelectionMode = SelectionMode.Creature;
                // Every tool button uses the colour (1, 0.8, 0.6).
                UIColour = new Color(1f, 0.8f, 0.6f);
                // The cursor button means no tool.
                game.CurrentInteractionTool = InteractionTool.None;
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionMoveButton"]).OnRelease())
            {
                // Move tool: creature mode is set first.
                game.SelectionMode = SelectionMode.Creature;
                // The colour is applied as for every tool button.
                UIColour = new Color(1f, 0.8f, 0.6f);
                // Selects the move tool.
                game.CurrentInteractionTool = InteractionTool.Move;
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionFeedButton"]).OnRelease())
            {
                // Feed tool: same pattern.
                game.SelectionMode = SelectionMode.Creature;
                // The shared tool colour is set.
                UIColour = new Color(1f, 0.8f, 0.6f);
                // Selects the feed tool.
                game.CurrentInteractionTool = InteractionTool.Feed;
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionKillButton"]).OnRelease())
            {
                // Kill tool: same pattern.
                game.SelectionMode = SelectionMode.Creature;
                // The shared tool colour is set.
                UIColour = new Color(1f, 0.8f, 0.6f);
                // Selects the kill tool.
                game.CurrentInteractionTool = InteractionTool.Kill;
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionGeneSpliceButton"]).OnRelease())
            {
                // Gene splice tool: same pattern.
                game.SelectionMode = SelectionMode.Creature;
                // The shared tool colour is set.
                UIColour = new Color(1f, 0.8f, 0.6f);
                // Selects the splice tool.
                game.CurrentInteractionTool = InteractionTool.Splice;
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionRadGunButton"]).OnRelease())
            {
                // Irradiate tool: same pattern.
                game.SelectionMode = SelectionMode.Creature;
                // The shared tool colour is set.
                UIColour = new Color(1f, 0.8f, 0.6f);
                // Selects the irradiate tool.
                game.CurrentInteractionTool = InteractionTool.Irradiate;
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionReviveButton"]).OnRelease())
            {
                // Revive tool: same pattern.
                game.SelectionMode = SelectionMode.Creature;
                // The shared tool colour is set.
                UIColour = new Color(1f, 0.8f, 0.6f);
                // Selects the revive tool.
                game.CurrentInteractionTool = InteractionTool.Revive;
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionCursorButton"]).OnRelease())
            {
                // Creature mode with no tool, as for the cursor button above.
                game.SelectionMode = SelectionMode.Creature;
                // The shared tool colour is set.
                UIColour = new Color(1f, 0.8f, 0.6f);
                // The tool is cleared.
                game.CurrentInteractionTool = InteractionTool.None;
            }

            // Climate change
            if (((SideBarButton)ControlAccess["climateChangeTempUpButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["climateChangeTempUpButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["climateChangeTempUpButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["climateChangeTempUpButton"]).OldState = ButtonState.Hover;
                // Sets the fading notice's countdown. The label's alpha is timer/40, so it starts
                // fully opaque and is half faded at 20.
                ecoChangingTimer = 40;
                ((Label)ControlAccess["ecoChangeLabel"]).Text = "TEMPERATURE WARMING";
                // Each warming step adds 0.05, up to a cap of 0.5. For example, 0.48 would become
                // 0.53 and is clamped to 0.5.
                world.climate.globalTemperature += 0.05f;
                // The cap is checked after the step, so the value can reach exactly 0.5.
                if (world.climate.globalTemperature > 0.5f)
                    world.climate.globalTemperature = 0.5f;
                // The tooltips are refreshed so they describe the new climate values.
                SetEcosystemTooltipTexts();
            }
            if (((SideBarButton)ControlAccess["climateChangeTempDownButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["climateChangeTempDownButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["climateChangeTempDownButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["climateChangeTempDownButton"]).OldState = ButtonState.Hover;
                // Restarts the notice countdown.
                ecoChangingTimer = 40;
                ((Label)ControlAccess["ecoChangeLabel"]).Text = "TEMPERATURE COOLING";
                // Cooling removes 0.05 per press and has a lower floor than warming: −1 instead of
                // −0.5.
                world.climate.globalTemperature -= 0.05f;
                // For example, −0.98 would become −1.03 and is clamped to −1.
                if (world.climate.globalTemperature < -1f)
                    world.climate.globalTemperature = -1f;
                // The tooltips are refreshed after the change.
                SetEcosystemTooltipTexts();
            }
            if (((SideBarButton)ControlAccess["climateChangeFertUpButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["climateChangeFertUpButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["climateChangeFertUpButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["climateChangeFertUpButton"]).OldState = ButtonState.Hover;
                // Restarts the notice countdown.
                ecoChangingTimer = 40;
                ((Label)ControlAccess["ecoChangeLabel"]).Text = "FERTILITY INCREASING";
                // Fertility moves in steps of 0.05, capped at 0.5 on the way up.
                world.climate.globalFertility += 0.05f;
                // The clamp applies only on the upper side here.
                if (world.climate.globalFertility > 0.5f)
                    world.climate.globalFertility = 0.5f;
                // The tooltips are refreshed.
                SetEcosystemTooltipTexts();
            }
            if (((SideBarButton)ControlAccess["climateChangeFertDownButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["climateChangeFertDownButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["climateChangeFertDownButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["climateChangeFertDownButton"]).OldState = ButtonState.Hover;
                // Restarts the notice countdown.
                ecoChangingTimer = 40;
                ((Label)ControlAccess["ecoChangeLabel"]).Text = "FERTILITY DECREASING";
                // Fertility falls by 0.05 per press, down to a floor of −0.5.
                world.climate.globalFertility -= 0.05f;
                // The lower clamp is checked after the step.
                if (world.climate.globalFertility < -0.5f)
                    world.climate.globalFertility = -0.5f;
                // The tooltips are refreshed.
                SetEcosystemTooltipTexts();
            }
            if (((SideBarButton)ControlAccess["climateChangeWaterUpButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["climateChangeWaterUpButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["climateChangeWaterUpButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["climateChangeWaterUpButton"]).OldState = ButtonState.Hover;
                // Restarts the notice countdown.
                ecoChangingTimer = 40;
                ((Label)ControlAccess["ecoChangeLabel"]).Text = "WATER LEVEL RISING";
                // Water presses move only the target height, by 0.02, and this method applies no
                // clamp.
                world.waterPlane.ModifiableWaterHeightTarget += 0.02f;
                // The tooltips are refreshed after the target changes.
                SetEcosystemTooltipTexts();
            }
            if (((SideBarButton)ControlAccess["climateChangeWaterDownButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["climateChangeWaterDownButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["climateChangeWaterDownButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["climateChangeWaterDownButton"]).OldState = ButtonState.Hover;
                // Restarts the notice countdown.
                ecoChangingTimer = 40;
                ((Label)ControlAccess["ecoChangeLabel"]).Text = "WATER LEVEL FALLING";
                // Lowers the target by 0.02, again with no clamp here.
                world.waterPlane.ModifiableWaterHeightTarget -= 0.02f;
                // The tooltips are refreshed.
                SetEcosystemTooltipTexts();
            }
            if (((SideBarButton)ControlAccess["ecosystemFenceButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["ecosystemFenceButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["ecosystemFenceButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["ecosystemFenceButton"]).OldState = ButtonState.Hover;
                // Builds a barbed-wire fence on the current terrain on each release, using the
                // graphics device.
                world.fenceList.BuildFence(GraphicsDevice, world.terrain, SpeciesALRE.World.Artificial.FenceType.BarbedWire);
            }
            if (((SideBarButton)ControlAccess["ecosystemDeviceButton"]).ActiveButton.OnRelease() || ((SideBarButton)ControlAccess["ecosystemDeviceButton"]).OnRelease())
            {
                ((SideBarButton)ControlAccess["ecosystemDeviceButton"]).ActiveButton.OldState = ButtonState.Hover;
                ((SideBarButton)ControlAccess["ecosystemDeviceButton"]).OldState = ButtonState.Hover;
                // The device button only opens the Devices view; it makes no world change here.
                ActiveUIView = UIViews["Devices"];
            }
            if (((SideBarButton)ControlAccess["PlayerInteractionKillButton"]).OnRelease())
            {
                // Same handling as the kill tool button above: creature mode, tool colour, kill
                // tool.
                game.SelectionMode = SelectionMode.Creature;
                UIColour = new Color(1f, 0.8f, 0.6f);
                game.CurrentInteractionTool = InteractionTool.Kill;
            }

            // Extreme climate messages
            // The climate exists only once a world has been built; before that, as on the main
            // menu, nothing is counted.
            if (world.climate != null && world.climate.globalTemperature > 0.4f)
            {
                // The counter grows by the speed multiplier, so warnings build up ten times faster
                // at x10 and not at all while paused. At x1 the message comes after 25001 frames
                // above 0.4; at x10 after 2501.
                heatTemperatureWarnings += (int)game.world.gameSpeedMultiplier;
                // The Warned flag makes the message appear once. It is not reset in this method.
                if (heatTemperatureWarnings > 25000 && !heatTemperatureWarned)
                {
                    // The message is added through the messaging handler with the yellow colour
                    // (1, 1, 0).
                    MessagingHandler.AddMessage("\"Global warming isn't real!\" the last creature shouts, just before it bursts into flame.", true, new Vector3(1f, 1f, 0f));
                    // From here on this warning is suppressed.
                    heatTemperatureWarned = true;
                }
            }
            else
            {
                // Leaving the hot range resets the count, so only time spent continuously above
                // 0.4 counts.
                heatTemperatureWarnings = 0;
            }
            if (world.climate != null && world.climate.globalTemperature < -0.9f)
            {
                // The cold counter works like the heat one, below −0.9, and is also scaled by the
                // speed.
                coldTemperatureWarnings += (int)game.world.gameSpeedMultiplier;
                // It shares the heat threshold of 25000.
                if (coldTemperatureWarnings > 25000 && !coldTemperatureWarned)
                {
                    // The message is shown with the same colour as the heat message.
                    MessagingHandler.AddMessage("Make an ice pun. Go on. You know you want to.", true, new Vector3(1f, 1f, 0f));
                    // It is shown once.
                    coldTemperatureWarned = true;
                }
            }
            else
            {
                // The count restarts whenever the temperature rises back above −0.9.
                coldTemperatureWarnings = 0;
            }
            if (world.waterPlane.ModifiableWaterHeightTarget > 0.8f)
            {
                // The flood counter tracks the water target above 0.8 and has a lower threshold of
                // 15000. At x3 that takes 5001 frames.
                floodWarnings += (int)game.world.gameSpeedMultiplier;
                // The flag keeps the flood message to a single showing.
                if (floodWarnings > 15000 && !floodWarned)
                {
                    // The flood message uses the same colour as the climate messages.
                    MessagingHandler.AddMessage("Player used \"Literal Global Flood\". It's super effective!", true, new Vector3(1f, 1f, 0f));
                    // Further flood messages are suppressed.
                    floodWarned = true;
                }
            }
            else
            {
                // Dropping the target to 0.8 or below resets the count.
                floodWarnings = 0;
            }

            // During play the four thumbnails are pointed at the shared display sprites every
            // frame, so they follow whatever those sprites currently hold.
            if (game.GameState == GameStateMode.Game)
            {
                ((PictureBox)ControlAccess["CreaturePictureBox"]).Image = creatureDisplaySprite;
                ((PictureBox)ControlAccess["SpeciesListThumbnail"]).Image = creatureDisplaySprite;
                ((PictureBox)ControlAccess["NurseryCurrentThumbnail"]).Image = creatureDisplaySprite;
                ((PictureBox)ControlAccess["NurseryTargetThumbnail"]).Image = nurseryTargetDisplaySprite;
            }

            // Selected entity buttons
            if (game.selectedEntity != null)
            {
                // For a creature the export button is shown, and the editor button too in
                // genetic-engineer mode. The export text depends on the mode, and both buttons are
                // hidden in ecosystem mode.
                if (game.selectedEntity is SpeciesALRE.World.Creatures.Creature)
                {
                    ((Button)ControlAccess["ExportCreatureButton"]).Visible = true;
                    // The editor button is only made visible when geneticEngineer is set.
                    if (geneticEngineer)
                        ((Button)ControlAccess["CreatureEditorButton"]).Visible = true;
                    // In species mode export works on the species average, and the button text
                    // says so.
                    if (game.SelectionMode == SelectionMode.Species)
                    {
                        ((Button)ControlAccess["ExportCreatureButton"]).Text = "Export Average";
                    }
                    else if (game.SelectionMode == SelectionMode.Creature)
                    {
                        ((Button)ControlAccess["ExportCreatureButton"]).Text = "Export Creature";
                    }
                    else
                    {
                        ((Button)ControlAccess["ExportCreatureButton"]).Visible = false;
                        ((Button)ControlAccess["CreatureEditorButton"]).Visible = false;
                    }
                    // The cast is safe here because of the type test above.
                    SpeciesALRE.World.Creatures.Creature selected = (SpeciesALRE.World.Creatures.Creature)game.selectedEntity;
                    // A creature that is dead or no longer active is deselected, so the buttons
                    // disappear on the next frame.
                    if (selected.FiniteStateMachine == SpeciesALRE.World.Creatures.CreatureFSM.Dead || !selected.isActive)
                    {
                        // Clearing the selection makes the null branch below hide every button.
                        game.selectedEntity = null;
                    }
                }
                else if (game.selectedEntity is SpeciesALRE.World.Artificial.FencePost)
                {
                    // Any fence type except Concrete can be removed.
                    if (((SpeciesALRE.World.Artificial.FencePost)game.selectedEntity).Parent.Type != SpeciesALRE.World.Artificial.FenceType.Concrete)
                        ((Button)ControlAccess["removeConstructionButton"]).Visible = true;
                    else
                        ((Button)ControlAccess["removeConstructionButton"]).Visible = false;
                }
                else if (game.selectedEntity is SpeciesALRE.World.Artificial.ClimateDevice)
                {
                    ((Button)ControlAccess["removeConstructionButton"]).Visible = true;
                }
            }
            else
            {
                ((Button)ControlAccess["ExportCreatureButton"]).Visible = false;
                ((Button)ControlAccess["CreatureEditorButton"]).Visible = false;
                ((Button)ControlAccess["removeConstructionButton"]).Visible = false;
            }

            // Export picks the species average in species mode and the selected creature
            // otherwise, pauses the game and opens the export view. The file name is prefilled
            // with the species name.
            if (((Button)ControlAccess["ExportCreatureButton"]).OnRelease())
            {
                // The choice depends only on the selection mode at the time of the click.
                if (game.SelectionMode == SelectionMode.Species)
                    selectedCreature = game.speciesAverageCreature;
                else
                    selectedCreature = game.selectedCreature;
                // The game is paused while the export view is open.
                game.GameState = GameStateMode.Paused;
                // The export source is marked as a single creature for the export view.
                ExportSource = SpeciesALRE.UI.ExportSource.IndividualCreature;
                // The export view is opened before its text box and file list are filled in.
                ActiveUIView = UIViews["Export"];
                ((TextBox)ControlAccess["ExportInputText"]).Text = selectedCreature.species.Name.ToString();
                ((FileExplorer)ControlAccess["ExportFileExplorer"]).PopulateFileExplorer(saveCreaturesDirectory, ".txt");
                ((FileExplorer)ControlAccess["ExportFileExplorer"]).OldSelectedIndex = -1;
            }

            // Opens the editor on a copy of the selected creature's genes. The new genome's values
            // are cleared and replaced by the creature's, so the editor starts from that creature
            // rather than a default.
            if (geneticEngineer && ((Button)ControlAccess["CreatureEditorButton"]).OnRelease())
            {
                ((Button)ControlAccess["CreatureEditorButton"]).State = ButtonState.Up;
                // A fresh genome is built from the world's creature and species data.
                game.creatureEditorGenome = new SpeciesALRE.World.Creatures.Genome(world.cData, world.sData);
                // The default values are removed so that only the copied values remain.
                game.creatureEditorGenome.GeneticValues.Clear();
                // The creature's values are inserted at index 0, so the list holds them in their
                // original order.
                game.creatureEditorGenome.GeneticValues.InsertRange(0, game.selectedCreature.GeneticValues);
                // The editable creature is rebuilt from the copied genome.
                game.editableCreature.InitialiseFromGenome(world.cData, 0f, game.creatureEditorGenome);
                // Every gene spinner is told to take its value from the genome, and its checkbox
                // is hidden.
                foreach (GeneValueSpinner geneLabel in CreatureEditorGeneLabels)
                {
                    // ImportValue is set on every spinner in the list.
                    geneLabel.ImportValue = true;
                    // The checkbox is hidden on every spinner as well.
                    geneLabel.CheckboxVisible = false;
                }
                // The game is paused while editing.
                game.GameState = GameStateMode.Paused;
                // The editor view becomes active.
                ActiveUIView = UIViews["Editor"];
            }

            // Removing a fence post removes its whole parent fence, not just that post. A device
            // is removed by itself. Either way the selection is cleared.
            if (((Button)ControlAccess["removeConstructionButton"]).OnRelease())
            {
                // Fence posts are removed through their parent fence.
                if (game.selectedEntity is SpeciesALRE.World.Artificial.FencePost)
                {
                    // The whole fence is taken out of the fence list.
                    world.fenceList.Fences.Remove(((SpeciesALRE.World.Artificial.FencePost)game.selectedEntity).Parent);
                }
                else if (game.selectedEntity is SpeciesALRE.World.Artificial.ClimateDevice)
                {
                    // The device itself is removed from the device list.
                    world.deviceList.Remove((SpeciesALRE.World.Artificial.ClimateDevice)game.selectedEntity);
                }
                // The selection is cleared whatever type was removed.
                game.selectedEntity = null;
            }

            // A fossil can stay selected only in ecosystem mode. Leaving that mode clears the
            // fossil and the creature and species selections tied to it.
            if (game.SelectionMode != SelectionMode.Ecosystem && game.selectedFossil != null)
            {
                // The fossil selection is cleared first.
                game.selectedFossil = null;
                // The selected creature is cleared with it.
                selectedCreature = null;
                // The selected species is cleared as well.
                game.selectedSpecies = null;
            }

            ((Label)ControlAccess["CompactDebugLabel"]).Text = Game1.debugString;

            // Dispatches to the active view's own update, after all the shared handling above.
            switch (ActiveUIView.Key)
            {
                // With no view there is nothing to update.
                case UIViewKey.None:
                    // Nothing runs for this case.
                    break;
                // Main menu.
                case UIViewKey.MainMenu:
                    // Runs the main menu logic.
                    MainMenu_Update();
                    // Done for this view.
                    break;
                // New world screen.
                case UIViewKey.NewWorld:
                    // Runs the new world logic.
                    NewWorld_Update();
                    // Done for this view.
                    break;
                // Load world screen.
                case UIViewKey.LoadWorld:
                    // Runs the load world logic.
                    LoadWorld_Update();
                    // Done for this view.
                    break;
                // Options screen.
                case UIViewKey.Options:
                    // Runs the options logic.
                    Options_Update();
                    // Done for this view.
                    break;
                // Pause menu.
                case UIViewKey.Paused:
                    // Runs the pause menu logic.
                    Paused_Update();
                    // Done for this view.
                    break;
                // Save dialog opened from the pause menu.
                case UIViewKey.Paused_SaveWorld:
                    // Runs the save dialog logic.
                    Paused_SaveWorld_Update();
                    // Done for this view.
                    break;
                // Load dialog opened from the pause menu.
                case UIViewKey.Paused_LoadWorld:
                    // Runs the paused load logic.
                    Paused_LoadWorld_Update();
                    // Done for this view.
                    break;
                // Options opened from the pause menu.
                case UIViewKey.Paused_Options:
                    // Runs the paused options logic.
                    Paused_Options_Update();
                    // Done for this view.
                    break;
                // Compact view.
                case UIViewKey.Compact:
                    // Runs the compact view logic.
                    Compact_Update();
                    // Done for this view.
                    break;
                // Creature detail view.
                case UIViewKey.Creature:
                    // Runs the creature view logic.
                    Creature_Update();
                    // Done for this view.
                    break;
                // The species view also receives the raw mouse and the pressed flag.
                case UIViewKey.Species:
                    // Runs the species view logic with those inputs.
                    Species_Update(gameMouse, mousePosition, isMouseDown);
                    // Done for this view.
                    break;
                // The Ecosystem view also runs the highlight filter update, right after its own.
                case UIViewKey.Ecosystem:
                    // Runs the ecosystem logic with mouse input.
                    Ecosystem_Update(gameMouse, mousePosition, isMouseDown);
                    // The highlight filter update follows the ecosystem update.
                    HighlightFilter_Update();
                    // Done for this view.
                    break;
                // Highlight filter view on its own.
                case UIViewKey.HighlightFilter:
                    // Runs only the highlight filter logic.
                    HighlightFilter_Update();
                    // Done for this view.
                    break;
                // Devices view.
                case UIViewKey.Devices:
                    // Runs the devices logic.
                    Devices_Update();
                    // Done for this view.
                    break;
                // Rovers view.
                case UIViewKey.Rovers:
                    // Runs the rovers logic.
                    Rovers_Update();
                    // Done for this view.
                    break;
                // The nursery update returns a mouse position that replaces the local one, and
                // that value is what gets stored as oldMousePosition below.
                case UIViewKey.Nursery:
                    // The returned position overwrites the local variable.
                    mousePosition = Nursery_Update(gameMouse, mousePosition, isMouseDown);
                    // Done for this view.
                    break;
                // Game over screen.
                case UIViewKey.Paused_GameOver:
                    // Runs the game over logic.
                    Paused_GameOver_Update();
                    // Done for this view.
                    break;
                // Ultra time view.
                case UIViewKey.UltraTime:
                    // Runs the ultra time logic.
                    UltraTime_Update();
                    // Done for this view.
                    break;
                // Export dialog.
                case UIViewKey.Paused_Export:
                    // Runs the export logic.
                    Paused_Export_Update();
                    // Done for this view.
                    break;
                // Import dialog.
                case UIViewKey.Paused_Import:
                    // Runs the import logic.
                    Paused_Import_Update();
                    // Done for this view.
                    break;
                // The editor, like the nursery, returns the mouse position that is stored for the
                // next frame.
                case UIViewKey.Paused_Editor:
                    // The returned position overwrites the local variable.
                    mousePosition = Paused_Editor_Update(gameMouse, mousePosition, isMouseDown);
                    // Done for this view.
                    break;
            }

            // Saved after the view update, so any position a view returned is the one the next
            // frame compares against.
            oldMousePosition = mousePosition;
            // The scroll wheel total is stored so that the next frame can measure how far the
            // wheel turned.
            oldMouseScroll = gameMouse.mouseState.ScrollWheelValue;
        }
    }
}
