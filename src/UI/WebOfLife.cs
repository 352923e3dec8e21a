using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// The food web: one node per living species (its ID colour, larger for more creatures)
    /// joined to the three foods (grass, trees and meat) by lines as strong as that food's share
    /// of what the species has eaten. Species drift to a place set by their diet: grass eaters to
    /// the left, tree eaters to the right, meat eaters to the top, and push each other apart. The
    /// layout is kept in the species' WebLocation and WebForce, on the 1600 by 900 plane that
    /// creatures' WebLocation uses, which is fitted to the control. Releasing the mouse on a node
    /// selects that species; the wheel zooms.
    /// </summary>
    public class WebOfLife : ZoomPannableControl
    {
        const float planeWidth = 1600f;
        const float planeHeight = 900f;

        static readonly Vector2 grassNode = new Vector2(150f, 820f);
        static readonly Vector2 treeNode = new Vector2(1450f, 820f);
        static readonly Vector2 meatNode = new Vector2(800f, 80f);

        Species hoveredSpecies;
        bool wasMouseDown = false;

        public WebOfLife(Game1 game)
        {
            this.game = game;
        }

        /// <summary>
        /// Moves the species a step towards their places and handles a click on a node. Ignored
        /// while the web is not drawn.
        /// </summary>
        public new void Update(Vector2 mousePosition, bool isMouseDown)
        {
            bool wasDrawn = WasDrawnSinceLastUpdate();
            UpdateZoom(mousePosition, isMouseDown, wasDrawn);
            if (!wasDrawn || game.world == null || game.world.speciesList == null)
            {
                hoveredSpecies = null;
                wasMouseDown = isMouseDown;
                return;
            }

            List<Species> species = new List<Species>();
            foreach (Species s in game.world.speciesList)
                species.Add(s);

            // Each step a species moves a tenth of the way to its place, and species closer than
            // 120 units push each other apart.
            foreach (Species s in species)
                s.WebForce = (DietPlace(s) - s.WebLocation) * 0.1f;
            for (int i = 0; i < species.Count; i++)
            {
                for (int j = i + 1; j < species.Count; j++)
                {
                    Vector2 apart = species[i].WebLocation - species[j].WebLocation;
                    float distance = apart.Length();
                    if (distance < 120f)
                    {
                        if (distance < 0.01f)
                            apart = new Vector2((float)(i - j), 1f);
                        apart.Normalize();
                        Vector2 push = apart * (120f - distance) * 0.2f;
                        species[i].WebForce += push;
                        species[j].WebForce -= push;
                    }
                }
            }
            foreach (Species s in species)
            {
                s.WebLocation += s.WebForce;
                s.WebLocation = new Vector2(MathHelper.Clamp(s.WebLocation.X, 40f, planeWidth - 40f), MathHelper.Clamp(s.WebLocation.Y, 40f, planeHeight - 40f));
            }

            hoveredSpecies = null;
            float hoveredDistance = float.MaxValue;
            if (IsInside(mousePosition, ScreenArea))
            {
                foreach (Species s in species)
                {
                    float distance = (ToScreen(s.WebLocation) - mousePosition).Length();
                    if (distance < NodeRadius(s) + 4f && distance < hoveredDistance)
                    {
                        hoveredSpecies = s;
                        hoveredDistance = distance;
                    }
                }
            }

            if (hoveredSpecies != null && wasMouseDown && !isMouseDown)
            {
                game.selectedSpecies = hoveredSpecies;
                game.selectedSpeciesIndex = game.world.speciesList.IndexOf(hoveredSpecies);
            }
            wasMouseDown = isMouseDown;
        }

        /// <summary>
        /// Energy eaten from grass, trees and meat by the species' dead members (kept on the
        /// species) and its living ones.
        /// </summary>
        static Vector3 Diet(Species species)
        {
            Vector3 diet = new Vector3(species.grassEnergyConsumed, species.treeEnergyConsumed, species.meatEnergyConsumed);
            foreach (Creature creature in species.creatures)
                diet += new Vector3(creature.grassEnergyConsumed, creature.treeEnergyConsumed, creature.meatEnergyConsumed);
            return diet;
        }

        /// <summary>
        /// Shares of grass, trees and meat in the diet; nothing eaten yet counts as equal shares.
        /// </summary>
        static Vector3 DietShares(Species species)
        {
            Vector3 diet = Diet(species);
            float total = diet.X + diet.Y + diet.Z;
            if (total <= 0f)
                return new Vector3(1f / 3f, 1f / 3f, 1f / 3f);
            return diet / total;
        }

        static Vector2 DietPlace(Species species)
        {
            Vector3 shares = DietShares(species);
            float plants = shares.X + shares.Y;
            float treeShare = plants > 0f ? shares.Y / plants : 0.5f;
            return new Vector2(MathHelper.Lerp(300f, 1300f, treeShare), MathHelper.Lerp(700f, 200f, shares.Z));
        }

        static float NodeRadius(Species species)
        {
            return MathHelper.Clamp(3f + (float)Math.Sqrt(species.creatures.Count) * 1.5f, 4f, 20f);
        }

        /// <summary>
        /// A point of the 1600 by 900 plane on the screen, zoom included.
        /// </summary>
        Vector2 ToScreen(Vector2 planePoint)
        {
            Vector2 screenPosition = ToScreenPosition;
            Vector2 point = new Vector2(
                screenPosition.X + planePoint.X / planeWidth * sizeWidth,
                screenPosition.Y + yOffset + planePoint.Y / planeHeight * sizeHeight);
            return ToZoomed(point);
        }

        public override void Draw()
        {
            if (!Visible)
                return;

            base.Draw();

            if (game.world == null || game.world.speciesList == null)
                return;

            Rectangle area = ScreenArea;
            SpriteFont font = UIManager.genericSpriteFont;

            Vector2 grass = ToScreen(grassNode);
            Vector2 trees = ToScreen(treeNode);
            Vector2 meat = ToScreen(meatNode);

            foreach (Species species in game.world.speciesList)
            {
                Vector2 node = ToScreen(species.WebLocation);
                if (!IsInside(node, area))
                    continue;

                Vector3 shares = DietShares(species);
                DrawLink(node, grass, new Color(0.6f, 1f, 0.3f, shares.X), area);
                DrawLink(node, trees, new Color(0.1f, 0.6f, 0.1f, shares.Y), area);
                DrawLink(node, meat, new Color(1f, 0.2f, 0.2f, shares.Z), area);
            }

            DrawFood(grass, "Grass", new Color(0.6f, 1f, 0.3f), area, font);
            DrawFood(trees, "Trees", new Color(0.1f, 0.6f, 0.1f), area, font);
            DrawFood(meat, "Meat", new Color(1f, 0.2f, 0.2f), area, font);

            foreach (Species species in game.world.speciesList)
            {
                Vector2 node = ToScreen(species.WebLocation);
                if (!IsInside(node, area))
                    continue;

                int radius = (int)NodeRadius(species);
                if (species == game.selectedSpecies || species == hoveredSpecies)
                    DrawRectangle(new Rectangle((int)node.X - radius - 2, (int)node.Y - radius - 2, radius * 2 + 4, radius * 2 + 4), species == hoveredSpecies ? Color.Yellow : Color.White);
                DrawRectangle(new Rectangle((int)node.X - radius, (int)node.Y - radius, radius * 2, radius * 2), new Color(species.IDcolour));
            }

            if (hoveredSpecies != null)
            {
                Vector3 shares = DietShares(hoveredSpecies);
                string description = hoveredSpecies.Name.ToString() + " (" + hoveredSpecies.creatures.Count + ")\n"
                    + "Grass " + Math.Round(shares.X * 100) + "%, trees " + Math.Round(shares.Y * 100) + "%, meat " + Math.Round(shares.Z * 100) + "%";
                Vector2 node = ToScreen(hoveredSpecies.WebLocation);
                UIManager.spriteBatch.DrawString(font, description, new Vector2((int)node.X + NodeRadius(hoveredSpecies) + 6, (int)node.Y - LineHeight(font)), Color.Yellow);
            }
        }

        /// <summary>
        /// A link is drawn only when both ends are in view and the share is not negligible.
        /// </summary>
        static void DrawLink(Vector2 from, Vector2 to, Color colour, Rectangle area)
        {
            if (colour.A < 8 || !IsInside(to, area))
                return;
            DrawLine(from, to, colour, 1f + colour.A / 64f);
        }

        static void DrawFood(Vector2 node, string name, Color colour, Rectangle area, SpriteFont font)
        {
            if (!IsInside(node, area))
                return;
            DrawRectangle(new Rectangle((int)node.X - 8, (int)node.Y - 8, 16, 16), colour);
            Vector2 textSize = font.MeasureString(name);
            UIManager.spriteBatch.DrawString(font, name, new Vector2((int)(node.X - textSize.X / 2), (int)node.Y + 10), Color.White);
        }
    }
}
