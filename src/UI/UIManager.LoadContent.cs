using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.UI
{
    public partial class UIManager
    {
        /// <summary>
        /// Each texture's place in GroupBoxDesigns, GeneIcons and GroupBoxHeaderDesigns is set by
        /// the order of the Add calls. Reordering or inserting a load shifts the index of every
        /// later texture in that list.
        /// </summary>
        public void LoadContent(ContentManager Content, SoundPlayer soundPlayer, Creature blankCreature)
        {
            //Load pages background design
            GroupBoxDesigns.Add(Content.Load<Texture2D>("UI\\UI_Background"));

            //Load large buttons base design
            GroupBoxDesigns.Add(Content.Load<Texture2D>("UI\\UI_Container"));

            //Load empty button base design
            GroupBoxDesigns.Add(Content.Load<Texture2D>("UI\\blankSprite"));

            //Load main menu top bar base design
            GroupBoxDesigns.Add(Content.Load<Texture2D>("UI\\MainMenuGroupBox"));

            //Load discreet gene icon
            GeneIcons.Add(Content.Load<Texture2D>("UI\\geneDiscreet"));

            //Load continuous gene icon
            GeneIcons.Add(Content.Load<Texture2D>("UI\\geneContinuous"));

            //Load edit button icon
            GeneIcons.Add(Content.Load<Texture2D>("UI\\geneEdit"));

            //Load spinner buttons
            GeneIcons.Add(Content.Load<Texture2D>("UI\\geneSpinnerUp"));
            GeneIcons.Add(Content.Load<Texture2D>("UI\\geneSpinnerDown"));
            GeneIcons.Add(Content.Load<Texture2D>("UI\\valueSpinnerUp"));
            GeneIcons.Add(Content.Load<Texture2D>("UI\\valueSpinnerDown"));

            //Load drop down icons
            GeneIcons.Add(Content.Load<Texture2D>("UI\\dropDownArrow"));

            //Load time arrow up and down
            GeneIcons.Add(Content.Load<Texture2D>("UI\\timeArrowUp"));
            GeneIcons.Add(Content.Load<Texture2D>("UI\\timeArrowDown"));

            //Load Check boxes
            GeneIcons.Add(Content.Load<Texture2D>("UI\\SmlButtons\\CheckboxFalse"));
            // The four check box states are added as a consecutive run of GeneIcons entries.
            GeneIcons.Add(Content.Load<Texture2D>("UI\\SmlButtons\\CheckboxHover"));
            GeneIcons.Add(Content.Load<Texture2D>("UI\\SmlButtons\\CheckboxTrue"));
            GeneIcons.Add(Content.Load<Texture2D>("UI\\SmlButtons\\CheckboxTrueHover"));

            //Load headers designs
            GroupBoxHeaderDesigns.Add(Content.Load<Texture2D>("UI\\UI_Header"));

            //Store shared sound player
            UIManager.soundPlayer = soundPlayer;

            // Initialise runs after the textures are added to the lists and after the shared sound
            // player is stored.
            Initialise(Content, blankCreature);

            // One flag per entry in the blank creature's GeneticValues, so indexes line up with
            // gene positions. All flags start false, and this array replaces any earlier one.
            ActiveGenePressures = new bool[blankCreature.GeneticValues.Count];
        }
    }
}
