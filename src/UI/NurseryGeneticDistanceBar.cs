/*
 * Bar that places one fossil icon per nursery creature along its width, according to how close
 * that creature's genome is to a target genome. Update recomputes the distances and raises the
 * running maximum. Draw then maps each distance to a horizontal position relative to that maximum.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;
using System.Collections.Generic;

namespace SpeciesALRE.UI
{
    public class NurseryGeneticDistanceBar : GroupBox
    {
        /// <summary>
        /// Only Update raises this value and nothing lowers it. It therefore holds the largest
        /// distance seen over all updates, not only the current one.
        /// </summary>
        float maxDistance;
        List<float> currentDistances;
        SpriteBatch spriteBatch;
        Texture2D fossilIcon; 

        public NurseryGeneticDistanceBar(Texture2D fossilIcon, SpriteBatch spriteBatch)
        {
            this.spriteBatch = spriteBatch;
            this.fossilIcon = fossilIcon;
            currentDistances = new List<float>();
        }

        public void Update(List<Creature> nurseryCreatures, Genome nurseryTargetGenome, bool[] activeGenePressures)
        {
            currentDistances.Clear();

            float newDistance;

            foreach (Creature cre in nurseryCreatures)
            {
                newDistance = cre.Genome.GetGeneticDifference(nurseryTargetGenome.GeneticValues, activeGenePressures);
                currentDistances.Add(newDistance);

                if (maxDistance < newDistance)
                    maxDistance = newDistance;
            }
        }

        public override void Draw()
        {
            base.Draw();

            float alpha;

            foreach (float distance in currentDistances)
            {
                // An exact match (distance 0) gives 1, placing the icon at the full width, also
                // when every distance is 0. Squaring pulls distant creatures toward the left edge.
                alpha = maxDistance > 0 ? 1 - (distance / maxDistance) : 1;
                alpha = alpha * alpha;
                // Example: with maxDistance 10, a distance of 5 gives alpha 0.25, so the icon sits
                // a quarter of the way across.
                spriteBatch.Draw(fossilIcon, new Vector2(ToScreenPosition.X + (sizeWidth * alpha), ToScreenPosition.Y), Color.White);
            }

            
        }
    }
}
