/*
 * Grazeable ground entity whose food value comes from the biome under it. UpdatePosition clamps it
 * to the map, reads fertility and temperature there to pick a biome, and sets edibility, energy
 * and efficiency from that biome's graze rate. CalculateOptimality scores the spot for one
 * creature. Consume periodically changes local fertility and rechecks edibility, using the world
 * stored by UpdatePosition, so UpdatePosition must run first.
 */
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Ecosystem;

using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace SpeciesALRE.World.Creatures
{
    public class GrazeSpot : Entity, IEdible
    {
        private Rg32 fertTemp;
        private Biome currentBiome;
        private World world;
        float grazingFertilityLossTimer = 0;

        #region IEdible
        private bool isEdible;
        /// <summary>
        /// determines if the creature is able to be eaten 
        /// </summary>
        public bool IsEdible { get => isEdible; private set => isEdible = value; }


        float edibleEnergy;
        /// <summary>
        /// determines how much 'food' you get by eating this
        /// </summary>
        public float EdibleEnergy { get => edibleEnergy; private set => edibleEnergy = value; }


        /// <summary>
        /// the inverse of the amount of energy lost this grazeSpot 
        /// </summary>
        float efficiency;
        public float Efficiency { get => efficiency; private set => efficiency = value; }


        /// <summary>
        /// Each call adds 2 to the timer, so the block runs on the sixteenth call, when the timer
        /// reaches 32. It changes fertility only above the water plane, resets the timer and
        /// re-reads the biome.
        /// </summary>
        public void Consume(float amount)
        {
            //set the timer to regrow fertility
            grazingFertilityLossTimer += 2;

            if (grazingFertilityLossTimer > 30)
            {
                Vector2 flatPos = new Vector2(_position.X, _position.Z);

                if (_position.Y > world.waterPlane.waterHeight)
                    world.climate.ChangeLocalFertility(flatPos, 0.02f, 0.1f);

                grazingFertilityLossTimer = 0;

                //update the fertTemp attributes
                fertTemp = world.vegeGrid.GetFertilityTemperatureAtLocation(flatPos, world.terrain.AbsoluteTerrainWidth);
                currentBiome = world.eData.Biomes[world.vegeGrid.GetBiomeFromFertTemp(fertTemp)];

                // Only edibility is refreshed here. EdibleEnergy and Efficiency keep the values
                // set by the last UpdatePosition.
                IsEdible = currentBiome.grazeRate > 0.09f;
                this.isActive = isEdible;
            }
        }
        #endregion

        #region IFoodSource

        /// <summary>
        /// Stays 0 until CalculateOptimality runs, then holds the score for the last creature
        /// passed to it.
        /// </summary>
        float foodSourceOptimality = 0;
        public float FoodSourceOptimality
        {
            get
            {
                return foodSourceOptimality;
            }
        }

        #endregion

        #region ICompetableFoodSource

        int numberOfCreaturesTryingToEatMe = 0;
        public int NumberOfCreaturesTryingToEatMe { get => numberOfCreaturesTryingToEatMe; set => numberOfCreaturesTryingToEatMe = value; }

        public void CalculateOptimality(Creature predator)
        {
            // The gain is the energy the spot gives this creature, capped at its missing energy.
            // The cost is walking time times walking energy loss. Motivation multiplies the gain
            // and divides the cost: gain 50, cost 10 and motivation 2 give 100 - 5 = 95.
            float energy = MathHelper.Min(EdibleEnergy * Efficiency * predator.Phenotype.vegeDiet.Value, predator.MaximumEnergy - predator.Energy.Value);
            float energyRequiredToPickUp = (Vector3.Distance(predator._position, _position) / predator.Phenotype.WalkSpeed) * predator.Phenotype.energyWalkLoss;

            float up = energy;

            up *= predator.Personality.Motivation;

            float down = energyRequiredToPickUp;

            down /= predator.Personality.Motivation;

            foodSourceOptimality = up - down;
        }

        #endregion

        #region Positioning

        public void UpdatePosition(Vector3 Position, World world)
        {
            // The position is clamped first, so the lookups below use an in-bounds position.
            this._position = world.MapBoundaries.ClampPosition(Position);
            this.world = world;

            //find out information about edibility associated with trees

            Vector2 flatPos = new Vector2(_position.X, _position.Z);

            fertTemp = world.vegeGrid.GetFertilityTemperatureAtLocation(flatPos, world.terrain.AbsoluteTerrainWidth);
            currentBiome = world.eData.Biomes[world.vegeGrid.GetBiomeFromFertTemp(fertTemp)];

            // A graze rate above 0.09 makes the spot edible and active. Edible energy is 600 times
            // the rate, so a rate of 0.2 gives 120, and efficiency equals the rate itself.
            isEdible = currentBiome.grazeRate > 0.09f;
            this.isActive = isEdible;
            edibleEnergy = (currentBiome.grazeRate * 600);
            efficiency = currentBiome.grazeRate;

        }

        #endregion
    }
}
