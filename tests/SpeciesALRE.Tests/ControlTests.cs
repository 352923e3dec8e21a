/*
 * Drives the game's UI controls (button, combo box, value spinner, group boxes, clade diagram) and
 * the profile settings bound to them through the real per-frame path, and checks what they end up
 * reporting. The constructor puts a private view in front and switches the game out of live play.
 * Show registers controls with both that view and the UIManager's active list. Frame is the single
 * step of simulated time, and Click and Type are built from it. Dispose undoes every one of these
 * changes, and also restores the profile if a test called KeepProfile first, so later tests in the
 * shared "Game" collection see the game as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.UI;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    // The game's own controls, shown in a view of their own and driven as the game drives them:
    // the mouse goes into Game1.gMouse, UIManager.Update hands it (and the keys) to the controls
    // in ControlActives, and UIManager.Draw clears the focus and draws the view.
    [Collection("Game")]
    public class ControlTests : IDisposable
    {
        readonly TestGame game;
        readonly UIManager.UIView view = new UIManager.UIView(UIManager.UIViewKey.None);
        /// <summary>
        /// Captured when the instance is built, before the constructor swaps in the test view, so
        /// Dispose can put the previous view back.
        /// </summary>
        readonly UIManager.UIView oldView = UIManager.ActiveUIView;
        readonly GameStateMode oldState;
        /// <summary>
        /// Stays null unless KeepProfile ran; Dispose only reloads and deletes the profile copy
        /// when it is set.
        /// </summary>
        string profileBackup;
        int oldWidth, oldHeight;

        /// <summary>
        /// Read on each use rather than stored, so the helpers always reach whichever UIManager the
        /// game currently holds.
        /// </summary>
        static UIManager UI { get { return UIManager.CurrentInstance; } }

        public ControlTests(GameFixture fixture)
        {
            game = fixture.Game;
            // Saved before the switch to MainMenu below so that Dispose can restore it.
            oldState = game.GameState;
            // Out of live play the UIManager only feeds the controls and runs the view's update.
            game.GameState = GameStateMode.MainMenu;
            UIManager.ActiveUIView = view;
        }

        public void Dispose()
        {
            // Shown controls are removed from ControlActives one by one, because Show added each
            // to both lists and only the view itself is discarded.
            foreach (Control control in view.Controls)
                UI.ControlActives.Remove(control);
            UIManager.ActiveUIView = oldView;
            game.GameState = oldState;
            // The shared mouse state outlives the test, so a test ending with the button held
            // would leave the next test starting mid-press.
            Game1.gMouse.leftButtonDown = false;
            // Settings are reloaded from the backup file, then width and height are set on their
            // own and pushed to the bound controls, so those controls match the restored values
            // too.
            if (profileBackup != null)
            {
                IControlBoundSetting bad;
                ProfileOptions.LoadSettingsFromFile(profileBackup, out bad);
                ProfileOptions.screenWidth = oldWidth;
                ProfileOptions.screenHeight = oldHeight;
                ProfileOptions.PushSettingsToControls();
                File.Delete(profileBackup);
            }
        }

        /// <summary>
        /// Order matters: controls added earlier are drawn earlier and win the hover focus over
        /// later ones at the same spot, as the focus test relies on.
        /// </summary>
        void Show(params Control[] controls)
        {
            foreach (Control control in controls)
            {
                view.Controls.Add(control);
                UI.ControlActives.Add(control);
            }
        }

        /// <summary>
        /// One game frame: the position is truncated to whole pixels, the keys form the keyboard
        /// state held down during this frame, and Update must run before Draw because Draw clears
        /// the focus that the next Update decides again.
        /// </summary>
        void Frame(float x, float y, bool down, params Keys[] keys)
        {
            Game1.gMouse.mousePositionX = (int)x;
            Game1.gMouse.mousePositionY = (int)y;
            Game1.gMouse.leftButtonDown = down;
            UI.Update(Game1.gMouse, new KeyboardState(keys));
            // Draw expects the shared sprite batch to be open, so the frame wraps it in Begin and
            // End.
            UIManager.spriteBatch.Begin();
            UI.Draw(game.GraphicsDevice);
            UIManager.spriteBatch.End();
        }

        /// <summary>
        /// Two frames, pressed then released, at the same point; controls that act on release fire
        /// on the second.
        /// </summary>
        void Click(float x, float y)
        {
            Frame(x, y, true);
            Frame(x, y, false);
        }

        // Each key is pressed and released with the mouse resting at (x, y).
        void Type(float x, float y, params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                // Each key gets a frame held down and a frame with nothing held, so every key is
                // seen as a fresh press rather than a repeat.
                Frame(x, y, false, key);
                Frame(x, y, false);
            }
        }

        /// <summary>
        /// Writes the current settings to a temporary file and records the screen size, arming
        /// Dispose to restore both.
        /// </summary>
        void KeepProfile()
        {
            profileBackup = Path.GetTempFileName();
            ProfileOptions.SaveSettingsToFile(profileBackup);
            oldWidth = ProfileOptions.screenWidth;
            oldHeight = ProfileOptions.screenHeight;
        }

        /// <summary>
        /// Absolute format makes the 120 by 200 box a pixel rectangle starting at (200, 200); the
        /// three options sit at indices 0, 1 and 2.
        /// </summary>
        static ComboBox YesNoMaybe()
        {
            ComboBox combo = new ComboBox { PositionFormat = Vector2Format.Absolute, Position = new Vector2(200, 200), SizeFormat = Vector2Format.Absolute, Size = new Vector2(120, 200) };
            combo.OptionList = new string[3];
            combo.OptionList[0] = "Yes";
            combo.OptionList[1] = "No";
            combo.OptionList[2] = "Maybe";
            return combo;
        }

        static ValueSpinner Spinner()
        {
            // The spinner starts at 5 with a maximum of 100; its size is left at its default, so
            // tests read its width back rather than assume it.
            return new ValueSpinner { PositionFormat = Vector2Format.Absolute, Position = new Vector2(300, 300), MaxValue = 100, Value = 5 };
        }

        [Fact]
        public void ButtonFiresOnReleaseInsideItsAreaOnly()
        {
            // The button covers x 100 to 150 and y 100 to 120, so (120, 110) is inside and (10,
            // 10) is outside.
            Button button = new Button { PositionFormat = Vector2Format.Absolute, Position = new Vector2(100, 100), SizeFormat = Vector2Format.Absolute, Size = new Vector2(50, 20) };
            Show(button);

            // A frame without a press first moves the mouse onto the button, so the press that
            // follows starts over it.
            Frame(120, 110, false);
            Click(120, 110);
            Assert.True(button.OnRelease());
            // The release is reported once: a second read in the same state returns false.
            Assert.False(button.OnRelease());

            Frame(10, 10, false);
            Click(10, 10);
            Assert.False(button.OnRelease());

            // Pressed inside but released outside, then back over it: no click.
            Frame(120, 110, true);
            // Releasing at (10, 10) ends the press outside the area; the frame after it returns
            // over the button with nothing held.
            Frame(10, 10, false);
            Frame(120, 110, false);
            Assert.False(button.OnRelease());
        }

        [Fact]
        public void ComboBoxOpensOnReleaseAndPicksTheOptionUnderTheMouse()
        {
            ComboBox combo = YesNoMaybe();
            // With ColumnHeight 2, "Yes" and "No" fill the first column and "Maybe" starts a
            // second.
            combo.MultiColumn = true;
            combo.ColumnHeight = 2;
            Show(combo);

            Frame(210, 205, false);
            Frame(210, 205, true);
            // Pressing over the closed box does not open it; only the release in the next frame
            // does.
            Assert.False(combo.CurrentlySelectingSomething);
            Frame(210, 205, false);
            Assert.True(combo.CurrentlySelectingSomething);

            // "Maybe" heads the second column, one box width to the right, below the box.
            float x = 200 + 120 + 10, y = 200 + TestGame.Line * 1.5f;
            // The point is x 330: 200 plus one box width of 120 plus 10 into the second column, at
            // half a line past the first row below the box.
            Frame(x, y, true);
            // A press over an option does not change the selection; the release in the next frame
            // picks it.
            Assert.Equal(0, combo.SelectedIndex);
            Frame(x, y, false);
            Assert.Equal("Maybe", combo.SelectedItem);
            Assert.True(combo.CurrentlySelectingSomething);
            // The list stays open for the frame of the pick and closes on the frame after it.
            Frame(x, y, false);
            Assert.False(combo.CurrentlySelectingSomething);

            // Released away from the open list: closes without a pick.
            Click(210, 205);
            // This release lands 300 pixels below "Maybe", away from every option, so the index
            // stays 2 from the earlier pick.
            Click(210, 200 + TestGame.Line * 1.5f + 300);
            Assert.False(combo.CurrentlySelectingSomething);
            Assert.Equal(2, combo.SelectedIndex);
        }

        [Fact]
        public void ValueSpinnerTakesTypedDigitsAndArrowsWithinItsBounds()
        {
            ValueSpinner spinner = Spinner();
            Show(spinner);
            // Each arrow is half a line tall and wide, using integer division, and the arrows sit
            // in a column just right of the spinner's pixel width.
            int arrow = TestGame.Line / 2;
            float arrowX = 300 + (int)(spinner.width * Game1.screenWidth) + arrow / 2f;
            // Up and down are the centres of two stacked squares, so the down arrow is one arrow
            // height below the up arrow.
            float upY = 300 + arrow / 2f, downY = upY + arrow;

            Frame(0, 0, false);
            Click(arrowX, upY);
            // One click on the up arrow steps the value by one, 5 to 6.
            Assert.Equal(6f, spinner.Value);
            // From 6, six steps reach 0 and the seventh is refused, so the value stays at 0 rather
            // than going to -1.
            for (int i = 0; i < 7; i++)
                Click(arrowX, downY);
            Assert.Equal(0f, spinner.Value);

            Click(310, 305);
            // Clicking the box starts typing; Back clears the single 0, the digits build "42" and
            // Enter takes it.
            Type(310, 305, Keys.Back, Keys.D4, Keys.D2, Keys.Enter);
            Assert.Equal(42f, spinner.Value);

            // Typed past the maximum and taken by a click elsewhere; the arrow stops there too.
            Click(310, 305);
            // Digits are appended to the current number, so this gives 42999, which is cut to the
            // maximum of 100 when the click elsewhere ends the typing.
            Type(310, 305, Keys.D9, Keys.D9, Keys.D9);
            Click(10, 10);
            Assert.Equal(100f, spinner.Value);
            Click(arrowX, upY);
            Assert.Equal(100f, spinner.Value);

            // Escape drops the typing.
            Click(310, 305);
            // Two Backs shorten the text and Escape drops it; the press elsewhere then finds no
            // typing to take, so the value stays at 100.
            Type(310, 305, Keys.Back, Keys.Back, Keys.Escape);
            Frame(10, 10, true);
            Assert.Equal(100f, spinner.Value);
        }

        [Fact]
        public void SpinnerLeftUndrawnStopsTypingAndIgnoresKeys()
        {
            ValueSpinner spinner = Spinner();
            Show(spinner);
            Frame(0, 0, false);
            Click(310, 305);
            // Typing 7 after the 5 already shown makes the text "57".
            Type(310, 305, Keys.D7);

            // Its view is no longer shown: the typed number is kept, later keys are not.
            view.Controls.Remove(spinner);
            // Frames that draw the view without the spinner end its typing and keep 57, and the 8
            // held in the next frame is ignored.
            Frame(310, 305, false);
            Frame(310, 305, false, Keys.D8);
            Frame(310, 305, false);
            view.Controls.Add(spinner);
            // The spinner is shown again but not clicked, so it is not typing: 9 and Enter are
            // ignored, and the value stays 57 rather than becoming 579, which would be cut to 100.
            Type(310, 305, Keys.D9, Keys.Enter);
            Assert.Equal(57f, spinner.Value);
        }

        [Fact]
        public void HoveredControlTakesTheFocusUnlessOneDrawnBeforeItHasIt()
        {
            ComboBox combo = YesNoMaybe();
            // The spinner shares the combo's corner at (200, 200), so (210, 205) is over both.
            ValueSpinner spinner = new ValueSpinner { PositionFormat = Vector2Format.Absolute, Position = new Vector2(200, 200) };
            Show(combo, spinner);

            // The combo, shown first, takes the focus even though the spinner is under the same
            // point.
            Frame(210, 205, false);
            Assert.Same(combo, UIManager.ActiveFocus);
            Frame(600, 600, false);
            Assert.Null(UIManager.ActiveFocus);

            // An invisible combo no longer claims the focus, so the spinner under the same point
            // gets it.
            combo.Visible = false;
            Frame(210, 205, false);
            Assert.Same(spinner, UIManager.ActiveFocus);
        }

        [Fact]
        public void PositionsAndSizesAreScreenFractionsOrPixelsAsTheirFormatSays()
        {
            // Relative values are fractions of these screen dimensions; with Absolute format they
            // are pixels added to the parent's screen position.
            float w = Game1.screenWidth, h = Game1.screenHeight;
            // Default format is relative: the box starts at a quarter of the width and half of the
            // height, and spans half the width and a quarter of the height.
            GroupBox box = new GroupBox { Position = new Vector2(0.25f, 0.5f), Size = new Vector2(0.5f, 0.25f) };
            Label pixels = new Label { PositionFormat = Vector2Format.Absolute, Position = new Vector2(10, 20) };
            box.AddControl(pixels);
            GroupBox inner = new GroupBox { PositionFormat = Vector2Format.Absolute, Position = new Vector2(4, 6) };
            box.AddControl(inner);
            Label fraction = new Label { Position = new Vector2(0.1f, 0.2f) };
            inner.AddControl(fraction);
            // Parent is set but the label is not added to the box's Controls, which is how this
            // label escapes the box's body offset.
            Label header = new Label { Parent = box, PositionFormat = Vector2Format.Absolute, Position = new Vector2(10, 2) };

            Assert.Equal(new Vector2(w * 0.25f + 10, h * 0.5f + 20), pixels.ToScreenPosition);
            // Offsets add up through each parent: the box's fraction, then the inner box's 4 and 6
            // pixels, then the label's own fraction of the screen.
            Assert.Equal(new Vector2(w * 0.25f + 4 + w * 0.1f, h * 0.5f + 6 + h * 0.2f), fraction.ToScreenPosition);

            // A body offset moves the children in Controls, not a header that only has it as parent.
            box.yOffset = 15;
            // The body offset of 15 lands on top of the label's 20 pixels: half the height plus
            // 35.
            Assert.Equal(h * 0.5f + 35, pixels.ToScreenPosition.Y);
            Assert.Equal(h * 0.5f + 2, header.ToScreenPosition.Y);

            Show(box);
            Frame(0, 0, false);
            // Pixel sizes are computed during a frame, so the box is shown and one frame run
            // before they are read.
            Assert.Equal((int)(w * 0.5f), box.sizeWidth);
            // The body offset is taken out of the height: a quarter of the screen height,
            // truncated, minus 15.
            Assert.Equal((int)(h * 0.25f) - 15, box.sizeHeight);
        }

        [Fact]
        public void CladeLegStatesFollowExtinctionAgeAndDescendants()
        {
            SpeciesList list = new SpeciesList();
            // Builds a species with the given parent and origin time. A negative extinction time
            // keeps it living in the list; otherwise it is marked extinct at that time and put in
            // the extinct list.
            Func<Species, float, float, Species> add = (parent, origin, extinction) =>
            {
                Species species = new Species(null, list, null, origin);
                species.Parent = parent;
                if (extinction < 0)
                    list.Add(species);
                else
                {
                    species.isExtinct = true;
                    species.timeExtinction = extinction;
                    list.Extinct.Add(species);
                }
                return species;
            };
            // Now is 100, so species gone before 50 are ancient.
            Species root = add(null, 0, -1), active = add(root, 10, -1);
            // The extinct species ends at 80, after the ancient cutoff of 50. extinctAncestor ends
            // at 70 but has a living child.
            Species extinct = add(root, 60, 80), extinctAncestor = add(root, 20, 70), child = add(extinctAncestor, 50, -1);
            // All three end before 50; ancientAncestor has a child that also ended before 50, and
            // ancient alone carries the fossil added below.
            Species ancient = add(root, 5, 30), ancientAncestor = add(root, 3, 20), ancientChild = add(ancientAncestor, 8, 25);
            Fossil fossil = new Fossil(null, ancient);
            ancient.fossils.Add(fossil);

            // A 400 by 300 pixel diagram with no frame style, so the mouse positions below map
            // straight onto its area.
            CladeDiagram diagram = new CladeDiagram(game, null) { PositionFormat = Vector2Format.Absolute, SizeFormat = Vector2Format.Absolute, Size = new Vector2(400, 300), Style = GroupBoxStyle.None };
            Dictionary<Species, CladeLegState> states = new Dictionary<Species, CladeLegState>();
            HashSet<Species> fossilOn = new HashSet<Species>();
            // The mouse sweeps the diagram on a grid of 8 by 5 pixels, and each point runs a full
            // update and draw at time 100 with the button up.
            for (int x = 0; x < 400; x += 8)
                for (int y = 0; y < 300; y += 5)
                {
                    diagram.Update(list, new Vector2(x, y), false, 100f);
                    diagram.Draw();
                    // Only a hovered species icon names a leg; the walk from that leg up its
                    // parents records the state of each species on the way.
                    if (diagram.CladeLegSpeciesIcon.State != SpeciesALRE.UI.ButtonState.Hover)
                        continue;
                    for (CladeLeg leg = diagram.CladeLegSpeciesIcon.SemiActiveParent; leg != null; leg = leg.parent)
                        states[leg.mySpecies] = leg.state;
                    if (diagram.CladeLegSpeciesIcon.SemiActiveFossil == fossil)
                        fossilOn.Add(diagram.CladeLegSpeciesIcon.SemiActiveParent.mySpecies);
                }

            // Eight states: every species built above was reached by the sweep.
            Assert.Equal(8, states.Count);
            Assert.Equal(CladeLegState.Ancestor, states[root]);
            Assert.Equal(CladeLegState.Active, states[active]);
            // A living species counts as Active even when its parent is an extinct ancestor.
            Assert.Equal(CladeLegState.Active, states[child]);
            Assert.Equal(CladeLegState.Extinct, states[extinct]);
            Assert.Equal(CladeLegState.ExtinctAncestor, states[extinctAncestor]);
            Assert.Equal(CladeLegState.Ancient, states[ancient]);
            Assert.Equal(CladeLegState.Ancient, states[ancientChild]);
            Assert.Equal(CladeLegState.AncientAncestor, states[ancientAncestor]);
            // The fossil shows only on the ancient species' leg, and the sweep finds it there.
            Assert.Equal(new[] { ancient }, fossilOn);
        }

        [Fact]
        public void ProfileSettingsSurviveSaveAndLoadAndABadLineIsNamed()
        {
            KeepProfile();
            string path = Path.GetTempFileName(), copy = Path.GetTempFileName();
            // One line per setting, in the file's fixed order; the values are chosen to be
            // distinct so each assertion below identifies its field.
            string[] lines = { "1600 x 900", "True", "False", "4.25", "333", "44", "777", "True", "2.5", "True", "Legacy", "0.75", "False", "None", "12345" };
            File.WriteAllLines(path, lines);
            IControlBoundSetting bad;

            // Width and height come from parsing the resolution line "1600 x 900".
            Assert.True(ProfileOptions.LoadSettingsFromFile(path, out bad));
            Assert.Equal("1600 x 900", ProfileOptions.resolution);
            Assert.Equal(1600, ProfileOptions.screenWidth);
            Assert.Equal(900, ProfileOptions.screenHeight);
            Assert.True(ProfileOptions.isFullScreen && !ProfileOptions.vSync && ProfileOptions.invertMouse && ProfileOptions.RestartOnMassExtinction && !ProfileOptions.drawGrass);
            Assert.Equal(4.25f, ProfileOptions.terrainLODLevel);
            Assert.Equal(new[] { 333, 44, 777, 12345 }, new[] { ProfileOptions.creatureDrawCap, ProfileOptions.creatureLODDetailCap, ProfileOptions.creatureTotalCap, ProfileOptions.MaximumNumberOfTrees });
            Assert.Equal(2.5f, ProfileOptions.mouseSensitivity);
            Assert.Equal(0.75f, ProfileOptions.MusicVolume);
            Assert.Equal("Legacy", ProfileOptions.ShaderFormat);
            Assert.Equal("None", ProfileOptions.directRoverControl);
            ProfileOptions.SaveSettingsToFile(copy);
            // Saving straight after loading writes back exactly the lines that were read, in the
            // same order.
            Assert.Equal(lines, File.ReadAllLines(copy));

            // Settings before the bad line are loaded, numbers brought within their bounds.
            lines = Profile.DefaultProfile.Replace("\r", "").Split('\n');
            lines[3] = "1";
            lines[4] = "lots";
            File.WriteAllLines(path, lines);
            // Loading stops with false and reports the first setting that failed to parse.
            Assert.False(ProfileOptions.LoadSettingsFromFile(path, out bad));
            Assert.Equal(ProfileOptionsEnum.CreatureDrawCap, bad.Name);
            // The terrain line before the bad one is still applied, and its value of 1 comes back
            // as 3.5.
            Assert.Equal(3.5f, ProfileOptions.terrainLODLevel);
            File.Delete(path);
            File.Delete(copy);
        }

        [Fact]
        public void BoundControlsShowTheSettingsAndGiveThemBackWithinBounds()
        {
            // The test changes live settings, so the profile is backed up for Dispose to restore.
            KeepProfile();
            IControlBoundSetting vSync = ProfileOptions.AllSettings[ProfileOptionsEnum.VSync];
            IControlBoundSetting totalCap = ProfileOptions.AllSettings[ProfileOptionsEnum.CreatureTotalCap];
            IControlBoundSetting sensitivity = ProfileOptions.AllSettings[ProfileOptionsEnum.MouseSensitivity];
            ComboBox vSyncBox = (ComboBox)vSync.Control;
            ValueSpinner capSpinner = (ValueSpinner)totalCap.Control;
            ValueSpinner sensitivitySpinner = (ValueSpinner)sensitivity.Control;

            ProfileOptions.creatureTotalCap = 321;
            // Only the vSync setting is pushed here, yet the total-cap spinner is checked for 321
            // as well.
            vSync.PushToControl();
            Assert.Equal(ProfileOptions.vSync ? "Yes" : "No", vSyncBox.SelectedItem);
            Assert.Equal(321f, capSpinner.Value);

            // The combo is set to the opposite of the current vSync, so the pull below has to flip
            // the setting.
            vSyncBox.SelectedItem = ProfileOptions.vSync ? "No" : "Yes";
            bool wanted = !ProfileOptions.vSync;
            capSpinner.Value = 12.6f;
            sensitivitySpinner.Value = 50f;
            vSync.PullFromControl();
            totalCap.PullFromControl();
            sensitivity.PullFromControl();
            Assert.Equal(wanted, ProfileOptions.vSync);
            // 12.6 is rounded to the nearest whole number, 13, when pulled into the integer cap.
            Assert.Equal(13, ProfileOptions.creatureTotalCap);
            // A spinner value of 50 is cut to the sensitivity's bound of 10 when pulled.
            Assert.Equal(10f, ProfileOptions.mouseSensitivity);
            capSpinner.Value = -4f;
            totalCap.PullFromControl();
            // Negative input is raised to 0, the lowest cap allowed.
            Assert.Equal(0, ProfileOptions.creatureTotalCap);
        }
    }
}
