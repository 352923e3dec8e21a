/*
 * Per-frame update handlers for the pause-menu, editor, import/export and tool-panel views of the
 * UI manager, each fetching its controls from ControlAccess by string key and casting them to
 * their control type. Most handlers react to a button press or release by switching ActiveUIView
 * and game.GameState, so one handler runs per frame for whichever view is active. The
 * selectingNurseryTarget and selectingRoverTarget flags are set by the Nursery and Rovers
 * handlers, steer the shared Import and Editor views, and decide which view their Back and Load
 * buttons return to. ActiveGenePressures is shared between the nursery panel, the editor's
 * checkboxes and the nurse bots, and CreatureEditorGeneLabels carries spinner text into
 * game.creatureEditorGenome. Saved creatures sit in saveCreaturesDirectory with a sibling
 * thumbnail named by dropping the last four characters of the path and appending "_Thumb.png".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Speciation;
using System.Globalization;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE.UI
{
    public partial class UIManager
    {
        /// <summary>
        /// Runs while the editor view is active and returns MousePosition unchanged. CREATE either
        /// builds a fresh creature and opens the Export view, or, when the nursery opened the
        /// editor, makes the edited genome the nursery target. Every frame it copies the spinner
        /// text into the editor genome and rebuilds the preview creature from it.
        /// </summary>
        private Vector2 Paused_Editor_Update(GameMouse gameMouse, Vector2 MousePosition, bool isMouseDown)
        {
            // The screenshot should always be visible on the edit screen.
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).Image = currentScreenshotRenderTarget;
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).TintColour = Color.Gray;

            // This stops the player interacting with the world from the edit screen.
            game.CurrentInteractionTool = InteractionTool.None;

            // Until CREATE replaces it, the creature the export view and other selection-driven
            // code see is the live preview creature.
            selectedCreature = game.editableCreature;

            // OnRelease chooses between the two paths by selectingNurseryTarget, which only
            // Nursery_Update sets to true.
            if (((Button)ControlAccess["EditorCreateButton"]).OnRelease())
            {
                if (!selectingNurseryTarget)
                {
                    ((Button)ControlAccess["EditorCreateButton"]).OldState = ButtonState.Up;

                    // Works from the editor genome rather than editableCreature, so the creature
                    // taken to the export view is separate from the preview that keeps updating.
                    Genome editedGenome = game.creatureEditorGenome;
                    Creature c = new Creature(world.cData, world.sData);
                    // The creature used afterwards is the one InitialiseFromGenome returns, not
                    // necessarily the object built on the line above.
                    c = c.InitialiseFromGenome(world.cData, 0.0f, editedGenome);

                    // A fresh Species, stamped with world.totalSimulationTime, gives the creature
                    // a name for the export text box to start from.
                    Species newSpecies = new Species(null, world.speciesList, new List<Creature>(), world.totalSimulationTime);
                    c.species = newSpecies;
                    // The thumbnail is rendered now because Paused_Export_Update shows
                    // selectedCreature.Thumbnail on every frame.
                    c.Thumbnail = game.ThumbnailSpriteRenderer.Draw(c);

                    selectedCreature = c;
                    game.GameState = GameStateMode.Paused;
                    // With GeneEditor as the source, Paused_Export_Update passes 0 as the export
                    // type to ExportCreature rather than 1. On import, a file whose extracted type
                    // is 0 is labelled a synthetic genome and its Load button is hidden.
                    ExportSource = ExportSource.GeneEditor;
                    // Only the view changes here; GameState was set to Paused just above, so the
                    // world stays stopped while a name is typed.
                    ActiveUIView = UIViews["Export"];

                    ((TextBox)ControlAccess["ExportInputText"]).Text = selectedCreature.species.Name.ToString();
                    ((FileExplorer)ControlAccess["ExportFileExplorer"]).PopulateFileExplorer(saveCreaturesDirectory, ".txt");
                    ((FileExplorer)ControlAccess["ExportFileExplorer"]).OldSelectedIndex = -1;
                }
                else
                {
                    ((Button)ControlAccess["EditorCreateButton"]).OldState = ButtonState.Up;
                    // The edited genome object itself becomes the nursery target, and the game
                    // resumes at once.
                    world.Nursery.TargetGenome = game.creatureEditorGenome;
                    game.GameState = GameStateMode.Game;
                    ActiveUIView = UIViews["Nursery"];

                    // Each nurse bot's AI receives ActiveGenePressures, whose entries were written
                    // from the spinners' checkboxes in earlier frames.
                    foreach (NurseBot nb in world.Nursery.NurseBots)
                    {
                        nb.AI.ActiveGenePressures = ActiveGenePressures;
                    }

                    // Clearing the flag means the next CREATE from the editor takes the export
                    // path.
                    selectingNurseryTarget = false;
                }
            }

            // The facial feature spinners are rebuilt only when the genome's feature count differs
            // from the count seen on the previous frame.
            CollapsableLabelList FacialFeatureList = (CollapsableLabelList)ControlAccess["FacialFeatureList"];

            // Update the feature list as the number of features changes
            if (game.editableCreature.Genome.NumberOfFeatures.NumberOfFeatures != oldNumberOfFeatures)
            {
                // The old feature spinners leave the editor's list with the facial feature list's.
                CreatureEditorGeneLabels.RemoveAll(gvl => gvl.Parent == FacialFeatureList);
                // Reset empties the list's items; the matching spinners were already removed from
                // CreatureEditorGeneLabels so the write-back loop below stops touching them.
                FacialFeatureList.Reset();
                // Four spinners per feature, for example 3 features give 12 spinners for gstat
                // entries 0 to 11; the feature genes' array must hold at least that many entries.
                for (int i = 0; i < game.editableCreature.Genome.NumberOfFeatures.NumberOfFeatures * 4; i++)
                {
                    IGeneticStat[] gstat = game.editableCreature.Genome.Features.GetGeneticValues();
                    IGeneticStat Stat = gstat[i];

                    // The new spinner is appended to CreatureEditorGeneLabels, which is why the
                    // next two lines work on its last entry.
                    FacialFeatureList.AddInputGeneLabelListItem(CreatureEditorGeneLabels, Stat.GeneIndex, 0.02f, true);
                    // Set up as Edit Target sets up the others, so the nursery's editor keeps their
                    // gene pressures.
                    CreatureEditorGeneLabels[CreatureEditorGeneLabels.Count - 1].CheckboxVisible = selectingNurseryTarget;
                    // The checkbox starts from the pressure stored under the stat's gene index.
                    CreatureEditorGeneLabels[CreatureEditorGeneLabels.Count - 1].Checked = ActiveGenePressures[Stat.GeneIndex];
                }
            }
            // Stored after the comparison, so a change in feature count rebuilds the list once and
            // not on every later frame.
            oldNumberOfFeatures = game.editableCreature.Genome.NumberOfFeatures.NumberOfFeatures;

            // Back returns to whichever view opened the editor: the nursery first, then the rover
            // panel, otherwise the pause menu.
            if (((Button)ControlAccess["EditorBackButton"]).OnRelease())
            {
                // The nursery's Edit Target paused the game; going back to it resumes the game, as
                // CREATE does.
                if (selectingNurseryTarget) game.GameState = GameStateMode.Game;
                if (selectingNurseryTarget) ActiveUIView = UIViews["Nursery"];
                else if (selectingRoverTarget) ActiveUIView = UIViews["Rovers"];
                else ActiveUIView = UIViews["Paused"];

                // Both flags are cleared whatever the route, so the Import and Editor views start
                // in plain mode next time.
                selectingRoverTarget = false;
                selectingNurseryTarget = false;
            }



            // Set the genome to the values in the text boxes
            for (int i = 0; i < CreatureEditorGeneLabels.Count; i++)
            {
                // Each spinner writes its value into the gene slot named by its GeneIndex, not by
                // its position in the list.
                GeneValueSpinner gvl = CreatureEditorGeneLabels[i];
                // Spinners with ImportValue set are skipped; Nursery_Update sets it on every
                // spinner when it loads the nursery target into the editor.
                if (gvl.ImportValue == false)
                {
                    float newVal;


                    // Parsing uses the invariant culture, so "0.5" is accepted on any locale while
                    // "0,5" fails and falls through to the default branch.
                    if (float.TryParse(gvl.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out newVal))
                    {
                        // Valid text writes straight into the editor genome every frame, so the
                        // preview follows typing without any confirm step.
                        game.creatureEditorGenome.GeneticValues[gvl.GeneIndex] = newVal;

                        // Checkbox state is copied by list position i; a spinner whose position is
                        // past the end of ActiveGenePressures has its checkbox hidden instead. For
                        // example, with 20 pressure entries, spinners 20 and later show no
                        // checkbox.
                        if (i < ActiveGenePressures.Length) ActiveGenePressures[i] = gvl.Checked;
                        else gvl.CheckboxVisible = false;

                        gvl.backgroundTint = Color.White;
                    }
                    else
                    {
                        // If the text is not a valid number, use the default value for that gene.
                        game.creatureEditorGenome.GeneticValues[gvl.GeneIndex] = game.blankCreature.GeneticValues[gvl.GeneIndex];

                        if (i < ActiveGenePressures.Length) ActiveGenePressures[i] = gvl.Checked;
                        else gvl.CheckboxVisible = false;

                        // The red tint is the only signal of unparseable input, and valid text on
                        // a later frame turns it back to white.
                        gvl.backgroundTint = Color.Red;
                    }
                }
            }


            // Recreate the creature from the genome so we can see what it would look like
            game.editableCreature.InitialiseFromGenome(world.cData, 0.0f, game.creatureEditorGenome);





                // Dragging rotates the preview only over the left 70% of the screen width at full
                // height; on a 1920-pixel-wide screen that region is 1344 pixels wide.
                UseMouseToRotateCreatureDisplaySpriteCamera(gameMouse, new Rectangle(0, 0, (int)(screenWidth * 0.7f), screenHeight), MousePosition, isMouseDown);
            

            // The mouse position is passed back unchanged.
            return MousePosition;
        }

        // Used in Update
        private void Paused_Import_Update()
        {
            // Clearing the interaction tool keeps clicks on the import screen from acting on the
            // world behind it.
            game.CurrentInteractionTool = InteractionTool.None;

            // Back always resumes the game, then returns to the view that opened Import, trying
            // nursery before rover.
            if (((Button)ControlAccess["ImportBackButton"]).OnRelease())
            {
                ((Button)ControlAccess["ImportBackButton"]).OldState = ButtonState.Up;
                game.GameState = GameStateMode.Game;
                if (selectingNurseryTarget) ActiveUIView = UIViews["Nursery"];
                else if (selectingRoverTarget) ActiveUIView = UIViews["Rovers"];
                else ActiveUIView = UIViews["Paused"];



                // Both target flags are cleared so the next visit to Import loads creatures into
                // the world.
                selectingRoverTarget = false;
                selectingNurseryTarget = false;
            }

            bool updateFileExplorer = false;
            // Delete needs at least one listed file; it removes the selected genome and its
            // thumbnail, whose path swaps the four-character extension for "_Thumb.png", so
            // "Fish.txt" pairs with "Fish_Thumb.png".
            if (((Button)ControlAccess["ImportDeleteFileButton"]).OnRelease() && ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths.Count > 0)
            {
                // Delete the seleced file.
                FileExplorer feIMPORT = (FileExplorer)ControlAccess["ImportFileExplorer"];

                string filetodelete = feIMPORT.FilePaths[feIMPORT.SelectedIndex];
                string screentodelete = filetodelete.Substring(0, filetodelete.Length - 4) + "_Thumb.png";

                // The thumbnail is deleted first, and each file only if it exists.
                if (File.Exists(screentodelete))
                    File.Delete(screentodelete);

                if (File.Exists(filetodelete))
                    File.Delete(filetodelete);


                // Repopulate the file explorer.
                ((FileExplorer)ControlAccess["ImportFileExplorer"]).PopulateFileExplorer(saveCreaturesDirectory, "txt");

                // This flag forces the preview refresh below even when the selected index stays
                // the same. Right after, an index left past the end moves back one: deleting the
                // last of 3 files at index 2 leaves 2 files and index 1. Index 0 is never
                // decremented.
                updateFileExplorer = true;


                // If the selected index is now illegal...
                if (!(feIMPORT.SelectedIndex < feIMPORT.FilePaths.Count) && feIMPORT.SelectedIndex > 0)
                    feIMPORT.SelectedIndex--;
            }


            // Load does one of three things, chosen by the target flags: spawn creatures into the
            // world, set a rover's target, or set the nursery's target.
            if (((Button)ControlAccess["ImportLoadButton"]).OnRelease() && ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths.Count > 0)
            {

                // Plain import: the genome is read from the selected file and a creature is added
                // only while the live list is below ProfileOptions.creatureTotalCap.
                if (selectingRoverTarget == false && selectingNurseryTarget == false)
                {
                    // Use paused world import function.
                    // The path of the first (and only) file in the collection of selected files
                    Genome importedGenome = world.ImportCreature(
                      ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex]);

                    Creature c = null;


                    //import the creature

                    if (world.creatureList.Count < ProfileOptions.creatureTotalCap)
                    {
                        // The creature is taken from the creature list's queue, initialised from
                        // the imported genome, then placed in the world.
                        c = world.creatureList.GetCreatureFromQueue().InitialiseFromGenome(world.cData, 0, importedGenome);
                        c.AddToWorld(world);

                        // The imported creature starts its own species, named after the genome,
                        // and the species is added to the world's species list.
                        Species newSpecies = new Species(null, world.speciesList, new List<Creature>(), world.totalSimulationTime);
                        newSpecies.Name = importedGenome.name;

                        world.creatureList.Add(c, newSpecies);
                        world.speciesList.Add(newSpecies);
                    }



                    // After loading, the game resumes with the move tool on and the new creature
                    // selected, so the player places it. numberToImport comes from the import
                    // spinner and currentlyImporting marks the placement as an import.
                    game.GameState = GameStateMode.Game;
                    game.selectedEntity = c;
                    ((SideBarButton)ControlAccess["PlayerInteractionMoveButton"]).Press();
                    game.moveToolOn = true;
                    game.creatureBeingMoved = c;
                    game.numberToImport = (int)((ValueSpinner)ControlAccess["importSpinner"]).Value;
                    game.currentlyImporting = true;
                }
                else if (selectingRoverTarget == true)
                {
                    // Rover mode reads the same selected file but only hands its genome to the
                    // chosen rover's target prioritiser.
                    Genome importedGenome = world.ImportCreature(
                         ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex]);

                    // The path of the first (and only) file in the collection of selected files
                    world.roverList[game.selectedRoverIndex].AI.TargetPrioritiser.TargetGenome = importedGenome;
                    ((Button)ControlAccess["roverTargetButton" + game.selectedRoverIndex]).Text = importedGenome.name.ToString();

                    // The rover branch clears only its own flag, leaving selectingNurseryTarget
                    // untouched.
                    game.GameState = GameStateMode.Game;
                    ActiveUIView = UIViews["Rovers"];
                    selectingRoverTarget = false;
                }
                else if (selectingNurseryTarget == true)
                {
                    // Nursery mode: the imported genome becomes the nursery's target genome.
                    Genome importedGenome = world.ImportCreature(
                      ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex]);

                    // The path of the first (and only) file in the collection of selected files
                    world.Nursery.TargetGenome = importedGenome;

                    // Returns to the running game and the nursery panel.
                    game.GameState = GameStateMode.Game;
                    ActiveUIView = UIViews["Nursery"];
                    selectingNurseryTarget = false;
                }




            }

            // The preview refreshes when the selection moves or a file was just deleted; file
            // reads happen only on those frames, not every frame.
            if (((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex != ((FileExplorer)ControlAccess["ImportFileExplorer"]).OldSelectedIndex
                    || updateFileExplorer == true)
            {
                // With an empty list nothing is refreshed, so the previous thumbnail and label
                // stay shown.
                if (((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths.Count > 0)
                {
                    string inputFile = ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex];
                    // Same thumbnail naming as delete: the last four characters are replaced by
                    // "_Thumb.png".
                    string screen = inputFile.Substring(0, inputFile.Length - 4) + "_Thumb.png";


                    // If no thumbnail file exists, the picture box keeps whatever image it showed
                    // before.
                    if (File.Exists(screen))
                    {
                        ((PictureBox)ControlAccess["ImportScreenshotPicBox"]).Image = Texture2D.FromFile(GraphicsDevice, screen);
                    }

                    // Only plain imports check the file's stats, because the export type decides
                    // whether specimens can be spawned. Rover and nursery targets accept any
                    // genome, synthetic or not.
                    if (selectingRoverTarget == false && selectingNurseryTarget == false)
                    {
                        // The helper's return value is the file's export type; 0 hides Load, and
                        // any other value shows it.
                        int exportType = ExtractExportedCreatureStatsFromFile(
                         ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex]);

                        // Type 0 is what Paused_Export_Update passes for creatures saved from the
                        // gene editor.
                        if (exportType == 0)
                        {
                            ((Button)ControlAccess["ImportLoadButton"]).Visible = false;
                            ((Label)ControlAccess["importStatLabel"]).Text = "Synthetic Genome \r\n\r\nCannot be imported";
                        }
                        else
                        {
                            ((Button)ControlAccess["ImportLoadButton"]).Visible = true;
                            ((Label)ControlAccess["importStatLabel"]).Text = "Specimens Available";
                        }
                    }
                    else
                    {
                        ((Button)ControlAccess["ImportLoadButton"]).Visible = true;

                        ((Label)ControlAccess["importStatLabel"]).Text = "Genome Available";
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the new-world options screen to adjust a running world: the button reads ADJUST,
        /// and world size and creature cap are hidden because those values can't change once the
        /// world exists.
        /// </summary>
        private void Paused_Options_Update()
        {

            ((Button)ControlAccess["NewWorldGoButton"]).Text = "ADJUST";

            // The world has already generated, so we wont show these values
            ((Label)ControlAccess["WorldSizeLabel"]).Visible=false;
            ((ValueSpinner)ControlAccess["WorldSizeMenu"]).Visible=false;


            ((Label)ControlAccess["creatureCapLabel"]).Visible = false;
            ((ValueSpinner)ControlAccess["creatureCapMenu"]).Visible = false;

            ((ValueSpinner)ControlAccess["MutationRateMenu"]).ToolTip = mutationRateMenuToolTip;



            // Back returns to the pause menu without applying any changes.
            if (((Button)ControlAccess["NewWorldBackButton"]).OnRelease())
            {
                ActiveUIView = UIViews["Paused"];
            }

            // ADJUST writes the inputs into the world options, sets
            // environmentSimulationAccelleration back to 1 and resumes the game.
            if (((Button)ControlAccess["NewWorldGoButton"]).OnRelease())
            {
                PushInputValuesToWorldOptions();
                
                world.environmentSimulationAccelleration = 1;
                game.GameState = GameStateMode.Game;
            }
        }
        /// <summary>
        /// Builds the six climate button tooltips from the current values, each doubled and then
        /// rounded. Temperature and fertility keep one decimal and the water height target keeps
        /// two, for example a globalTemperature of 0.37 shows as 0.7. The text is built only when
        /// this method is called, so it shows the values as they were at that moment.
        /// </summary>
        public void SetEcosystemTooltipTexts()
        {

            ((SideBarButton)ControlAccess["climateChangeTempUpButton"]).TooltipText = "Warm Temperature : " + 
                Math.Round(world.climate.globalTemperature * 2,1) + 
                "\r\n\r\n Click this button to increase the average temperature of the world. Note that this change will take place \r\n gradually.";

            ((SideBarButton)ControlAccess["climateChangeTempDownButton"]).TooltipText = "Cool Temperature : " + 
                Math.Round(world.climate.globalTemperature * 2,1) + 
                "\r\n\r\n Click this button to decrease the average temperature of the world. Note that this change will take place \r\n gradually.";

            ((SideBarButton)ControlAccess["climateChangeFertUpButton"]).TooltipText = "Increase Fertility : " + 
                Math.Round(world.climate.globalFertility * 2, 1) + 
                "\r\n\r\n Click this button to improve the average fertility of the world. Note \r\n that this change will take place gradually.";
            
            ((SideBarButton)ControlAccess["climateChangeFertDownButton"]).TooltipText = "Reduce Fertility : " + 
                Math.Round(world.climate.globalFertility * 2, 1) + 
                "\r\n\r\n Click this button to reduce the average fertility of the world. Note \r\n that this change will take place gradually.";
            
            ((SideBarButton)ControlAccess["climateChangeWaterUpButton"]).TooltipText = "Raise Water Level : " + 
                Math.Round(world.waterPlane.ModifiableWaterHeightTarget * 2, 2) +
                "\r\n\r\n Click this button to raise the average Water Level. Note \r\n that this change will take place gradually.";
            
            ((SideBarButton)ControlAccess["climateChangeWaterDownButton"]).TooltipText = "Lower Water Level : " +
                Math.Round(world.waterPlane.ModifiableWaterHeightTarget * 2, 2) + 
                "\r\n\r\n Click this button to lower the average Water Level. Note \r\n that this change will take place gradually.";



        }
        /// <summary>
        /// Close reacts while the button is held down and resets it to Up, so it fires once, not on
        /// every frame it stays pressed.
        /// </summary>
        private void HighlightFilter_Update()
        {
            if (((Button)ControlAccess["HighlightFilterCloseButton"]).State == ButtonState.Down)
            {
                ((Button)ControlAccess["HighlightFilterCloseButton"]).State = ButtonState.Up;
                ActiveUIView = UIViews["Compact"];
            }
            // Set the filter function
            if (((ComboBox)ControlAccess["FilterStatisticMenu"]).CurrentlySelectingSomething)
            {
                // "None", "Default" and "Species" map to their own filter types with no statistic.
                // Any other menu item is taken to be a statistic name and stored as
                // CurrentHighlightStat under StatBased. The filter changes only while the menu
                // reports a selection in progress.
                if (((ComboBox)ControlAccess["FilterStatisticMenu"]).SelectedItem == "None")
                {
                    game.highlightFilter.CurrentHighlightFilter = HighlightFilterType.None;
                    game.highlightFilter.CurrentHighlightStat = null;
                }
                else if (((ComboBox)ControlAccess["FilterStatisticMenu"]).SelectedItem == "Default")
                {
                    game.highlightFilter.CurrentHighlightFilter = HighlightFilterType.Default;
                    game.highlightFilter.CurrentHighlightStat = null;
                }
                else if (((ComboBox)ControlAccess["FilterStatisticMenu"]).SelectedItem == "Species")
                {
                    game.highlightFilter.CurrentHighlightFilter = HighlightFilterType.Species;
                    game.highlightFilter.CurrentHighlightStat = null;
                }
                else
                {
                    game.highlightFilter.CurrentHighlightFilter = HighlightFilterType.StatBased;
                    game.highlightFilter.CurrentHighlightStat = ((ComboBox)ControlAccess["FilterStatisticMenu"]).SelectedItem;
                }
            }
        }
        // Used in Update
        private void Paused_Export_Update()
        {

            ((PictureBox)ControlAccess["GameScreenshotSprite"]).Image = currentScreenshotRenderTarget;
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).TintColour = Color.Gray;

            // The text box is given focus every frame, so typing always goes into the export name.
            game.CurrentInteractionTool = InteractionTool.None;

            ((TextBox)ControlAccess["ExportInputText"]).HasFocus = true;

            // Back here only resumes the game; this method does not change the active view.
            if (((Button)ControlAccess["ExportBackButton"]).State == ButtonState.Down)
            {
                game.GameState = GameStateMode.Game;
            }

            // When the selection changes and the list has entries, the selected save's name is
            // copied into the text box, so pressing the button overwrites that save. Its thumbnail
            // is shown alongside for comparison.
            if (((FileExplorer)ControlAccess["ExportFileExplorer"]).SelectedIndex
                != ((FileExplorer)ControlAccess["ExportFileExplorer"]).OldSelectedIndex
                && ((FileExplorer)ControlAccess["ExportFileExplorer"]).Controls.Count>0)
            {
                ((TextBox)ControlAccess["ExportInputText"]).Text = ((Label)((FileExplorer)ControlAccess["ExportFileExplorer"]).Controls[((FileExplorer)ControlAccess["ExportFileExplorer"]).SelectedIndex]).Text;


                // The thumbnail path drops the last four characters of the saved file's path, so
                // "Fish.txt" gives "Fish_Thumb.png".
                string selectedfilepath = ((FileExplorer)ControlAccess["ExportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ExportFileExplorer"]).SelectedIndex];
                string leadin = selectedfilepath.Substring(0, selectedfilepath.Length - 4);
                if (File.Exists(leadin + "_Thumb.png"))
                    ((PictureBox)ControlAccess["ExportOldScreenshotPicBox"]).Image = Texture2D.FromFile(GraphicsDevice, leadin + "_Thumb.png");

            }

            // The typed name is compared exactly and case-sensitively with every listed name:
            // "Fish" against "fish" still reads EXPORT.
            string typed = ((TextBox)ControlAccess["ExportInputText"]).Text;

            bool overwriting = false;
            for (int z = 0; z < ((FileExplorer)ControlAccess["ExportFileExplorer"]).Controls.Count; z++)
                if (typed == ((Label)((FileExplorer)ControlAccess["ExportFileExplorer"]).Controls[z]).Text)
                {
                    overwriting = true;
                }


            if (overwriting) ((Button)ControlAccess["ExportNewSaveButton"]).Text = "OVERWRITE";
            else ((Button)ControlAccess["ExportNewSaveButton"]).Text = "EXPORT";




            // Saving fires on a release over the button: Hover now after Down on the previous
            // frame. Both states are reset so the save runs once.
            if (((Button)ControlAccess["ExportNewSaveButton"]).State == ButtonState.Hover
                && ((Button)ControlAccess["ExportNewSaveButton"]).OldState == ButtonState.Down)
            {
                ((Button)ControlAccess["ExportNewSaveButton"]).State = ButtonState.Up;
                ((Button)ControlAccess["ExportNewSaveButton"]).OldState = ButtonState.Up;

                string CreatureName = typed;

                // ".txt" is appended unless already present, so "Fish" becomes "Fish.txt", joined
                // to the directory with a backslash.
                if (!CreatureName.EndsWith(".txt")) CreatureName += ".txt";

                // The export type is 0 for creatures from the gene editor and 1 for any other
                // source; the import view reads this back to tell synthetic genomes apart.
                world.ExportCreature(saveCreaturesDirectory + "\\" + CreatureName, selectedCreature, (ExportSource == ExportSource.GeneEditor) ? 0 : 1);


                // After saving, the pause menu becomes the view and the game resumes.
                ActiveUIView = UIViews["Paused"];
                game.GameState = GameStateMode.Game;
            }

            ((PictureBox)ControlAccess["ExportScreenshotPicBox"]).Image = selectedCreature.Thumbnail;
        }
        // Used in Update

        private void UltraTime_Update() {
            ((Label)(ControlAccess["UltraTimeFPSLabel"])).Text = "FPS: " + Math.Round(game.FramesPerSecond);
            // Advances the tree-of-life spin a fixed 0.005 each update, so its speed follows the
            // frame rate. The sidebar label then shows the rounded camera temperature, the species
            // count and the live creature count.
            TreeOfLifeContinualRotation += 0.005f;
            ((Label)(ControlAccess["UltraTimeWorldSidebarLabel"])).Text = Math.Round(cCamera.temperature) + "Mj\r\n\r\n\r\nx" + world.speciesList.Count + "\r\n\r\n\r\nx" + world.creatureList.liveCreatures;

        }

        // Used in Update
        private void Paused_GameOver_Update()
        {
            
            // Game over blocks world interaction and shows the greyed screenshot behind its
            // buttons.
            game.CurrentInteractionTool = InteractionTool.None;

            ((PictureBox)ControlAccess["GameScreenshotSprite"]).Image = currentScreenshotRenderTarget;
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).TintColour = Color.Gray;

            // Resume and Quit both fire on release over the button: Hover now after Down on the
            // previous frame.
            if (((Button)ControlAccess["GameOverResumeButton"]).State == ButtonState.Hover
                && ((Button)ControlAccess["GameOverResumeButton"]).OldState == ButtonState.Down)
            {
                game.GameState = GameStateMode.Game;
                ((Button)ControlAccess["GameOverResumeButton"]).State = ButtonState.Up;
            }

            if (((Button)ControlAccess["GameOverQuitButton"]).State == ButtonState.Hover
                && ((Button)ControlAccess["GameOverQuitButton"]).OldState == ButtonState.Down)
            {
                // Quitting goes to the main menu and clears loadScreenDrawn along with it.
                game.GameState = GameStateMode.MainMenu;
                game.loadScreenDrawn = false;
                ((Button)ControlAccess["GameOverQuitButton"]).State = ButtonState.Up;
            }
        }

        /// <summary>
        /// Runs for the device panel.
        /// </summary>
        private void Devices_Update()
        {
            // The device type is the combo box's SelectedIndex cast straight to ClimateDeviceType,
            // so the menu's item order must match the enum's order. The spinner supplies the
            // target value.
            if (((Button)ControlAccess["CreateDeviceButton"]).OnRelease())
                world.deviceList.BuildDevice((ClimateDeviceType)((ComboBox)ControlAccess["DeviceTypeMenu"]).SelectedIndex, ((ValueSpinner)ControlAccess["DeviceTargetValueSpinner"]).Value);



            // Close fires while held down and is reset to Up so the view switches once.
            if (((Button)ControlAccess["devicesCloseButton"]).State == ButtonState.Down)
            {
                ((Button)ControlAccess["devicesCloseButton"]).State = ButtonState.Up;
                ActiveUIView = UIViews["Compact"];
            }
        }

        private void Rovers_Update()
        {
            // Close behaves the same way as the other panels' Close buttons.
            if (((Button)ControlAccess["roverCloseButton"]).State == ButtonState.Down)
            {
                ((Button)ControlAccess["roverCloseButton"]).State = ButtonState.Up;
                ActiveUIView = UIViews["Compact"];
            }

            ((RoverButtonList)ControlAccess["RoverButtonList"]).RoverList = world.roverList;
            // The rover last chosen in the list (its row or Drive button) is the one the game drives.
            game.selectedRoverIndex = ((RoverButtonList)ControlAccess["RoverButtonList"]).SelectedRoverIndex;
            ((RoverButtonList)ControlAccess["RoverButtonList"]).cCamera = world.cCamera;


            // Target buttons are keyed "roverTargetButton" plus the rover index; the ContainsKey
            // check skips rovers that have no such button.
            for (int i = 0; i < game.world.roverList.Count; i++)
            {
                if (ControlAccess.ContainsKey("roverTargetButton" + i))
                    if (((Button)ControlAccess["roverTargetButton" + i]).OnRelease())
                    {
                        // Opens Import in rover-target mode for rover i, refilling the file list.
                        // OldSelectedIndex is set to -1 so the import view counts the selection as
                        // changed.
                        selectingRoverTarget = true;
                        game.selectedRoverIndex = i;

                        ((FileExplorer)ControlAccess["ImportFileExplorer"]).PopulateFileExplorer(saveCreaturesDirectory, "txt");
                        ((FileExplorer)ControlAccess["ImportFileExplorer"]).OldSelectedIndex = -1;
                        ActiveUIView = UIViews["Import"];

                        string inputFile = "";
                        if (((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths.Count > 0)
                        {
                            inputFile = ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex];
                            string screen = inputFile.Substring(0, inputFile.Length - 4) + "_Thumb.png";
                            // The explorer's Draw resets OldSelectedIndex before the import view's
                            // update sees the -1, so a Load hidden by a synthetic genome is shown here.
                            ((Button)ControlAccess["ImportLoadButton"]).Visible = true;
                            ((Label)ControlAccess["importStatLabel"]).Text = "Genome Available";


                            // The first listed file's thumbnail is shown at once if it exists.
                            if (File.Exists(screen))
                            {
                                ((PictureBox)ControlAccess["ImportScreenshotPicBox"]).Image = Texture2D.FromFile(GraphicsDevice, screen);
                            }
                        }

                    }
            }
        }

        // Used in Update
        private Vector2 Nursery_Update(GameMouse gameMouse, Vector2 MousePosition, bool isMouseDown)
        {
            // Nursery Close fires while held down and is reset to Up so the view switches once.
            if (((Button)ControlAccess["nurseryCloseButton"]).State == ButtonState.Down)
            {
                ((Button)ControlAccess["nurseryCloseButton"]).State = ButtonState.Up;
                ActiveUIView = UIViews["Compact"];
            }

            // Select Target pauses the game and opens Import in nursery mode, refilling the list
            // and showing the first file's thumbnail.
            if (((Button)ControlAccess["NurserySelectTargetButton"]).OnRelease())
            {
                selectingNurseryTarget = true;

                ((FileExplorer)ControlAccess["ImportFileExplorer"]).PopulateFileExplorer(saveCreaturesDirectory, "txt");
                ((FileExplorer)ControlAccess["ImportFileExplorer"]).OldSelectedIndex = -1;

                game.GameState = GameStateMode.Paused;
                ActiveUIView = UIViews["Import"];

                string inputFile = "";
                if (((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths.Count > 0)
                {
                    inputFile = ((FileExplorer)ControlAccess["ImportFileExplorer"]).FilePaths[((FileExplorer)ControlAccess["ImportFileExplorer"]).SelectedIndex];
                    string screen = inputFile.Substring(0, inputFile.Length - 4) + "_Thumb.png";
                    // As for a rover's target: a Load hidden by a synthetic genome is shown here.
                    ((Button)ControlAccess["ImportLoadButton"]).Visible = true;
                    ((Label)ControlAccess["importStatLabel"]).Text = "Genome Available";


                    if (File.Exists(screen))
                    {
                        ((PictureBox)ControlAccess["ImportScreenshotPicBox"]).Image = Texture2D.FromFile(GraphicsDevice, screen);
                    }
                }

                // Choosing a fresh target turns every gene pressure back on.
                for (int i = 0; i < ActiveGenePressures.Length; i++)
                    ActiveGenePressures[i] = true;
            }
            // Edit Target copies the nursery target's genetic values into a new editor genome, so
            // edits don't touch the target's own list until CREATE assigns it.
            if (((Button)ControlAccess["NurseryEditTargetButton"]).OnRelease())
            {
                selectingNurseryTarget = true;

                ((Button)ControlAccess["NurseryEditTargetButton"]).State = ButtonState.Up;
                

                game.creatureEditorGenome = new Genome(world.cData, world.sData);
                game.creatureEditorGenome.GeneticValues.Clear();
                game.creatureEditorGenome.GeneticValues.InsertRange(0, world.Nursery.TargetCreature.GeneticValues);

                // The preview creature is rebuilt from that copy before the editor opens.
                game.editableCreature.InitialiseFromGenome(world.cData, 0.0f, game.creatureEditorGenome);

                selectedCreature = game.editableCreature;



                // Every spinner is flagged ImportValue, its checkbox is shown and its state is
                // read from ActiveGenePressures by position. ActiveGenePressures must have at
                // least as many entries as there are spinners, or the indexing throws.
                int i = 0;
                foreach(GeneValueSpinner gvl in CreatureEditorGeneLabels)
                {
                    gvl.ImportValue = true;
                    gvl.CheckboxVisible = true;
                    gvl.Checked = ActiveGenePressures[i];

                    i++;
                }



                // The game is paused while the target is edited.
                game.GameState = GameStateMode.Paused;
                ActiveUIView = UIViews["Editor"];
            }

            GroupBox g = (GroupBox)ControlAccess["NurseryProgrammingGroupBox"];
            // Dragging rotates the preview inside the programming group box. Its Size is a
            // fraction of the screen, so it is scaled to pixels: 0.3 of a 1920-pixel width is 576
            // pixels.
            UseMouseToRotateCreatureDisplaySpriteCamera(gameMouse, new Rectangle((int)g.ToScreenPosition.X, (int)g.ToScreenPosition.Y, (int)(g.Size.X * screenWidth), (int)(g.Size.Y * screenHeight)), MousePosition, isMouseDown);


            ((Label)ControlAccess["NurseryCountLabel"]).Text = world.Nursery.Creatures.Count + " creatures in Nursery.";

            // The spinner's value becomes the nursery's radiation on every frame. The label shows
            // it relative to the global mutation rate, for example 0.03 against 0.01 reads "(3x
            // background)".
            world.Nursery.AppliedRadiation = ((ValueSpinner)ControlAccess["NurseryRadiationSpinner"]).Value;

            ((Label)ControlAccess["NurseryRadiationLabel"]).Text = "(" + Math.Round(world.Nursery.AppliedRadiation / WorldOptions.globalMutationRate, 1) + "x background)";


            // The tutorial label shows only while the nursery is empty.
            if (world.Nursery.Creatures.Count == 0)
                ((Label)ControlAccess["NurseryTutorialLabel"]).Visible = true;
            else
                ((Label)ControlAccess["NurseryTutorialLabel"]).Visible = false;

            return MousePosition;
        }

        /// <summary>
        /// Moves the shared display camera only while the mouse is inside ActiveRectangle, using
        /// oldMousePosition and oldMouseScroll from the previous frame.
        /// </summary>
        private void UseMouseToRotateCreatureDisplaySpriteCamera(GameMouse gameMouse, Rectangle ActiveRectangle, Vector2 MousePosition, bool isMouseDown)
        {
            // Here's where mouse controls to rotate the character preview should go, so we can always see how she looks.
            if (ActiveRectangle.Contains((int)MousePosition.X, (int)MousePosition.Y))
            {
                if (isMouseDown)
                {
                    // Dragging right by 100 pixels gives a movement of -100 on X, which turns the
                    // rotation by -1 radian; vertical drags change the pitch the same way.
                    Vector2 mouseMovement = oldMousePosition - MousePosition;

                    displaySpriteCameraRotation += mouseMovement.X * 0.01f;
                    displaySpriteCameraPitch -= mouseMovement.Y * 0.01f;

                }

                if (gameMouse.mouseState.ScrollWheelValue != oldMouseScroll)
                {
                    // Scrolling up increases ScrollWheelValue, typically by 120 per notch, which
                    // brings the camera 12 units closer.
                    displaySpriteCameraDistance += (oldMouseScroll - gameMouse.mouseState.ScrollWheelValue) * 0.1f;
                   }


                // Places the camera on a sphere of radius displaySpriteCameraDistance: pitch sets
                // the height, and its cosine gives the horizontal radius that rotation splits
                // between X and Z. With pitch 0, rotation 0 and distance 10 the camera sits at (0,
                // 0, 10).
                game.DisplaySpriteRenderer.CameraAngle.Y = (float)(Math.Sin(displaySpriteCameraPitch) * displaySpriteCameraDistance);

                float cameraDistanceForMathPurposes = (float)(Math.Cos(displaySpriteCameraPitch) * displaySpriteCameraDistance);
                game.DisplaySpriteRenderer.CameraAngle.X = (float)(Math.Sin(displaySpriteCameraRotation) * cameraDistanceForMathPurposes);
                game.DisplaySpriteRenderer.CameraAngle.Z = (float)(Math.Cos(displaySpriteCameraRotation) * cameraDistanceForMathPurposes);



                // The nursery target renderer takes the same angle, so both previews turn
                // together.
                game.world.Nursery.TargetCreatureRenderer.CameraAngle = game.DisplaySpriteRenderer.CameraAngle;
            }
        }

        /// <summary>
        /// Runs for the ecosystem panel: it refreshes the population graph, species list and map,
        /// and handles hover on the clade diagram.
        /// </summary>
        private void Ecosystem_Update(GameMouse gameMouse, Vector2 MousePosition, bool isMouseDown)
        {
            if (((Button)ControlAccess["EcoSystemTabControlCloseButton"]).State == ButtonState.Down)
            {
                ((Button)ControlAccess["EcoSystemTabControlCloseButton"]).State = ButtonState.Up;
                ActiveUIView = UIViews["Compact"];
            }

            
            ((PictureBox)ControlAccess["PopHistoryPictureBox"]).Image = speciesHistoryGraph;

            ((SpeciesButtonList)ControlAccess["SpeciesButtonList"]).Update(game);            

            ((SatMap)ControlAccess["SatMap"]).grid.Image = game.terrainGlobalImage;

            // Hovering a clade leg icon turns that leg and all its ancestors yellow. A leg that is
            // Active or an Ancestor selects its species, while any other state clears the
            // selection; the fossil selection follows the icon's fossil, or is cleared when there
            // is none.
            CladeDiagram cd = ((CladeDiagram)ControlAccess["CladeDiagram"]);
            if (cd.CladeLegSpeciesIcon.State == ButtonState.Hover)
            {
                MakeCladeLegYellow(cd.CladeLegSpeciesIcon.SemiActiveParent);

                if (cd.CladeLegSpeciesIcon.SemiActiveParent.state == CladeLegState.Active || cd.CladeLegSpeciesIcon.SemiActiveParent.state == CladeLegState.Ancestor)
                {
                    game.selectedSpecies = cd.CladeLegSpeciesIcon.SemiActiveParent.mySpecies;
                    // IndexOf gives -1 when the species is not in world.speciesList.
                    game.selectedSpeciesIndex = world.speciesList.IndexOf(game.selectedSpecies);
                }
                else
                    game.selectedSpecies = null;

                if (cd.CladeLegSpeciesIcon.SemiActiveFossil != null)
                    game.selectedFossil = cd.CladeLegSpeciesIcon.SemiActiveFossil;
                else
                    game.selectedFossil = null;
            }
            PictureBox speciesListThumbnail = ((PictureBox)ControlAccess["SpeciesListThumbnail"]);
            // This rectangle uses the thumbnail's Size directly as pixel sizes.
            UseMouseToRotateCreatureDisplaySpriteCamera(gameMouse, new Rectangle((int)speciesListThumbnail.ToScreenPosition.X, (int)speciesListThumbnail.ToScreenPosition.Y, (int)speciesListThumbnail.Size.X, (int)speciesListThumbnail.Size.Y), MousePosition, isMouseDown);

        }
        /// <summary>
        /// Walks from the given leg up the parent chain to the root, colouring every leg yellow;
        /// nothing here sets the colour back.
        /// </summary>
        private void MakeCladeLegYellow(CladeLeg cLeg)
        {
            cLeg.Color = Color.Yellow;
            if (cLeg.parent != null)
            {
                MakeCladeLegYellow(cLeg.parent);
            }
        }
    }
}
