/*
 * Builds a fixed number of rows of rover controls. Each frame it draws the rows for the rovers in
 * a rover list and keeps them in step with each rover's AI settings. InitialiseButtonList creates
 * one control of each kind per row into parallel lists, so row i's controls all sit at list index
 * i and belong to rover i. Draw walks the rovers from last to first and shows the controls that
 * match the chosen target type. It then pushes the controls' choices into the rover's AI or, while
 * retreiveRoverStats is set, pulls the AI's state back into the controls. Drive and Delete buttons
 * switch the shared GameCamera to chase a rover or remove it, and an Add button below the last row
 * appends a rover.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// A panel of rover rows. The list fields below hold one control per row and are all filled in
    /// the same order, so one index addresses one row across every list.
    /// </summary>
    public class RoverButtonList : Container
    {
        /// <summary>
        /// One-shot flag: when true, the next Draw copies every rover's AI settings into its row
        /// instead of the other way round, and then clears the flag.
        /// </summary>
        public bool retreiveRoverStats = false;
        /// <summary>
        /// Vertical pixel spacing between rows: row i starts at y = RowHeight * i plus a small
        /// offset. For example, row 3 starts at 165 and its drop-downs sit at 175.
        /// </summary>
        int RowHeight = 55;

        /// <summary>
        /// Same object as the roverList field. Draw indexes it by row, so row i always shows the
        /// rover at position i.
        /// </summary>
        public SpeciesALRE.World.Artificial.RoverList RoverList
        {
            get { return roverList; }
            set { roverList = value; }
        }

        /// <summary>
        /// Row buttons. Their count is the number of rows built, and Draw ignores rovers whose
        /// index is at or past it.
        /// </summary>
        List<Button> buttons = new List<Button>();
        /// <summary>
        /// Holds the button made in the last loop pass; Draw repositions it below the last rover
        /// every frame.
        /// </summary>
        Button AddRoverButton;
        List<Label> nameLabels = new List<Label>();
        List<ComboBox> creatureActionDropDowns = new List<ComboBox>();
        List<ComboBox> treeActionDropDowns = new List<ComboBox>();
        List<ComboBox> targetTypeDropDowns = new List<ComboBox>();
        List<ComboBox> highLowDropdowns = new List<ComboBox>();
        List<ComboBox> FilterStatisticDropdowns = new List<ComboBox>();
        List<ComboBox> FilterCategoryDropdowns = new List<ComboBox>();
        List<ComboBox> DescendantsDropdowns = new List<ComboBox>();
        List<Button> SelectTargetButtons = new List<Button>();
        List<ComboBox> FilterTreeStatisticDropdowns = new List<ComboBox>();
        List<Button> SelectSpeciesButtons = new List<Button>();
        List<Label> totalCreatureCountIsLabels = new List<Label>();
        List<ComboBox> higherLowerDropdowns = new List<ComboBox>();
        List<ValueSpinner> totalCreatureCountSpinners = new List<ValueSpinner>();
        List<Button> DriveButtons = new List<Button>();
        List<Button> DeleteButtons = new List<Button>();
        RoverList roverList;
        /// <summary>
        /// Shared camera that Drive and Delete switch between types; it must be assigned before
        /// Draw runs.
        /// </summary>
        public GameCamera cCamera;
        /// <summary>
        /// Row last pressed or driven. It is adjusted on delete so that it keeps referring to the
        /// same rover when an earlier rover is removed.
        /// </summary>
        int selectedRoverIndex =0;

        public int SelectedRoverIndex
        {
            get { return selectedRoverIndex; }
            set { selectedRoverIndex = value; }
        }

        /// <summary>
        /// Creates size rows of controls, each parented to this container and registered in
        /// uiManager.ControlActives; the two labels are only drawn and never registered.
        /// blankCreature supplies the viewable stats for the statistic drop-down, and image serves
        /// all three states of the row button.
        /// </summary>
        public void InitialiseButtonList(ContentManager Content, UIManager uiManager, Creature blankCreature, int size, Texture2D image)
        {
            for (int i = 0; i < size; i++)
            {
                Button roverButton = new Button();
                roverButton.Parent = this;
                roverButton.Size = new Vector2(0.125f, 0.055f);
                roverButton.SizeFormat = Vector2Format.Relative;
                // Size is relative but position is absolute pixels, so row i's button sits at x 0,
                // y 55 * i.
                roverButton.Position = new Vector2(0, RowHeight*i);
                roverButton.PositionFormat = Vector2Format.Absolute;
                roverButton.LoadContent(image, image, image);
                buttons.Add(roverButton);
                uiManager.ControlActives.Add(roverButton);

                ComboBox creatureActionDropdown = new ComboBox();
                creatureActionDropdown.Parent = this;
                creatureActionDropdown.Size = new Vector2(0.05f, 0.2f);
                // x is a fraction of Game1.screenWidth turned into pixels. On a screen 1280 wide
                // this drop-down sits at about 217.6.
                creatureActionDropdown.Position = new Vector2(Game1.screenWidth * 0.17f, RowHeight*i+10);
                creatureActionDropdown.PositionFormat = Vector2Format.Absolute;
                creatureActionDropdown.Style = GroupBoxStyle.Basic;
                creatureActionDropdown.ToolTip = "Feed or kill?";
                creatureActionDropdown.OptionList = new string[2];
                creatureActionDropdown.OptionList[0] = "Feed";
                creatureActionDropdown.OptionList[1] = "Kill";
                // Row 1 starts on Kill. The option order must match RoverTaskType, because
                // PushSettingsToRover casts the selected index directly.
                if (i == 1) creatureActionDropdown.SelectedIndex = 1;
                creatureActionDropDowns.Add(creatureActionDropdown);
                uiManager.ControlActives.Add(creatureActionDropdown);

                Label nameLabel = new Label();
                nameLabel.Parent = this;
                nameLabel.Text = "...";
                nameLabel.Position = new Vector2(Game1.screenWidth * 0f, RowHeight * i + 1);
                nameLabel.PositionFormat = Vector2Format.Absolute;
                nameLabels.Add(nameLabel);

                ComboBox targetTypeDropDownList = new ComboBox();
                targetTypeDropDownList.Parent = this;
                targetTypeDropDownList.Size = new Vector2(0.08f, 0.2f);
                targetTypeDropDownList.Position = new Vector2(Game1.screenWidth *0.23f, RowHeight * i+10);
                targetTypeDropDownList.PositionFormat = Vector2Format.Absolute;
                targetTypeDropDownList.Style = GroupBoxStyle.Basic;
                targetTypeDropDownList.OptionList = new string[3];
                targetTypeDropDownList.OptionList[0] = "creatures with";
                targetTypeDropDownList.OptionList[1] = "trees with";
                targetTypeDropDownList.OptionList[2] = "population when";
                // Rows 0 and 1 start in population mode; the higher/lower and spinner defaults set
                // further down complete their presets.
                if (i == 0 || i == 1) targetTypeDropDownList.SelectedIndex = 2;
                targetTypeDropDownList.ToolTip = "Artifically select creatures, help or hinder the forests, or control the population numbers?";
                targetTypeDropDowns.Add(targetTypeDropDownList);
                uiManager.ControlActives.Add(targetTypeDropDownList);

                ComboBox highLowDropdownList = new ComboBox();
                highLowDropdownList.Parent = this;
                highLowDropdownList.Size = new Vector2(0.05f, 0.2f);
                highLowDropdownList.Position = new Vector2(Game1.screenWidth * 0.32f, RowHeight * i+10);
                highLowDropdownList.PositionFormat = Vector2Format.Absolute;
                highLowDropdownList.Style = GroupBoxStyle.Basic;
                highLowDropdownList.OptionList = new string[2];
                highLowDropdownList.OptionList[0] = "High";
                highLowDropdownList.OptionList[1] = "Low";
                highLowDropdownList.ToolTip = "Target creature's with a high value, or a low value?";
                highLowDropdowns.Add(highLowDropdownList);
                uiManager.ControlActives.Add(highLowDropdownList);

                ComboBox FilterCategoryDropdownList = new ComboBox();
                FilterCategoryDropdownList.Parent = this;
                // PositionFormat is left at its default here and both coordinates are fractions.
                // The pixel row offset is divided by Game1.screenHeight, so row 2 on a 720-high
                // screen gives (110 + 5) / 720 ≈ 0.16.
                FilterCategoryDropdownList.Position = new Vector2(0.38f, (RowHeight*i +5)/ (float)Game1.screenHeight);
                FilterCategoryDropdownList.Size = new Vector2(0.15f, 0.2f);
                FilterCategoryDropdownList.Style = GroupBoxStyle.Basic;
                FilterCategoryDropdownList.OptionList = new string[2];
                FilterCategoryDropdownList.OptionList[0] = "Statistic";
                FilterCategoryDropdownList.OptionList[1] = "Genetic Distance To Target";
                FilterCategoryDropdownList.ToolTip = "Target creature's based on a specific statistic, or their distance to a genetic target?";
                FilterCategoryDropdownList.SelectedIndex = 0;
                FilterCategoryDropdowns.Add(FilterCategoryDropdownList);
                uiManager.ControlActives.Add(FilterCategoryDropdownList);

                List<IStat> stats = new List<IStat>();
                // Fills stats with the stats UIManager treats as viewable on blankCreature; the
                // option order below follows this list.
                UIManager.ViewableStatsToList(blankCreature, ref stats);

                ComboBox FilterStatisticDropdownList = new ComboBox();
                FilterStatisticDropdownList.Parent = this;
                FilterStatisticDropdownList.Position = new Vector2(0.38f, (RowHeight*i +30) / (float)Game1.screenHeight);
                FilterStatisticDropdownList.Size = new Vector2(0.15f, 0.2f);
                FilterStatisticDropdownList.Style = GroupBoxStyle.Basic;
                // One option per stat, holding the stat's name. PushSettingsToRover hands the
                // selected name string, not the index, to the stat prioritiser.
                FilterStatisticDropdownList.OptionList = new string[stats.Count];
                FilterStatisticDropdownList.MultiColumn = true;
                FilterStatisticDropdownList.ColumnHeight = 20;

                int index = 0;
                foreach (IStat stat in stats)
                {
                    FilterStatisticDropdownList.OptionList[index] = stat.Name.ToString();
                    index++;
                }

                FilterStatisticDropdownList.ToolTip = "Select the statistic you want to prioritise creatures by.";
                FilterStatisticDropdownList.SelectedIndex = 0;
                FilterStatisticDropdowns.Add(FilterStatisticDropdownList);
                uiManager.ControlActives.Add(FilterStatisticDropdownList);

                ComboBox FilterTreeStatisticDropdownList = new ComboBox();
                FilterTreeStatisticDropdownList.Parent = this;
                // Shares its x with the category and statistic controls, but the target type
                // decides which of them Draw shows for a row.
                FilterTreeStatisticDropdownList.Position = new Vector2(0.38f, (RowHeight * i + 10) / (float)Game1.screenHeight);
                FilterTreeStatisticDropdownList.Size = new Vector2(0.15f, 0.2f);
                FilterTreeStatisticDropdownList.Style = GroupBoxStyle.Basic;
                // Enum.GetNames lists names in order of their underlying values.
                // PushSettingsToRover casts the selected index back to TreeStat, which only lines
                // up while those values run 0, 1, 2 and so on.
                string[] treeStatList = Enum.GetNames(typeof(TreeStat));
                FilterTreeStatisticDropdownList.OptionList = new string[treeStatList.Length];

                for (int j = 0; j < treeStatList.Length; j++)
                {
                    FilterTreeStatisticDropdownList.OptionList[j] = treeStatList[j];
                }
                FilterTreeStatisticDropdownList.SelectedIndex = 0;
                FilterTreeStatisticDropdowns.Add(FilterTreeStatisticDropdownList);
                uiManager.ControlActives.Add(FilterTreeStatisticDropdownList);

                Button SelectTargetButton = new Button();
                SelectTargetButton.Parent = this;
                SelectTargetButton.Size = new Vector2(0.15f, 0.03f);
                SelectTargetButton.Position = new Vector2(0.38f, (RowHeight*i + 30) / (float)Game1.screenHeight);
                SelectTargetButton.Text = "No Target Selected";
                SelectTargetButton.LoadContent(Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Hover"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Down"));
                SelectTargetButtons.Add(SelectTargetButton);
                // Keyed by row so other code can fetch the button by name, for example
                // "roverTargetButton2" for the third row.
                uiManager.ControlAccess.Add("roverTargetButton" + i, SelectTargetButton);
                uiManager.ControlActives.Add(SelectTargetButton);

                Button SelectSpeciesButton = new Button();
                SelectSpeciesButton.Parent = this;
                SelectSpeciesButton.Size = new Vector2(0.15f, 0.03f);
                SelectSpeciesButton.Position = new Vector2(Game1.screenWidth * 0.32f, RowHeight*i+10);
                SelectSpeciesButton.PositionFormat = Vector2Format.Absolute;
                SelectSpeciesButton.Text = "No Species Selected";
                SelectSpeciesButton.LoadContent(Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Hover"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Down"));
                SelectSpeciesButtons.Add(SelectSpeciesButton);
                // Same per-row key scheme as the target button, with the "roverSpeciesButton"
                // prefix.
                uiManager.ControlAccess.Add("roverSpeciesButton" + i, SelectSpeciesButton);
                uiManager.ControlActives.Add(SelectSpeciesButton);

                ComboBox DescendantsDropdown = new ComboBox();
                DescendantsDropdown.Parent = this;
                DescendantsDropdown.Position = new Vector2(0.48f, (RowHeight*i + 10) / (float)Game1.screenHeight);
                DescendantsDropdown.Size = new Vector2(0.04f, 0.2f);
                DescendantsDropdown.Style = GroupBoxStyle.Basic;
                DescendantsDropdown.OptionList = new string[2];
                DescendantsDropdown.OptionList[0] = "Only";
                DescendantsDropdown.OptionList[1] = "And Descendants";
                DescendantsDropdown.SelectedIndex = 0;
                DescendantsDropdowns.Add(DescendantsDropdown);
                uiManager.ControlActives.Add(DescendantsDropdown);

                Label totalCreatureCountIsLabel = new Label();
                totalCreatureCountIsLabel.Parent = this;
                totalCreatureCountIsLabel.Text = "total creature count is";
                totalCreatureCountIsLabel.Position = new Vector2(Game1.screenWidth * 0.315f, RowHeight*i+12);
                totalCreatureCountIsLabel.PositionFormat = Vector2Format.Absolute;
                totalCreatureCountIsLabels.Add(totalCreatureCountIsLabel);

                ComboBox higherLowerDropdownList = new ComboBox();
                higherLowerDropdownList.Parent = this;
                higherLowerDropdownList.Size = new Vector2(0.065f, 0.2f);
                higherLowerDropdownList.Position = new Vector2(Game1.screenWidth * 0.42f, RowHeight * i+10);
                higherLowerDropdownList.PositionFormat = Vector2Format.Absolute;
                higherLowerDropdownList.Style = GroupBoxStyle.Basic;
                higherLowerDropdownList.OptionList = new string[2];
                higherLowerDropdownList.OptionList[0] = "Higher than";
                higherLowerDropdownList.OptionList[1] = "Lower than";
                // Row 0 starts on "Lower than" with a spinner value of 50 (set just below); the
                // other rows keep a value of 500.
                if (i == 0) higherLowerDropdownList.SelectedIndex = 1;
                higherLowerDropdowns.Add(higherLowerDropdownList);
                uiManager.ControlActives.Add(higherLowerDropdownList);

                ValueSpinner totalCreatureCountSpinner = new ValueSpinner();
                totalCreatureCountSpinner.Parent = this;
                // Default target population; row 0 replaces it with 50 a few lines on.
                totalCreatureCountSpinner.Value = 500;
                totalCreatureCountSpinner.width = 0.04f;
                totalCreatureCountSpinner.Position = new Vector2(Game1.screenWidth * 0.49f, RowHeight*i+10);
                totalCreatureCountSpinner.PositionFormat = Vector2Format.Absolute;
                if (i == 0) totalCreatureCountSpinner.Value = 50;
                totalCreatureCountSpinners.Add(totalCreatureCountSpinner);
                uiManager.ControlActives.Add(totalCreatureCountSpinner);

                Button driveButton = new Button();
                driveButton.Parent = this;
                driveButton.Size = new Vector2(0.05f, 0.05f);
                driveButton.Position = new Vector2(Game1.screenWidth * 0.54f, RowHeight*i);
                driveButton.PositionFormat = Vector2Format.Absolute;
                driveButton.Text = "Drive";
                driveButton.LoadContent(Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Hover"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Down"));
                DriveButtons.Add(driveButton);
                uiManager.ControlActives.Add(driveButton);

                Button deleteButton = new Button();
                deleteButton.Parent = this;
                deleteButton.Size = new Vector2(0.05f, 0.05f);
                deleteButton.Position = new Vector2(Game1.screenWidth*0.59f, RowHeight*i);
                deleteButton.PositionFormat = Vector2Format.Absolute;
                deleteButton.Text = "Delete";
                deleteButton.LoadContent(Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Hover"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Down"));
                DeleteButtons.Add(deleteButton);
                uiManager.ControlActives.Add(deleteButton);

                // A new Add button is made on every pass and each one is registered as active, but
                // the field keeps only the last. The position set here is replaced in Draw.
                AddRoverButton = new Button();
                AddRoverButton.Parent = this;
                AddRoverButton.Text = "Add";
                AddRoverButton.Size = new Vector2(0.125f, 0.055f);
                AddRoverButton.SizeFormat = Vector2Format.Relative;
                AddRoverButton.Position = new Vector2(Game1.screenWidth * 0.01f, RowHeight*i);
                AddRoverButton.PositionFormat = Vector2Format.Absolute;
                AddRoverButton.LoadContent(Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Hover"), Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Down"));
                uiManager.ControlActives.Add(AddRoverButton);
            }
        }

        /// <summary>
        /// Draws and syncs each row, then handles the Add button. Rovers are visited from last to
        /// first, so RemoveAt on the current row cannot shift any rover still to be visited,
        /// because lower indices stay where they are.
        /// </summary>
        public override void Draw()
        {
            // With an empty rover list no passes run, and only the Add button is drawn.
            for (int i = roverList.Count-1; i >= 0; i--)
            {
                // Rovers past the built rows get no controls and are neither drawn nor synced.
                if (i < buttons.Count)
                {
                    buttons[i].Draw();
                    // The label is refreshed from the rover every frame, so a renamed rover shows
                    // its new name without any extra call.
                    nameLabels[i].Text = roverList[i].Name;
                    nameLabels[i].Draw();

                    targetTypeDropDowns[i].Draw();
                    // Only the controls for the chosen target type are drawn: index 0 is the
                    // creature filter, 1 the tree filter and 2 the population count.
                    switch (targetTypeDropDowns[i].SelectedIndex)
                    {
                        case 0:
                            creatureActionDropDowns[i].Draw();
                            highLowDropdowns[i].Draw();
                            // Category 0 shows the statistic list and category 1 the
                            // genetic-target button; both sit in the same spot.
                            if (FilterCategoryDropdowns[i].SelectedIndex == 0)
                                FilterStatisticDropdowns[i].Draw();
                            else if (FilterCategoryDropdowns[i].SelectedIndex == 1)
                                SelectTargetButtons[i].Draw();
                            // Drawn after the control beneath it, so when open its list paints
                            // over that control.
                            FilterCategoryDropdowns[i].Draw();

                            break;
                        case 1:
                            creatureActionDropDowns[i].Draw();
                            highLowDropdowns[i].Draw();
                            FilterTreeStatisticDropdowns[i].Draw();
                            break;
                        case 2:
                            creatureActionDropDowns[i].Draw();
                            totalCreatureCountIsLabels[i].Draw();
                            higherLowerDropdowns[i].Draw();
                            totalCreatureCountSpinners[i].Draw();

                            break;
                    }
                    DriveButtons[i].Draw();
                    DeleteButtons[i].Draw();

                    // Holding the row button down makes this the selected row.
                    if (buttons[i].State == ButtonState.Down)
                    {
                        selectedRoverIndex = i;
                    }
                    
                    // Normally the controls are the source of truth and are written to the rover
                    // every frame. On the frame the flag is set, the rover's state is read back
                    // into the controls instead.
                    if (!retreiveRoverStats)
                    {
                        PushSettingsToRover(i);
                    }
                    else
                    {
                        PullSettingsFromRover(i);
                    }

                    // Stores the current camera type only when not already chasing. Pressing Drive
                    // on a second rover therefore keeps the earlier camera type for a later
                    // restore.
                    if (DriveButtons[i].OnRelease())
                    {
                        selectedRoverIndex = i;
                        if (!(cCamera.cameraType == CameraType.RoverChase))
                        {
                            cCamera.rememberedCameraType = cCamera.cameraType;
                            cCamera.cameraType = CameraType.RoverChase;
                        }
                    }

                    if (DeleteButtons[i].OnRelease())
                    {
                        // Deleting the selected rover returns the camera to its remembered type.
                        // Deleting an earlier rover lowers the selected index by one so it still
                        // points at the same rover.
                        if (i == selectedRoverIndex)
                            cCamera.cameraType = cCamera.rememberedCameraType;
                        else if (i < selectedRoverIndex)
                            selectedRoverIndex--;
                        roverList.RemoveAt(i);
                        // The later rovers move up a row each, so their rows (already written to
                        // them this frame) take their settings.
                        for (int j = i; j < roverList.Count && j < buttons.Count; j++)
                            PullSettingsFromRover(j);
                    }
                }
            }

            // Clears the one-shot flag once every row has been pulled.
            if (retreiveRoverStats) retreiveRoverStats = false;

            // Places Add one row below the last rover; with 3 rovers it sits at y 165.
            AddRoverButton.Position = new Vector2(Game1.screenWidth * 0.01f, RowHeight * roverList.Count);
            AddRoverButton.Draw();

            if (AddRoverButton.OnRelease())
            {
                // New rovers use the default chassis, wheel and suspension and always start at the
                // same fixed world position.
                RoverList.Add(new Rover(Rover.DefaultChassis, Rover.DefaultWheel, Rover.DefaultSuspension, new Vector3(5500, 1300, 5500)));
                // The new rover takes on its row's current settings straight away, if it has a row.
                // The row index is RoverList.Count - 1.
                if (RoverList.Count <= buttons.Count)
                    PushSettingsToRover(RoverList.Count - 1);
            }
        }

        /// <summary>
        /// Writes row i's control choices into rover i's AI, and the target type picks which
        /// prioritiser becomes active. The action and high/low indices are cast straight to
        /// RoverTaskType and TargetMode, so their option order must match those enums.
        /// </summary>
        private void PushSettingsToRover(int i)
        {
            switch (targetTypeDropDowns[i].SelectedIndex)
            {
                case 0:
                    roverList[i].AI.ArtificialSelectionMode = (RoverTaskType)creatureActionDropDowns[i].SelectedIndex;
                    roverList[i].AI.Prioritiser.HighLowTargetMode = (TargetMode)highLowDropdowns[i].SelectedIndex;
                    if (FilterCategoryDropdowns[i].SelectedIndex == 0)
                    {
                        // The statistic is passed by its displayed name, which is the option text
                        // built from IStat.Name.
                        roverList[i].AI.StatPrioritiser.TargetStatistic = FilterStatisticDropdowns[i].SelectedItem;
                        roverList[i].AI.Prioritiser = roverList[i].AI.StatPrioritiser;
                    }
                    else
                    {
                        // Genetic-target mode only switches the active prioritiser; no target
                        // value is written from this row.
                        roverList[i].AI.Prioritiser = roverList[i].AI.TargetPrioritiser;
                    }
                    break;
                case 1:
                    roverList[i].AI.ArtificialSelectionMode = (RoverTaskType)creatureActionDropDowns[i].SelectedIndex;
                    roverList[i].AI.Prioritiser.HighLowTargetMode = (TargetMode)highLowDropdowns[i].SelectedIndex;
                    roverList[i].AI.TreeStatPrioritiser.TreeStat = (TreeStat)FilterTreeStatisticDropdowns[i].SelectedIndex;
                    roverList[i].AI.Prioritiser = roverList[i].AI.TreeStatPrioritiser;
                    break;
                case 2:
                    roverList[i].AI.ArtificialSelectionMode = (RoverTaskType)creatureActionDropDowns[i].SelectedIndex;
                    // Population mode reads the "Higher than/Lower than" drop-down instead of the
                    // High/Low one, using the same index-to-TargetMode cast.
                    roverList[i].AI.Prioritiser.HighLowTargetMode = (TargetMode)higherLowerDropdowns[i].SelectedIndex;
                    // The spinner value is cast to int to give the target creature count.
                    roverList[i].AI.PopulationControlPrioritiser.TargetPopulation = (int)totalCreatureCountSpinners[i].Value;
                    roverList[i].AI.Prioritiser = roverList[i].AI.PopulationControlPrioritiser;
                    break;
            }
        }

        /// <summary>
        /// Reverse of PushSettingsToRover: sets row i's controls from rover i's AI. The active
        /// prioritiser is matched by reference against the AI's four prioritisers to pick the
        /// target type. If none matches, the target-type controls keep their previous selection.
        /// </summary>
        private void PullSettingsFromRover(int i)
        {
            // Any mode other than Feed shows as Kill.
            if (roverList[i].AI.ArtificialSelectionMode == RoverTaskType.Feed)
                creatureActionDropDowns[i].SelectedIndex = 0;
            else
                creatureActionDropDowns[i].SelectedIndex = 1;

            if (roverList[i].AI.Prioritiser.HighLowTargetMode == TargetMode.High)
                highLowDropdowns[i].SelectedIndex = 0;
            else
                highLowDropdowns[i].SelectedIndex = 1;

            // Reference comparison, so only the AI's own StatPrioritiser instance counts as
            // statistic mode.
            if (roverList[i].AI.Prioritiser == roverList[i].AI.StatPrioritiser)
            {
                targetTypeDropDowns[i].SelectedIndex = 0;
                FilterCategoryDropdowns[i].SelectedIndex = 0;
                FilterStatisticDropdowns[i].SelectedItem = roverList[i].AI.StatPrioritiser.TargetStatistic;
            }
            else if (roverList[i].AI.Prioritiser == roverList[i].AI.TargetPrioritiser)
            {
                targetTypeDropDowns[i].SelectedIndex = 0;
                FilterCategoryDropdowns[i].SelectedIndex = 1;
            }
            else if (roverList[i].AI.Prioritiser == roverList[i].AI.TreeStatPrioritiser)
            {
                targetTypeDropDowns[i].SelectedIndex = 1;
                // Selected by name, which matches the option text taken from Enum.GetNames.
                FilterTreeStatisticDropdowns[i].SelectedItem = roverList[i].AI.TreeStatPrioritiser.TreeStat.ToString();
            }
            else if (roverList[i].AI.Prioritiser == roverList[i].AI.PopulationControlPrioritiser)
            {
                targetTypeDropDowns[i].SelectedIndex = 2;
                // Copies the index just set from HighLowTargetMode, so the population drop-down
                // shows the same mode as the High/Low one.
                higherLowerDropdowns[i].SelectedIndex = highLowDropdowns[i].SelectedIndex;
                totalCreatureCountSpinners[i].Value = roverList[i].AI.PopulationControlPrioritiser.TargetPopulation;
            }
        }
    }
}
