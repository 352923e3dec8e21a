using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// The tree of all species, living and extinct. Time runs from left (the oldest species'
    /// origin) to right (now); each species is a horizontal leg from its origin to its extinction
    /// (or now), joined by a vertical line to its parent's leg at its origin. Children are placed
    /// below their parent, the latest-born first, so the joining lines never cross a leg. A
    /// species' fossils are marked along its leg, evenly spaced. The wheel zooms.
    /// Hovering a leg puts CladeLegSpeciesIcon on it, labelled with the species' name.
    /// </summary>
    public class CladeDiagram : ZoomPannableControl
    {
        Texture2D fossilIcon;

        CladeLegSpeciesIcon cladeLegSpeciesIcon = new CladeLegSpeciesIcon();
        public CladeLegSpeciesIcon CladeLegSpeciesIcon { get { return cladeLegSpeciesIcon; } }

        Dictionary<Species, CladeLeg> legsBySpecies = new Dictionary<Species, CladeLeg>();
        List<CladeLeg> legs = new List<CladeLeg>();
        int rowCount = 0;
        float firstTime = 0f;
        float lastTime = 1f;

        /// <summary>
        /// Blank space around the tree, in pixels.
        /// </summary>
        const int margin = 10;

        /// <summary>
        /// The fossil icon may be null; fossils are then marked with small squares.
        /// </summary>
        public CladeDiagram(Game1 game, Texture2D fossilIcon)
        {
            this.game = game;
            this.fossilIcon = fossilIcon;

            cladeLegSpeciesIcon.PositionFormat = Vector2Format.Absolute;
            cladeLegSpeciesIcon.SizeFormat = Vector2Format.Absolute;
            cladeLegSpeciesIcon.Size = new Vector2(12, 12);
            cladeLegSpeciesIcon.Visible = false;
        }

        /// <summary>
        /// Forgets every leg; used when a world is loaded.
        /// </summary>
        public void Clear()
        {
            legsBySpecies.Clear();
            legs.Clear();
            rowCount = 0;
            HideIcon();
        }

        /// <summary>
        /// Rebuilds the tree from the species list (living and extinct), colours each leg by its
        /// state and finds the leg under the mouse. The UIManager calls this every frame, so it
        /// does nothing while the diagram is not drawn.
        /// </summary>
        public void Update(SpeciesList speciesList, Vector2 mousePosition, bool isMouseDown, float totalSimulationTime)
        {
            bool wasDrawn = WasDrawnSinceLastUpdate();
            UpdateZoom(mousePosition, isMouseDown, wasDrawn);
            if (!wasDrawn)
            {
                HideIcon();
                return;
            }

            BuildLegs(speciesList, totalSimulationTime);

            foreach (CladeLeg leg in legs)
            {
                leg.Color = StateColour(leg);
                if (game != null && leg.mySpecies == game.selectedSpecies)
                    leg.Color = Color.White;
            }

            FindHoveredLeg(mousePosition, isMouseDown);
        }

        /// <summary>
        /// SemiActiveParent keeps the last leg, so it is never null once a leg was hovered; the
        /// State tells whether one is hovered now.
        /// </summary>
        void HideIcon()
        {
            cladeLegSpeciesIcon.Visible = false;
            cladeLegSpeciesIcon.State = ButtonState.Up;
            cladeLegSpeciesIcon.SemiActiveFossil = null;
        }

        void BuildLegs(SpeciesList speciesList, float totalSimulationTime)
        {
            List<Species> allSpecies = new List<Species>();
            HashSet<Species> livingSpecies = new HashSet<Species>();
            foreach (Species species in speciesList)
            {
                allSpecies.Add(species);
                livingSpecies.Add(species);
            }
            foreach (Species species in speciesList.Extinct)
                allSpecies.Add(species);

            // Legs of species that are gone from both lists are dropped; a species in both lists
            // gets one leg.
            Dictionary<Species, CladeLeg> previousLegs = legsBySpecies;
            legsBySpecies = new Dictionary<Species, CladeLeg>();
            legs.Clear();
            foreach (Species species in allSpecies)
            {
                if (legsBySpecies.ContainsKey(species))
                    continue;

                CladeLeg leg;
                if (!previousLegs.TryGetValue(species, out leg))
                {
                    leg = new CladeLeg();
                    leg.mySpecies = species;
                }
                leg.children.Clear();
                legsBySpecies[species] = leg;
                legs.Add(leg);
            }

            firstTime = totalSimulationTime;
            List<CladeLeg> roots = new List<CladeLeg>();
            foreach (CladeLeg leg in legs)
            {
                Species species = leg.mySpecies;
                CladeLeg parentLeg = null;
                if (species.Parent != null && species.Parent != species)
                    legsBySpecies.TryGetValue(species.Parent, out parentLeg);
                leg.parent = parentLeg;
                if (parentLeg != null)
                    parentLeg.children.Add(leg);
                else
                    roots.Add(leg);

                leg.startTime = species.timeOrigin;
                leg.living = livingSpecies.Contains(species) && !species.isExtinct;
                if (leg.living)
                    leg.endTime = totalSimulationTime;
                else
                    leg.endTime = species.timeExtinction > species.timeOrigin ? species.timeExtinction : species.timeOrigin;

                firstTime = Math.Min(firstTime, leg.startTime);
            }
            lastTime = Math.Max(totalSimulationTime, firstTime + 1f);

            // Rows: each species, then its children's subtrees, the latest-born child first.
            roots.Sort(delegate(CladeLeg a, CladeLeg b) { return a.startTime.CompareTo(b.startTime); });
            rowCount = 0;
            foreach (CladeLeg leg in legs)
                leg.row = -1;
            foreach (CladeLeg root in roots)
                AssignRows(root);
            // Species whose parents form a loop are reached from no root; they get rows of their
            // own at the bottom.
            foreach (CladeLeg leg in legs)
            {
                if (leg.row == -1)
                    AssignRows(leg);
            }

            foreach (CladeLeg leg in legs)
                leg.state = StateOf(leg, totalSimulationTime);
        }

        void AssignRows(CladeLeg leg)
        {
            if (leg.row != -1)
                return;
            leg.row = rowCount++;

            List<CladeLeg> children = new List<CladeLeg>(leg.children);
            children.Sort(delegate(CladeLeg a, CladeLeg b) { return b.startTime.CompareTo(a.startTime); });
            foreach (CladeLeg child in children)
                AssignRows(child);
        }

        /// <summary>
        /// Living species are Active, or Ancestor when other species descend from them; extinct
        /// ones are Extinct or ExtinctAncestor, or Ancient and AncientAncestor once they have been
        /// extinct for more than half of the diagram's history.
        /// </summary>
        CladeLegState StateOf(CladeLeg leg, float totalSimulationTime)
        {
            bool hasChildren = leg.children.Count > 0;
            if (leg.living)
                return hasChildren ? CladeLegState.Ancestor : CladeLegState.Active;

            bool ancient = totalSimulationTime - leg.endTime > (lastTime - firstTime) / 2f;
            if (ancient)
                return hasChildren ? CladeLegState.AncientAncestor : CladeLegState.Ancient;
            return hasChildren ? CladeLegState.ExtinctAncestor : CladeLegState.Extinct;
        }

        Color StateColour(CladeLeg leg)
        {
            Color speciesColour = new Color(leg.mySpecies.IDcolour);
            switch (leg.state)
            {
                case CladeLegState.Active:
                    return speciesColour;
                case CladeLegState.Ancestor:
                    return Color.Lerp(speciesColour, Color.White, 0.4f);
                case CladeLegState.Extinct:
                    return Color.Gray;
                case CladeLegState.ExtinctAncestor:
                    return new Color(169, 169, 169);
                default:
                    return new Color(105, 105, 105);
            }
        }

        /// <summary>
        /// Where a leg's row and a time are drawn, zoom included.
        /// </summary>
        Vector2 ToDiagram(int row, float time)
        {
            Vector2 screenPosition = ToScreenPosition;
            float width = Math.Max(1, sizeWidth - 2 * margin);
            float height = Math.Max(1, sizeHeight - 2 * margin);
            float rowHeight = height / Math.Max(1, rowCount);

            Vector2 point = new Vector2(
                screenPosition.X + margin + (time - firstTime) / (lastTime - firstTime) * width,
                screenPosition.Y + yOffset + margin + (row + 0.5f) * rowHeight);
            return ToZoomed(point);
        }

        /// <summary>
        /// Half the distance between rows on the screen, between 4 and 10 pixels: how near the
        /// mouse must be to a leg to hover it.
        /// </summary>
        float HoverDistance
        {
            get
            {
                float rowHeight = Math.Max(1, sizeHeight - 2 * margin) / (float)Math.Max(1, rowCount);
                return MathHelper.Clamp(rowHeight / ZoomPan.Width * Game1.screenWidth / 2f, 4f, 10f);
            }
        }

        /// <summary>
        /// Fossil i of n sits at (i + 1) / (n + 1) along its species' leg.
        /// </summary>
        Vector2 FossilPoint(CladeLeg leg, int index, int count)
        {
            float time = leg.startTime + (leg.endTime - leg.startTime) * (index + 1) / (count + 1);
            return ToDiagram(leg.row, time);
        }

        void FindHoveredLeg(Vector2 mousePosition, bool isMouseDown)
        {
            CladeLeg hovered = null;
            float hoveredDistance = float.MaxValue;
            float hoverDistance = HoverDistance;

            if (IsInside(mousePosition, ScreenArea))
            {
                foreach (CladeLeg leg in legs)
                {
                    Vector2 start = ToDiagram(leg.row, leg.startTime);
                    Vector2 end = ToDiagram(leg.row, leg.endTime);
                    float distance = Math.Abs(mousePosition.Y - start.Y);
                    if (mousePosition.X > start.X - hoverDistance && mousePosition.X < end.X + hoverDistance && distance < hoverDistance && distance < hoveredDistance)
                    {
                        hovered = leg;
                        hoveredDistance = distance;
                    }
                }
            }

            if (hovered == null)
            {
                HideIcon();
                return;
            }

            cladeLegSpeciesIcon.SemiActiveParent = hovered;
            cladeLegSpeciesIcon.Text = hovered.mySpecies.Name.ToString();
            cladeLegSpeciesIcon.SemiActiveFossil = null;
            List<Fossil> fossils = hovered.mySpecies.fossils;
            for (int i = 0; i < fossils.Count; i++)
            {
                if ((FossilPoint(hovered, i, fossils.Count) - mousePosition).Length() < hoverDistance)
                    cladeLegSpeciesIcon.SemiActiveFossil = fossils[i];
            }

            // The icon is centred on the mouse's place along the leg and is tall enough to hold
            // the mouse, so its own hit test gives Hover.
            float legY = ToDiagram(hovered.row, hovered.startTime).Y;
            Vector2 iconSize = new Vector2(12, hoverDistance * 2 + 2);
            cladeLegSpeciesIcon.Size = iconSize;
            cladeLegSpeciesIcon.Position = new Vector2(mousePosition.X - iconSize.X / 2, legY - iconSize.Y / 2);
            cladeLegSpeciesIcon.MousePosition = mousePosition;
            cladeLegSpeciesIcon.IsMouseDown = isMouseDown;
            cladeLegSpeciesIcon.Visible = true;
        }

        public override void Draw()
        {
            if (!Visible)
                return;

            // Base first: it works out the size and takes the focus; the diagram has no children.
            base.Draw();

            Rectangle area = ScreenArea;
            float thickness = Math.Max(1f, Math.Min(3f, HoverDistance / 3f));

            foreach (CladeLeg leg in legs)
            {
                Vector2 start = ToDiagram(leg.row, leg.startTime);
                Vector2 end = ToDiagram(leg.row, leg.endTime);

                if (leg.parent != null)
                {
                    Vector2 joint = ToDiagram(leg.parent.row, leg.startTime);
                    DrawClippedLine(joint, start, leg.Color, thickness, area);
                }
                DrawClippedLine(start, end, leg.Color, thickness, area);

                List<Fossil> fossils = leg.mySpecies.fossils;
                for (int i = 0; i < fossils.Count; i++)
                {
                    Vector2 point = FossilPoint(leg, i, fossils.Count);
                    if (!IsInside(point, area))
                        continue;
                    Color tint = cladeLegSpeciesIcon.Visible && fossils[i] == cladeLegSpeciesIcon.SemiActiveFossil ? Color.Yellow : Color.White;
                    if (fossilIcon != null)
                        UIManager.spriteBatch.Draw(fossilIcon, new Vector2((int)(point.X - fossilIcon.Width / 2), (int)(point.Y - fossilIcon.Height / 2)), tint);
                    else
                        DrawRectangle(new Rectangle((int)point.X - 2, (int)point.Y - 2, 5, 5), tint);
                }
            }

            if (cladeLegSpeciesIcon.Visible)
                cladeLegSpeciesIcon.Draw();
        }

        /// <summary>
        /// Draws the part of a horizontal or vertical line that lies inside the area.
        /// </summary>
        static void DrawClippedLine(Vector2 start, Vector2 end, Color colour, float thickness, Rectangle area)
        {
            Vector2 low = new Vector2(Math.Max(Math.Min(start.X, end.X), area.X), Math.Max(Math.Min(start.Y, end.Y), area.Y));
            Vector2 high = new Vector2(Math.Min(Math.Max(start.X, end.X), area.X + area.Width), Math.Min(Math.Max(start.Y, end.Y), area.Y + area.Height));
            if (low.X > high.X || low.Y > high.Y)
                return;

            if (start.Y == end.Y)
                DrawRectangle(new Rectangle((int)low.X, (int)(low.Y - thickness / 2), Math.Max(1, (int)(high.X - low.X)), (int)Math.Ceiling(thickness)), colour);
            else
                DrawRectangle(new Rectangle((int)(low.X - thickness / 2), (int)low.Y, (int)Math.Ceiling(thickness), Math.Max(1, (int)(high.Y - low.Y))), colour);
        }
    }
}
