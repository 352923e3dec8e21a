/*
 * Builds the catalogue of creature stat descriptions: genetic shape, colour, anatomy and
 * personality genes, basal per-part values, derived values computed by formulas, and values
 * updated during a creature's life. Each category has its own collection keyed by stat name. Every
 * category helper also adds the same new description to allStatTypes, so that collection lists
 * every registered stat in one place. Overloaded helpers fill in a multiplier of 1 and null value
 * descriptions when those arguments are left out. The constructor registers everything in one
 * fixed sequence; the derived-stat formulas are lambdas that are stored here and not run here.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Every Add helper is private, so the collections are filled only by the constructor; other
    /// code reads them through the public properties.
    /// </summary>
    public class StatData
    {
        #region Collections
        /// <summary>
        /// Master index over all categories, keyed by each description's Name through the lambda.
        /// Because every category helper adds here as well, a stat name must be distinct across all
        /// categories, not only within its own collection; "armour" as a basal stat and a derived
        /// stat of the same name would clash here.
        /// </summary>
        KeyedCollection<string, StatDescription> allStatTypes = new KeyedCollectionInitialiser<string, StatDescription>(value => value.Name);
        /// <summary>
        /// Assigning a new collection replaces the master index only; the typed collections keep
        /// what they hold, and later Add calls write into whichever collection is assigned at that
        /// moment.
        /// </summary>
        public KeyedCollection<string, StatDescription> AllStatTypes { get { return allStatTypes; } set { allStatTypes = value; } }

        /// <summary>
        /// Registers a stat in the master index alone, with no typed collection. The constructor
        /// uses it for maxBiomass and age, so those two cannot be found through any of the category
        /// properties.
        /// </summary>
        void AddStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions)
        {
            allStatTypes.Add(new StatDescription(name, printableName, description, multiplier, valueDescriptions));
        }

        /// <summary>
        /// Continuous genes with a mutation rate and a minimum and maximum bound; most shape,
        /// colour and personality genes are registered here.
        /// </summary>
        KeyedCollection<string, FloatingGeneticStatDescription> floatingGeneticStatTypes = new KeyedCollectionInitialiser<string, FloatingGeneticStatDescription>(value=>value.Name);
        public KeyedCollection<string, FloatingGeneticStatDescription> FloatingGeneticStatTypes { get { return floatingGeneticStatTypes; } set { floatingGeneticStatTypes = value; } }

        /// <summary>
        /// The shorter overloads all forward to the eight-argument form, supplying multiplier 1
        /// and/or null value descriptions.
        /// </summary>
        void AddFloatingGeneticStatType(string name, string printableName, string description, float mutationRate, float minimum, float maximum)
        {
            AddFloatingGeneticStatType(name, printableName, description, mutationRate, minimum, maximum, 1, null);
        }
        void AddFloatingGeneticStatType(string name, string printableName, string description, float mutationRate, float minimum, float maximum, float multiplier)
        {
            AddFloatingGeneticStatType(name, printableName, description, mutationRate, minimum, maximum, multiplier, null);
        }
        void AddFloatingGeneticStatType(string name, string printableName, string description, float mutationRate, float minimum, float maximum, List<FloatStringPair> valueDescriptions)
        {
            AddFloatingGeneticStatType(name, printableName, description, mutationRate, minimum, maximum, 1, valueDescriptions);
        }
        /// <summary>
        /// The one overload that builds the description. The object goes into the typed collection
        /// first and then into the master index, so a name clash in either collection stops the
        /// second step.
        /// </summary>
        void AddFloatingGeneticStatType(string name, string printableName, string description, float mutationRate, float minimum, float maximum, float multiplier, List<FloatStringPair> valueDescriptions)
        {
            FloatingGeneticStatDescription newStat = new FloatingGeneticStatDescription(name, printableName, description, mutationRate, minimum, maximum, multiplier, valueDescriptions);
            floatingGeneticStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }

        /// <summary>
        /// Genes whose value selects from a set of options, such as skin, limb, head or feature
        /// types. They have no minimum or maximum argument.
        /// </summary>
        KeyedCollection<string, MappedGeneticStatDescription> mappedGeneticStatTypes = new KeyedCollectionInitialiser<string, MappedGeneticStatDescription>(value => value.Name);
        public KeyedCollection<string, MappedGeneticStatDescription> MappedGeneticStatTypes { get { return mappedGeneticStatTypes; } set { mappedGeneticStatTypes = value; } }

        void AddMappedGeneticStatType(string name, string printableName, string description, float mutationRate)
        {
            AddMappedGeneticStatType(name, printableName, description, mutationRate, null);
        }
        /// <summary>
        /// The multiplier is always passed as 1; no overload lets a caller choose another.
        /// </summary>
        void AddMappedGeneticStatType(string name, string printableName, string description, float mutationRate, List<FloatStringPair> valueDescriptions)
        {
            MappedGeneticStatDescription newStat = new MappedGeneticStatDescription(name, printableName, description, mutationRate, 1, valueDescriptions);
            mappedGeneticStatTypes.Add(newStat);
            allStatTypes.Add(newStat);

        }

        /// <summary>
        /// Yes/no genes; the constructor uses them only for hasNeck and hasTail.
        /// </summary>
        KeyedCollection<string, BooleanGeneticStatDescription> booleanGeneticStatTypes = new KeyedCollectionInitialiser<string, BooleanGeneticStatDescription>(value => value.Name);
        public KeyedCollection<string, BooleanGeneticStatDescription> BooleanGeneticStatTypes { get { return booleanGeneticStatTypes; } set { booleanGeneticStatTypes = value; } }

        void AddBooleanGeneticStatType(string name, string printableName, string description, float mutationRate)
        {
            AddBooleanGeneticStatType(name, printableName, description, mutationRate, null);
        }
        /// <summary>
        /// As with mapped genes, the multiplier is always 1 here.
        /// </summary>
        void AddBooleanGeneticStatType(string name, string printableName, string description, float mutationRate, List<FloatStringPair> valueDescriptions)
        {
            BooleanGeneticStatDescription newStat = new BooleanGeneticStatDescription(name, printableName, description, mutationRate, 1, valueDescriptions);
            booleanGeneticStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }

        /// <summary>
        /// Integer-valued genes. The bounds are ints, while the multiplier stays a float.
        /// </summary>
        KeyedCollection<string, DiscreetGeneticStatDescription> discreetGeneticStatTypes = new KeyedCollectionInitialiser<string, DiscreetGeneticStatDescription>(value => value.Name);
        public KeyedCollection<string, DiscreetGeneticStatDescription> DiscreetGeneticStatTypes { get { return discreetGeneticStatTypes; } set { discreetGeneticStatTypes = value; } }

        void AddDiscreetGeneticStatType(string name, string printableName, string description, float mutationRate, int minimum, int maximum)
        {
            AddDiscreetGeneticStatType(name, printableName, description, mutationRate, minimum, maximum, 1, null);
        }
        void AddDiscreetGeneticStatType(string name, string printableName, string description, float mutationRate, int minimum, int maximum, float multiplier)
        {
            AddDiscreetGeneticStatType(name, printableName, description, mutationRate, minimum, maximum, multiplier, null);
        }
        /// <summary>
        /// The only overload that builds the object; the two shorter forms default the multiplier
        /// to 1 and the value descriptions to null.
        /// </summary>
        void AddDiscreetGeneticStatType(string name, string printableName, string description, float mutationRate, int minimum, int maximum, float multiplier, List<FloatStringPair> valueDescriptions)
        {
            DiscreetGeneticStatDescription newStat = new DiscreetGeneticStatDescription(name, printableName, description, mutationRate, minimum, maximum, multiplier, valueDescriptions);
            discreetGeneticStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }



        /// <summary>
        /// Basal stats pair the stat's own name with a second, external name. The external name is
        /// not used as the key.
        /// </summary>
        KeyedCollection<string, BasalStatDescription> basalStatTypes = new KeyedCollectionInitialiser<string, BasalStatDescription>(value => value.Name);
        public KeyedCollection<string, BasalStatDescription> BasalStatTypes { get { return basalStatTypes; } set { basalStatTypes = value; } }

        void AddBasalStatType(string name, string printableName, string description, string externalName)
        {
            AddBasalStatType(name, printableName, description, externalName, null);
        }
        /// <summary>
        /// There is no multiplier parameter for this category, unlike the others.
        /// </summary>
        void AddBasalStatType(string name, string printableName, string description, string externalName, List<FloatStringPair> valueDescriptions)
        {
            BasalStatDescription newStat = new BasalStatDescription(name, printableName, description, externalName, valueDescriptions);
            basalStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }


        /// <summary>
        /// Formula-driven stats. Six delegate types are accepted, and each has a short overload
        /// (multiplier 1, no descriptions) and a full overload.
        /// </summary>
        KeyedCollection<string, DerivedStatDescription> derivedStatTypes = new KeyedCollectionInitialiser<string, DerivedStatDescription>(value => value.Name);
        public KeyedCollection<string, DerivedStatDescription> DerivedStatTypes { get { return derivedStatTypes; } set { derivedStatTypes = value; } }

        /// <summary>
        /// Which overload runs is decided by the parameter list of the lambda the caller writes.
        /// For example, a lambda taking only a Phenotype and one taking a Genome, BodyPlan and
        /// Phenotype bind to different delegate types.
        /// </summary>
        void AddDerivedStatType(string name, string printableName, string description, Tier1CalculateDelegate formula)
        {
            AddDerivedStatType(name, printableName, description, 1, null, formula);
        }
        void AddDerivedStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier1CalculateDelegate formula)
        {
            DerivedStatDescription newStat = new DerivedStatDescription(name, printableName, description, multiplier, valueDescriptions, formula);
            derivedStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }
        void AddDerivedStatType(string name, string printableName, string description, Tier2CalculateDelegate formula)
        {
            AddDerivedStatType(name, printableName, description, 1, null, formula);
        }
        void AddDerivedStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier2CalculateDelegate formula)
        {
            DerivedStatDescription newStat = new DerivedStatDescription(name, printableName, description, multiplier, valueDescriptions, formula);
            derivedStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }
        void AddDerivedStatType(string name, string printableName, string description, Tier3CalculateDelegate formula)
        {
            AddDerivedStatType(name, printableName, description, 1, null, formula);
        }
        void AddDerivedStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier3CalculateDelegate formula)
        {
            DerivedStatDescription newStat = new DerivedStatDescription(name, printableName, description, multiplier, valueDescriptions, formula);
            derivedStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }
        void AddDerivedStatType(string name, string printableName, string description, Tier12CalculateDelegate formula)
        {
            AddDerivedStatType(name, printableName, description, 1, null, formula);
        }
        void AddDerivedStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier12CalculateDelegate formula)
        {
            DerivedStatDescription newStat = new DerivedStatDescription(name, printableName, description, multiplier, valueDescriptions, formula);
            derivedStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }
        void AddDerivedStatType(string name, string printableName, string description, Tier23CalculateDelegate formula)
        {
            AddDerivedStatType(name, printableName, description, 1, null, formula);
        }
        void AddDerivedStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier23CalculateDelegate formula)
        {
            DerivedStatDescription newStat = new DerivedStatDescription(name, printableName, description, multiplier, valueDescriptions, formula);
            derivedStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }
        void AddDerivedStatType(string name, string printableName, string description, Tier123CalculateDelegate formula)
        {
            AddDerivedStatType(name, printableName, description, 1, null, formula);
        }
        void AddDerivedStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier123CalculateDelegate formula)
        {
            DerivedStatDescription newStat = new DerivedStatDescription(name, printableName, description, multiplier, valueDescriptions, formula);
            derivedStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }


        /// <summary>
        /// Stats whose values change over a creature's lifetime rather than being fixed by genes or
        /// formulas.
        /// </summary>
        KeyedCollection<string, UpdatableStatDescription> updatableStatTypes = new KeyedCollectionInitialiser<string, UpdatableStatDescription>(value => value.Name);
        public KeyedCollection<string, UpdatableStatDescription> UpdatableStatTypes { get { return updatableStatTypes; } set { updatableStatTypes = value; } }

        void AddUpdatableStatType(string name, string printableName, string description)
        {
            AddUpdatableStatType(name, printableName, description, 1, null);
        }
        /// <summary>
        /// The short overload defaults to multiplier 1; the constructor always calls this full form
        /// with 0.1.
        /// </summary>
        void AddUpdatableStatType(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions)
        {
            UpdatableStatDescription newStat = new UpdatableStatDescription(name, printableName, description, multiplier, valueDescriptions);
            updatableStatTypes.Add(newStat);
            allStatTypes.Add(newStat);
        }
        #endregion


        /// <summary>
        /// Registration order follows the regions below. Any later lookup by name, such as the
        /// hPMax index further down, must come after the Add call for that name.
        /// </summary>
        public StatData()
        {

            #region Creature Shape

            //Nebulous Shape Properties
            AddFloatingGeneticStatType("size", "Size", "Overall scale modifier for the entire creature.", 0.15f, 0.1f, float.MaxValue, new List<FloatStringPair> { 
                new FloatStringPair(1, "Small"),
                new FloatStringPair(2, "Med"),
            });

            // Each torso segment has a height and a width gene, with mutation rate 0.1 and a floor
            // of 0.1 but no practical ceiling. The drag, energyMax and hPMax formulas below read
            // these through genome.Torso.
            AddFloatingGeneticStatType("chestHeight", "Chest Height", "Height of the Chest, measured perpendicular to the creature's body.", 0.1f, 0.1f, float.MaxValue);
            AddFloatingGeneticStatType("chestWidth", "Chest Width", "Width of the Chest, measured across the plane of the creatures body.", 0.1f, 0.1f, float.MaxValue);

            AddFloatingGeneticStatType("stomachHeight", "Stomach Height", "Height of the Stomach, measured perpendicular to the creature's body.", 0.1f, 0.1f, float.MaxValue);
            AddFloatingGeneticStatType("stomachWidth", "Stomach Width", "Width of the Stomach, measured across the plane of the creatures body.", 0.1f, 0.1f, float.MaxValue);

            AddFloatingGeneticStatType("hipHeight", "Hip Height", "Height of the Hip, measured perpendicular to the creature's body.", 0.1f, 0.1f, float.MaxValue);
            AddFloatingGeneticStatType("hipWidth", "Hip Width", "Width of the Hip, measured across the plane of the creatures body.", 0.1f, 0.1f, float.MaxValue);

            // Unbounded in both directions. The bipedialAmount formula divides the torso's
            // rotation by 90, which matches the degree unit in the description.
            AddFloatingGeneticStatType("torsoRotation", "Torso Rotation", "Pitch of the creature's torso, measured in degrees against the ground plane.", 0.06f, float.MinValue, float.MaxValue);

            //Colour
            AddFloatingGeneticStatType("primaryColour_Hue", "Primary Hue", "Colour Tint", 0.1f, 0, 1);
            // Hue, luminescence and saturation genes are all bounded to the 0 to 1 range. The
            // secondary channels mutate a little faster (0.12 and 0.1) than the primary ones.
            AddFloatingGeneticStatType("primaryColour_Lum", "Primary Luminescence", "Lightness. Ranges from 0 (black) to 1 (white)", 0.075f, 0, 1);
            AddFloatingGeneticStatType("primaryColour_Sat", "Primary Saturation", "Brightness. Ranges from 0 (grey) to 1 (brightly coloured)", 0.075f, 0, 1);

            AddFloatingGeneticStatType("secondaryColour_Hue", "Secondary Hue", "Secondary Colour Tint.", 0.12f, 0, 1);
            AddFloatingGeneticStatType("secondaryColour_Lum", "Secondary Luminescence", "Secondary Lightness. Ranges from 0 (black) to 1 (white)", 0.1f, 0, 1);
            AddFloatingGeneticStatType("secondaryColour_Sat", "Secondary Saturation", "Secondary Brightness. Ranges from 0 (grey) to 1 (brightly coloured)", 0.1f, 0, 1);

            // Keys run from -1 through 17 in ascending order, followed by a final float.MaxValue
            // entry.
            AddMappedGeneticStatType("skinType", "Skin Type", "The material this creature's body is covered in.", 0.025f, new List<FloatStringPair> { 
                new FloatStringPair(-1, "Unknown"),
                new FloatStringPair(0, "Smooth Skinned"),
                new FloatStringPair(1, "Warty"),
                new FloatStringPair(2, "Bristley Feathers"),
                new FloatStringPair(3, "Broken Skinned"),
                new FloatStringPair(4, "Squidlike"),
                new FloatStringPair(5, "Segmented Chitin"),
                new FloatStringPair(6, "Feathered"),
                new FloatStringPair(7, "Feathered"),
                new FloatStringPair(8, "Spiney"),
                new FloatStringPair(9, "Hairy Skinned"),
                new FloatStringPair(10, "Long Furred"),
                new FloatStringPair(11, "Oily Furred"),
                new FloatStringPair(12, "Protofeathered"),
                new FloatStringPair(13, "Scaled"),
                new FloatStringPair(14, "Short Furred"),
                new FloatStringPair(15, "Rough Skinned"),
                new FloatStringPair(16, "Smooth Chitin"),
                new FloatStringPair(17, "Ultra-smooth Skin"),
                new FloatStringPair(float.MaxValue, "Unknown")

            });

            // No value descriptions are given, so null is stored for this stat.
            AddMappedGeneticStatType("skinColourPattern", "Skin Colour Pattern", "The colour pattern on this creature's body.", 0.025f);

            #endregion


            #region Creature Anatomy
            // The mutation rate is written as a quotient, not as a single literal. In the formulas
            // below, a limb whose Type is 0 adds nothing to speed, stamina or growth cost, and a
            // TipType of 0 skips the tip's share.
            AddMappedGeneticStatType("limbType", "Limb Type", "The shape of this limb.", (0.2f / 14));
            AddFloatingGeneticStatType("limbSize", "Limb Length", "The length of this limb.", 0.2f, 0.01f, float.MaxValue);
            AddFloatingGeneticStatType("limbTricep", "Limb Tricep Thickness", "Tricep/Tibia Width. Determines the overall muscle mass of the upper bone(s) in this limb.", 0.3f, 0.01f, float.MaxValue);
            AddFloatingGeneticStatType("limbBicep", "Limb Bicep Thickness", "Bicep/Fibia Width. Determines the overall muscle mass of the lower bone(s) in this limb.", 0.3f, 0.01f, float.MaxValue);
            AddMappedGeneticStatType("limbTipType", "Limb Tip Type", "Type of hand/foot.", 0.025f);
            AddFloatingGeneticStatType("limbTipScale", "Limb Tip Scale", "Scale of hand/foot.", 0.3f, 0.01f, float.MaxValue);
            // Unlike the other limb sizes, step size is held between 0.4 and 1.
            AddFloatingGeneticStatType("limbStepSize", "Limb Step Size", "Length of Step, relative to limb maximum.", 0.3f, 0.4f, 1);


            // childhoodCost adds neck length and thickness only when this gene is true; hasTail
            // gates the tail terms in the same way.
            AddBooleanGeneticStatType("hasNeck", "Has Neck", "", 0.02f);
            AddFloatingGeneticStatType("neckLength", "Neck Length", "Total length of this creature's neck.", 0.2f, 0.01f, float.MaxValue);
            AddFloatingGeneticStatType("neckThickness", "Neck Thickness", "Thickness of this creature's neck.", 0.2f, 0.01f, float.MaxValue);
            AddFloatingGeneticStatType("neckHeight", "Neck Slope", "", 10f, float.MinValue, float.MaxValue);
            AddFloatingGeneticStatType("neckRotation", "Neck Rotation", "", 0.1f, float.MinValue, float.MaxValue);
            

            AddBooleanGeneticStatType("hasTail", "Has Tail", "", 0.02f);
            AddFloatingGeneticStatType("tailLength", "Tail Length", "", 0.2f, 0.01f, float.MaxValue);
            AddFloatingGeneticStatType("tailThickness", "Tail Thickness", "", 0.3f, 0.01f, float.MaxValue);
            // Angles here are given in degrees and converted to radians: a 20° mutation rate
            // within −45° to 90°, roughly 0.349 and −0.785 to 1.571 radians.
            AddFloatingGeneticStatType("tailCurvature", "Tail Curvature", "", MathHelper.ToRadians(20), MathHelper.ToRadians(-45), MathHelper.ToRadians(90));



            AddMappedGeneticStatType("headType", "Head Type", "Type of head", 0.025f);

            AddFloatingGeneticStatType("headScale", "Head Scale", "", 0.04f, 0.01f, float.MaxValue);
            // Integer count from 0 to 4 with a mutation rate of one sixth.
            AddDiscreetGeneticStatType("numberOfFeatures", "Number of Facial Features", "", 1f / 6, 0, 4);
            AddMappedGeneticStatType("featureModelType", "Facial Feature Type", "", 1f / 25);
            AddMappedGeneticStatType("featureTextureType", "Facial Feature Texture", "", 1f / 25);
            // Integer position from 0 to 49.
            AddDiscreetGeneticStatType("featureLocation", "Facial Feature Location", "", 1f / 20, 0, 49);
            // Its floor is 0, not the 0.01 used by the other scale genes, so a feature scale can
            // reach exactly zero.
            AddFloatingGeneticStatType("featureScale", "Facial Feature Scale", "", 0.05f, 0f, float.MaxValue);
#endregion
            #region Personality
            // Each personality gene is bounded to 0 to 1 and carries three labels at 0.3, 0.7 and
            // float.MaxValue, listed in ascending order.
            AddFloatingGeneticStatType("gluttony", "Gluttony", "Increases the rate at which a creature gets hungry, making them more likely to seek food.", 0.1f, 0, 1, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Picky"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Gluttonous"),
            });

            AddFloatingGeneticStatType("sloth", "Laziness", "Sleepyness. Increases the rate at which a creature gets fatigued, making them more likely to fall unconsious.", 0.1f, 0, 1, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Insomniac"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Narcoleptic"),
            });

            AddFloatingGeneticStatType("wrath", "Aggression", "Increases the rate at which a creature gets angry, making them more likely to attack threats.", 0.1f, 0, 1, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Pacifistic"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Aggressive"),
            });

            AddFloatingGeneticStatType("cowardice", "Cowardice", "Self-preservation instinct. Increases the rate at which a creature gets scared, making them more likely to flee.", 0.1f, 0, 1, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Brave"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Fearful"),
            });

            // Its maximum is float.MaxValue rather than 1, so it can grow past the top label
            // threshold while the other personality genes stay capped at 1.
            AddFloatingGeneticStatType("sensitivity", "Climate Sensitivity", "Temperature Sensitivity. Increases the rate at which a creature becomes uncomfortable, making them more likely to migrate.", 0.1f, 0, float.MaxValue, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Ignores Temperature"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Climate Sensitive"),
            });

            // It mutates at 0.3, three times the 0.1 rate of the other personality genes.
            AddFloatingGeneticStatType("amorousness", "Amorousness", "Sex Drive. Increases the rate at which a creature becomes amorous, making them more likely to seek a mate", 0.3f, 0, 1, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Asexual"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Promiscuous"),
            });
            AddFloatingGeneticStatType("empathy", "Empathy", "Reduces the chance of a creature attempting to kill and eat a genetically similar creature.", 0.1f, 0, 1, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Sociopathic"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Caring"),
            });
            AddFloatingGeneticStatType("motivation", "Motivation", "Makes a creature more likely to seek high-risk, high-reward food sources over low-risk ones.", 0.1f, 0, 1, new List<FloatStringPair>{
                new FloatStringPair(0.3f, "Lazy"),
                new FloatStringPair(0.7f, ""),
                new FloatStringPair(float.MaxValue, "Motivated"),
            });
            #endregion



            #region Base Parameters
            // Basal stats take no mutation rate or bounds. Several of them share an external name,
            // such as "damage", "energyCost", "primaryStat" or "secondaryStat", while their own
            // names stay distinct, because only the own name is the key.
            AddBasalStatType("optimalTemperature", "Optimal Temperature", "The optimal external temperature for this creature's survival.", "idealTemperature");
            AddBasalStatType("armour", "Armour", "The amount of damage resistance this creature's skin provides.", "armour");

            AddBasalStatType("walkSpeedBase", "Walk Base Speed", "", "walkSpeed");
            AddBasalStatType("walkStaminaBase", "Walk Base stamina", "", "walkStamina");

            AddBasalStatType("runSpeedBase", "Run Base Speed", "", "runSpeed");
            AddBasalStatType("runStaminaBase", "Run Base stamina", "", "runStamina");

            AddBasalStatType("limbDamageBase", "Base damage", "", "damage");
            AddBasalStatType("limbEnergyCostBase", "Energy Cost Speed", "", "energyCost");

            // The limb-tip bases feed the tip terms of walkSpeed, runSpeed, walkStamina,
            // runStamina and childhoodCost through matching Phenotype limb members.
            AddBasalStatType("limbTipSpeedBase", "Tip Speed Base", "", "speed");
            AddBasalStatType("limbTipStaminaBase", "Tip Stamina Base", "", "stamina");
            AddBasalStatType("limbTipDamageBase", "Tip Damage Base", "", "damage");
            AddBasalStatType("limbTipEnergyCostBase", "Tip EnergyCost Base", "", "energyCost");

            // Head bases: the diet base is what the diet, vegeDiet and meatDiet formulas return or
            // transform, and the energy cost base is scaled by head size in childhoodCost.
            AddBasalStatType("biteDamageBase", "Head Type Damage Base", "The Base Bite Damage for this creature's type of head", "damage");
            AddBasalStatType("headEnergyCostBase", "Head Type Energy Cost Base", "The Base Energy Cost Level for this creature's type of head", "energyCost");
            AddBasalStatType("headEatRateBase", "Head Type Feeding Rate Base", "The Base Feeding Rate Level for this creature's type of head", "eatRate");
            AddBasalStatType("headDietBase", "Head Type Diet Base", "The Base Diet for this creature's type of head", "diet");
            AddBasalStatType("featureEnergyBaseCost", "Feature Energy Base Cost", "The Base Energy Cost of this Feature", "energyCost");
            AddBasalStatType("featureModelPrimaryBaseStat", "Feature Primary Base Stat", "", "primaryStat");
            AddBasalStatType("featureModelSecondaryBaseStat", "Feature Secondary Base Stat", "", "secondaryStat");
            // The printable names repeat those of the two model stats just above; only the keys
            // tell the model and texture stats apart.
            AddBasalStatType("featureTexturePrimaryBaseStat", "Feature Primary Base Stat", "", "primaryStat");
            AddBasalStatType("featureTextureSecondaryBaseStat", "Feature Secondary Base Stat", "", "secondaryStat");
            #endregion


            #region Copied from Left-over Tier1
            // Sums the seven body parts: torso, neck, head, tail and limbs 0, 1 and 2. It
            // therefore needs a BodyPlan with at least three limbs. Volume and surface area below
            // follow the same pattern.
            AddDerivedStatType("mass", "Mass", "", (BodyPlan bodyPlan) =>
            {
                return bodyPlan.Torso.Mass + bodyPlan.Neck.Mass + bodyPlan.Head.Mass + bodyPlan.Tail.Mass + bodyPlan.Limbs[0].Mass + bodyPlan.Limbs[1].Mass + bodyPlan.Limbs[2].Mass;
            });
            AddDerivedStatType("volume", "Volume", "", (BodyPlan bodyPlan) =>
            {
                return bodyPlan.Torso.Volume + bodyPlan.Neck.Volume + bodyPlan.Head.Volume + bodyPlan.Tail.Volume + bodyPlan.Limbs[0].Volume + bodyPlan.Limbs[1].Volume + bodyPlan.Limbs[2].Volume;
            });
            AddDerivedStatType("surfaceArea", "Surface Area", "", (BodyPlan bodyPlan) =>
            {
                return bodyPlan.Torso.SurfaceArea + bodyPlan.Neck.SurfaceArea + bodyPlan.Head.SurfaceArea + bodyPlan.Tail.SurfaceArea + bodyPlan.Limbs[0].SurfaceArea + bodyPlan.Limbs[1].SurfaceArea + bodyPlan.Limbs[2].SurfaceArea;
            });
            // Length, width and height pass the skeleton's measurements straight through,
            // unchanged.
            AddDerivedStatType("length", "Length", "", (BodyPlan bodyPlan) =>
            {
                return bodyPlan.SkeletalLength;
            });
            AddDerivedStatType("width", "Width", "", (BodyPlan bodyPlan) =>
            {
                return bodyPlan.SkeletalWidth;
            });
            AddDerivedStatType("height", "Height", "", (BodyPlan bodyPlan) =>
            {
                return bodyPlan.SkeletalHeight;
            });

            // Maps torso pitch into the range 0.5 to 2. A rotation of 0 gives 0.5, 45 gives 1.0
            // and 135 gives 2.0; any negative rotation is clamped to 0.5. The speed formulas
            // divide by this value and the stamina formulas multiply by it.
            AddDerivedStatType("bipedialAmount", "Bipedial Amount", "A measure of how bipedially oriented this creature is.", (Genome genome, BodyPlan bodyPlan) =>
            {
                return MathHelper.Clamp(bodyPlan.Torso.Rotation / 90 + 0.5f, 0.5f, 2);

            });

            // Label thresholds run from 30 to 350, then float.MaxValue, in ascending order.
            AddDerivedStatType("childhoodCost", "Growth Cost", "The total amount of energy it costs this creature to grow to adulthood.", 1, new List<FloatStringPair>{
                new FloatStringPair(30, "Barely Multicellular"), 

                new FloatStringPair(50, "Very Primitive"),
                new FloatStringPair(80, "Simple"),
                new FloatStringPair(120, "Moderate"),
                new FloatStringPair(180, "Complex"),
                new FloatStringPair(350, "Highly Specialised"),
                new FloatStringPair(float.MaxValue, "Rube Goldberg Organism"),
            }, (Genome genome, BodyPlan bodyplan, Phenotype phenotype) =>
            {
                // Worked example: with no neck, no tail, a head energy cost base of 2 and head
                // scale 1, cost is 2. Adding 1 gives 3. With no typed limbs and all three torso
                // widths at 1 it reaches 6, and size 1 leaves it at 6 before the class multiplier.
                float cost = 0;
                if (genome.Neck.HasNeck)
                    cost += genome.Neck.NeckLength + genome.Neck.NeckThickness;
                cost += phenotype.Head.EnergyCostBase * genome.Head.HeadScale;
                if (genome.Tail.HasTail)
                    cost += genome.Tail.TailLength + genome.Tail.TailThickness;

                // A flat 1 is added for every creature, whatever its genes.
                cost += 1;
                // A limb adds its tip cost only when TipType is non-zero, and adds its base cost
                // plus muscle widths, scaled by length, only when Type is non-zero.
                foreach (PheneticLimb limb in phenotype.Limbs)
                {
                    if (limb.Gene.TipType != 0)
                        cost += limb.TipEnergyCostBase * limb.Gene.TipScale;
                    if (limb.Gene.Type != 0)
                        cost += (limb.EnergyCostBase + limb.Gene.Tricep + limb.Gene.Bicep) * limb.Gene.Size;
                }
                cost += genome.Torso.ChestWidth + genome.Torso.StomachWidth + genome.Torso.HipWidth;
                // Scales by the mean of size and 1: size 1 leaves the cost unchanged, size 3
                // doubles it, and the minimum size 0.1 gives 0.55.
                cost *= (genome.GSize.Size + 1) / 2;
                return cost * Phenotype.childhoodCostMultiplier;
            });

            // Label thresholds rise from 0.1 to 3.5, then float.MaxValue.
            AddDerivedStatType("walkSpeed", "Walk Speed", "General Speed. Influenced by the creatures leg setup.", 1, new List<FloatStringPair>{
                new FloatStringPair(0.1f, "Effectively sessile"),
                new FloatStringPair(0.3f, "Really slow"), 
                new FloatStringPair(0.6f, "A bit slow"),
                new FloatStringPair(1.0f, "Decent"),
                new FloatStringPair(2.0f, "Pretty fast"),
                new FloatStringPair(3.5f, "Really fast"),
                new FloatStringPair(float.MaxValue, "Speed Demon"),
            }, (Genome genome, BodyPlan bodyPlan, Phenotype phenotype) =>
            {
                float speedValue = 3.5f;//Min speed when not dead.

                // Only the first three limbs are checked. A limb contributes only when it is a
                // leg, its Type is non-zero and its body-plan limb touches the ground.
                for (int i = 0; i < 3; i++)
                {
                    var limb = phenotype.Limbs[i];
                    if (limb.isLeg)
                        if (limb.Gene.Type != 0 && bodyPlan.Limbs[i].TouchesGround)
                        {
                            if (limb.Gene.TipType != 0)
                                speedValue += limb.TipSpeedBase * limb.Gene.TipScaleModifier * 0.15f;
                            // Thicker muscles slow the leg down, and longer legs speed it up. For
                            // example, a walk base of 2 with tricep 0.5 and bicep 0.5 gives 2 /
                            // 1.5 ≈ 1.33, and a size of 1.5 makes that 2.0.
                            speedValue += (limb.WalkSpeedBase / (limb.Gene.Tricep + limb.Gene.Bicep + 0.5f)) * limb.Gene.Size;
                        }
                }
                // Reads the already-held Value of windResistanceValue and bipedialAmount, so both
                // must be computed before this formula runs. A bipedialAmount of 2 halves the
                // speed.
                speedValue /= phenotype.windResistanceValue.Value;
                speedValue /= bodyPlan.bipedialAmount.Value;

                float massMod = 1;

                // Each grounded bone adds its mass × 0.001 × (1 − propulsion). A 500-mass bone
                // with propulsion 0 adds 0.5, so the speed is divided by 1.5; a propulsion of 1
                // adds nothing.
                foreach (var bone in bodyPlan.allBones)
                {
                    if (bone.groundContact)
                        massMod += bone.Mass*0.001f * (1-bone.PropulsionFactor);//Penalty for heavy things dragging on ground.
                }

                speedValue /= massMod;

                // Squashes any non-negative speed into the range 0 up to (but not including) 1.
                // For example, 1 becomes 1 − 1/1.6 = 0.375, and 3.5 becomes 1 − 1/3.1 ≈ 0.677.
                speedValue = -(1 / ((speedValue * 0.6f) + 1)) + 1;

                // Because the squashed value stays below 1, the result stays below twice
                // WorldOptions.SpeedModifier.
                return speedValue*WorldOptions.SpeedModifier*2;
                //In a nutshell: the heavier you are on the ground without extra points of contact, the slower you are.
                //Leg Length increases max speed, while girth decreases max speed.
            });

            // The same pipeline as walkSpeed, but with a starting value of 1.5 rather than 3.5,
            // the run speed base in place of the walk base, and a tip factor of 0.35 rather than
            // 0.15.
            AddDerivedStatType("runSpeed", "Run Speed", "Max Speed. Influenced by the creatures leg setup.", 1, new List<FloatStringPair>{
                new FloatStringPair(0.1f, "Effectively sessile"),
                new FloatStringPair(0.3f, "Really slow"), 
                new FloatStringPair(0.6f, "A bit slow"),
                new FloatStringPair(1.0f, "Decent"),
                new FloatStringPair(2.0f, "Pretty fast"),
                new FloatStringPair(3.5f, "Really fast"),
                new FloatStringPair(float.MaxValue, "Speed Demon"),
            }, (Genome genome, BodyPlan bodyPlan, Phenotype phenotype) =>
            {
                float speedValue = 1.5f;//Min speed when not dead.

                for (int i = 0; i < 3; i++)
                {
                    var limb = phenotype.Limbs[i];
                    if (limb.isLeg)
                        if (limb.Gene.Type != 0 && bodyPlan.Limbs[i].TouchesGround)
                        {
                            if (limb.Gene.TipType != 0)
                                speedValue += limb.TipSpeedBase * limb.Gene.TipScaleModifier * 0.35f;
                            speedValue += (limb.RunSpeedBase / (limb.Gene.Tricep + limb.Gene.Bicep + 0.5f)) * limb.Gene.Size;
                        }

                }
                speedValue /= phenotype.windResistanceValue.Value;
                speedValue /= bodyPlan.bipedialAmount.Value;

                float massMod = 1;

                foreach (var bone in bodyPlan.allBones)
                {
                    if (bone.groundContact)
                        massMod += bone.Mass*0.001f* (1 - bone.PropulsionFactor);//Penalty for heavy things dragging on ground.
                }

                speedValue /= massMod;

                speedValue = -(1 / ((speedValue * 0.6f) + 1)) + 1;

                return speedValue*WorldOptions.SpeedModifier*2;
                //In a nutshell: the heavier you are on the ground without extra points of contact, the slower you are.
                //Leg Length increases max speed, while girth decreases max speed.
            });

            // 0.2 plus 0.8 times the summed height × width of the three torso segments. With every
            // dimension at 1 this is 0.2 + 0.8 × 3 = 2.6.
            AddDerivedStatType("drag", "Drag", "Wind and water resistance. Slows a creature down.", (Genome genome, BodyPlan bodyPlan) =>
            {
                return 0.2f + ((genome.Torso.ChestHeight * genome.Torso.ChestWidth + genome.Torso.StomachHeight * genome.Torso.StomachWidth + genome.Torso.HipHeight * genome.Torso.HipWidth) * 0.8f);
            });

            // Label thresholds rise from 1 to 35, then float.MaxValue.
            AddDerivedStatType("walkStamina", "Walk Stamina", "Reduces the amount of energy this creature loses when walking.", 1, new List<FloatStringPair>{
                new FloatStringPair(1, "Rapidly Exhausted"), 
                new FloatStringPair(3.0f, "Minimal"),
                new FloatStringPair(6.0f, "Low"),
                new FloatStringPair(10.0f, "Reasonable"),
                new FloatStringPair(20.0f, "High"),
                new FloatStringPair(35.0f, "Cross-country"),
                new FloatStringPair(float.MaxValue, "Inexhaustible"),
            }, (Genome genome, BodyPlan bodyPlan, Phenotype phenotype) =>
            {
                // Starts at 0.5. Each grounded, typed leg then adds walk stamina base × (bicep +
                // tricep) × twice its length, and a typed tip adds half its tip stamina base × tip
                // scale.
                float stamValue =0.5f;

                bool isMovable = false;

                for (int i = 0; i < 3; i++)
                {
                    var limb = phenotype.Limbs[i];
                    if (limb.Gene.Type != 0)
                        if (limb.isLeg && bodyPlan.Limbs[i].TouchesGround)
                        {
                            isMovable = true;
                            stamValue += limb.WalkStaminaBase*(limb.Gene.Bicep+limb.Gene.Tricep)*(limb.Gene.Size*2);
                            if (limb.Gene.TipType != 0)
                                stamValue += limb.TipStaminaBase * limb.Gene.TipScale * 0.5f;
                        }
                }
                // When no leg qualifies, 0.6 is added to the 0.5 start, giving 1.1 before the
                // multipliers.
                if (!isMovable)
                    stamValue += 0.6f;
                // Unlike the speed formulas, this multiplies by bipedialAmount, so a more upright
                // torso raises stamina.
                stamValue *= bodyPlan.bipedialAmount.Value;
                stamValue *= WorldOptions.StaminaModifier;

                float massMod = 1;

                foreach (var bone in bodyPlan.allBones)
                {
                    if (bone.groundContact)
                        massMod += bone.Mass*0.001f * (1 - bone.PropulsionFactor);//Penalty for heavy things dragging on ground.
                }

                stamValue /= massMod;


                // The divisor is wind resistance × 0.4 + 0.2: a wind resistance of 1 divides by
                // 0.6, which raises the value, and 2 divides by 1.0.
                stamValue /= ((phenotype.windResistanceValue.Value*0.4f)+0.2f);
                

                return stamValue;
                
            });

            // Mirrors walkStamina with the run stamina base in place of the walk base.
            AddDerivedStatType("runStamina", "Run Stamina", "Reduces the amount of energy this creature loses when running.", 1, new List<FloatStringPair>{
                new FloatStringPair(1, "Rapidly Exhausted"), 
                new FloatStringPair(3.0f, "Minimal"),
                new FloatStringPair(6.0f, "Low"),
                new FloatStringPair(10.0f, "Reasonable"),
                new FloatStringPair(20.0f, "High"),
                new FloatStringPair(35.0f, "Cross-country"),
                new FloatStringPair(float.MaxValue, "Inexhaustible"),
            }, (Genome genome, BodyPlan bodyPlan, Phenotype phenotype) =>
            {
                float stamValue =0.5f;


                bool isMovable = false;

                for (int i = 0; i < 3; i++)
                {
                    var limb = phenotype.Limbs[i];
                    if (limb.Gene.Type != 0)
                        if (limb.isLeg && bodyPlan.Limbs[i].TouchesGround)
                        {
                            isMovable = true;
                            stamValue += limb.RunStaminaBase*(limb.Gene.Bicep+limb.Gene.Tricep)*(limb.Gene.Size*2);
                            if (limb.Gene.TipType != 0)
                                stamValue += limb.TipStaminaBase * limb.Gene.TipScale * 0.5f;
                        }
                }

                // Here a creature with no qualifying leg has its stamina set to exactly 0.6,
                // replacing the 0.5 start, before the multipliers and divisors run.
                if (!isMovable)
                    stamValue = 0.6f;
                stamValue *= bodyPlan.bipedialAmount.Value;
                stamValue *= WorldOptions.StaminaModifier;


                float massMod = 1;

                foreach (var bone in bodyPlan.allBones)
                {
                    if (bone.groundContact)
                        massMod += bone.Mass * 0.001f * (1 - bone.PropulsionFactor);//Penalty for heavy things dragging on ground.
                }

                stamValue /= massMod;


                stamValue /= ((phenotype.windResistanceValue.Value*0.4f)+0.2f);
                

                return stamValue;
                
            });

            // Label thresholds rise from 15 to 350, then float.MaxValue; the display multiplier is
            // 0.1.
            AddDerivedStatType("energyMax", "Energy Capacity", "Total amount of Energy this creature can store in it's body. Influenced by many factors, primarily torso volume.", 0.1f, new List<FloatStringPair>{
                new FloatStringPair(15, "Mayfly"), 
                
                new FloatStringPair(35, "Minimal"),
                new FloatStringPair(60, "Small Stomach"),
                new FloatStringPair(120, "Average Stomach"),
                new FloatStringPair(200, "Large Stomach"),
                new FloatStringPair(350, "Multiple Stomachs"),
                new FloatStringPair(float.MaxValue, "Ultracamel"),
            }, (Genome genome, BodyPlan bodyPlan, Phenotype phenotype) =>
            {
                float energyMaxValue = 200;

                // The stomach segment is weighted most heavily (250), then the hip (150) and the
                // chest (100). With all dimensions at 1 this gives 200 + 500 = 700.
                energyMaxValue += genome.Torso.ChestHeight * genome.Torso.ChestWidth * 100 + genome.Torso.StomachHeight * genome.Torso.StomachWidth * 250 + genome.Torso.HipHeight * genome.Torso.HipWidth * 150;
                // Scales linearly by size × 0.6: the 700 above becomes 420 at size 1 and 42 at the
                // minimum size of 0.1.
                energyMaxValue *= (genome.GSize.Size) * 0.6f;

                return energyMaxValue;
            });

            // Label thresholds rise from 10 to 300, then float.MaxValue.
            AddDerivedStatType("hPMax", "Health Capacity", "Total amount of health this creature can have. Influenced by many factors, primarily shoulder width.", 0.1f, new List<FloatStringPair>{
                new FloatStringPair(10, "Pathetic"), 
                new FloatStringPair(25, "Fragile"), 
                
                new FloatStringPair(40, "Delicate"), 
                new FloatStringPair(80, "Reasonable"),
                new FloatStringPair(170, "Robust"), 
                new FloatStringPair(300, "Tough"), 
                new FloatStringPair(float.MaxValue, "Practically Invulnerable"), 
            }, (Genome genome, BodyPlan bodyPlan, Phenotype phenotype) =>
            {
                float healthMaxValue = 150;

                // Only the segment widths count here, not the heights. Each of the three limbs'
                // bicep adds 30 on top of the widths.
                healthMaxValue += genome.Torso.ChestWidth * 90 + genome.Torso.StomachWidth * 70 + genome.Torso.HipWidth * 50;
                healthMaxValue += genome.Limbs[0].Bicep * 30;
                healthMaxValue += genome.Limbs[1].Bicep * 30;
                healthMaxValue += genome.Limbs[2].Bicep * 30;
                // Scales by adult size × 0.75 + 0.25. With all widths and biceps at 1, the total
                // is 150 + 210 + 90 = 450, and adult size 1 keeps it at 450, while adult size 0
                // cuts it to 112.5.
                healthMaxValue *= (phenotype.adultSize) * 0.75f + 0.25f;


                return healthMaxValue;
            });
            // Looks up the description by its key, so it must stay after the hPMax registration
            // above.
            derivedStatTypes["hPMax"].Multiplier = 0.1f;

            // The head's actual scale plus 1, multiplied by the class reach multiplier: a scale of
            // 1 gives twice that multiplier.
            AddDerivedStatType("reach", "Reach", "Determains how far a creature can reach (depricated - linked to head size)", (Genome genome, BodyPlan bodyPlan, Phenotype phenotype) =>
            {
                float reachValue = bodyPlan.Head.actualScale + 1;

                reachValue *= Phenotype.reachMultiplier;


                return reachValue;
            });





            // Label thresholds rise from 10 to 235, then float.MaxValue, with a display multiplier
            // of 0.1.
            AddDerivedStatType("attackDamage", "Attack Damage", "How much damage this creature is capable of inflicting on others", 0.1f, new List<FloatStringPair>{
                new FloatStringPair(10, "Adorable"),
                new FloatStringPair(20, "Harmless"),
                new FloatStringPair(40, "Mostly Harmless"),
                new FloatStringPair(80, "Dangerous When Cornered"),
                new FloatStringPair(160, "Dangerous"),
                new FloatStringPair(235, "Lethal"),
                new FloatStringPair(float.MaxValue, "Instagib"),

            }, (Phenotype phenotype) =>
            {
                // Adds the bite, three limb, tail and feature damage values already on the
                // phenotype, then scales the sum by WorldOptions.DamageModifier.
                return (phenotype.dMGBite + phenotype.dMGLimb1 + phenotype.dMGLimb2 + phenotype.dMGLimb3 + phenotype.dMGTail + phenotype.dmgFeatures) * WorldOptions.DamageModifier;
            });
            // Returns the head's diet base unchanged. Its labels split at −0.35 and 0.35, with
            // float.MaxValue last.
            AddDerivedStatType("diet", "Diet", "The creature's preferred diet. Negative values lean herbivorous, positive values carnivorous.", 1, new List<FloatStringPair>{
                new FloatStringPair(-0.35f, "Herbivore"),
                new FloatStringPair(0.35f, "Omnivore"),
                new FloatStringPair(float.MaxValue, "Carnivore"),
            }, (Phenotype phenotype) =>
            {
                return phenotype.Head.DietBase;
            });
            AddDerivedStatType("vegeDiet", "Vegetable Diet Efficiency", "", (Phenotype phenotype) =>
            {

                // A diet of −1 gives 1, 0 gives 0.5, and 1 gives 0. Anything at 1 or above is
                // clamped to 0 instead of going negative.
                return MathHelper.Max(-phenotype.Head.DietBase + 1, 0) / 2;

            });
            AddDerivedStatType("meatDiet", "Meat Diet Efficiency", "", (Phenotype phenotype) =>
            {
                // The mirror of vegeDiet: a diet of −1 gives 0, 0 gives 0.5, 1 gives 1 and 2 gives
                // 1.5. The two efficiencies always sum to 1 while the diet stays within −1 to 1.
                return MathHelper.Max(phenotype.Head.DietBase + 1, 0) / 2;
            });
            // A fixed fraction of lifespan, set by the class ratio, so a longer lifespan lengthens
            // childhood in proportion.
            AddDerivedStatType("childhoodLength", "Childhood Length", "Age at which this creature will grow from child to adult and become capable of reproduction.", (Phenotype phenotype) =>
            {

                return Phenotype.childhoodLengthRatio * phenotype.LifeSpan;

            });
            #endregion
            #region Updatable
            // The four updatable stats all use a 0.1 multiplier and carry no value descriptions.
            AddUpdatableStatType("currentHealth", "Health", "Health of this creature.", 0.1f, null);
            AddUpdatableStatType("currentEnergy", "Energy", "Energy of this creature.", 0.1f, null);
            AddUpdatableStatType("currentBiomass", "Biomass", "Current Meat Energy of this creature, should it die.", 0.1f, null);
            AddUpdatableStatType("currentPregnancy", "Pregnancy Energy", "Energy passed from this creature to the embryo growing inside it.", 0.1f, null);

            // Added through AddStatType, so these two appear only in AllStatTypes and in no typed
            // collection.
            AddStatType("maxBiomass", "Total Biomass", "Total Meat Energy that this creature has absorbed during it's lifetime.", 1, null);
            AddStatType("age", "Age", "Age of this creature.", 1, null);

            #endregion
        }
    }
}
