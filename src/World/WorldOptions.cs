using System.Linq;

namespace SpeciesALRE.World
{
    /// <summary>
    /// Used strictly for controlling in-game options by the game's composition root. Makes World.cs tidier.
    /// Because static
    /// </summary>
    public static class WorldOptions
    {
        /// <summary>
        /// Modify the creatures in the world movement speed
        /// </summary>
        public static float SpeedModifier;

        /// <summary>
        /// Modifies how much stamina a creature uses when performing tasks
        /// </summary>
        public static float StaminaModifier;

        /// <summary>
        /// Currently obsolete, does nothing
        /// </summary>
        public static float DamageModifier; // Unused

        /// <summary>
        /// A multiplier that makes creatures age faster (or slower)
        /// </summary>
        public static float AgingRate;

        /// <summary>
        /// Modifies the loss of 'health' from being outside the viable temperature range
        /// </summary>
        public static float ClimateLossModifier;
        #region defaults
        /// <summary>
        /// The value that dictates how large genetic mutations are for new creatures
        /// </summary>
        public static float globalMutationRate = 1; // 1 == normal
        /// <summary>
        /// The value that dictates how divergent from a parent a new creature is permitted to be and still be considered a new species
        /// </summary>
        public static float speciesGeneticRange = 20.0f; // 20 == normal
        /// <summary>
        /// How sensitive a creature is to temperature changes. 2 = twice as sensitive, 0.5 = half as sensitive. 0 effectively disables sensitivity
        /// </summary>
        public static float TemperatureSensitivity = 1.0f;
        /// <summary>
        /// How sensitive creature fertility is to the worlds fertility. 0 would entirely remove world fertility from breeding calculations
        /// </summary>
        public static float FertilitySensitivity = 1.0f;
        /// <summary>
        /// How long before a tree spawns a child near it. longer = wood supply and oxygen level exponential increases
        /// </summary> ;
        public static float TreeGrowthRate = 30;
        /// <summary>
        /// How dense forests are, higher means more thickly-placed trees. 20 is a very dense forest. 5 is medium density. 0.5 is very sparse
        /// </summary>
        public static int ForestDensity = 5;
        /// <summary>
        /// Whether food efficiency (nutrition from eating things) changes over time
        /// </summary>
        public static bool DynamicFoodEfficiency = true;
        /// <summary>
        /// The efficiency (or yield) obtained from eating meat.
        /// </summary>
        public static float MeatEfficiency = 1f;
        /// <summary>
        /// The efficiency (or yield) obtained from eating vegetation (grass/plants/etc).
        /// </summary>
        public static float VegetationEfficiency = 1f;
        /// <summary>
        /// The efficiency (or yield) obtained from browsing grass.
        /// </summary>
        public static float GrazingEfficiency = 1f;
        /// <summary>
        /// The number of parents required for each creature during creature creation. 0 = one, 1= many
        /// </summary>
        public static int ReproductionMode = 0;
        /// <summary>
        /// Values of ReproductionMode: Asexual (0) lets a virgin clone itself; Individual (1) needs a mate before a pregnancy can form
        /// </summary>
        public enum Reproduction { Asexual = 0, Individual = 1 }
        #endregion
    }
}
