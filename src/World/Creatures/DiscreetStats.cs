/*
 * Defines an integer genetic stat description, and an integer stat that takes its name texts,
 * multiplier and value labels from a shared StatDescription. A DiscreetStat is built from a
 * description and then given its number through Initialise, which also picks a label. The Value
 * property throws until then, but the GetValue and GetNameAndValue overloads read the stored
 * integer without that check.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Adds a mutation rate and an integer minimum and maximum to the base description; nothing in
    /// this class enforces that range.
    /// </summary>
    public class DiscreetGeneticStatDescription : StatDescription
    {
        float mutationRate;
        int maximum, minimum;
        
        public float MutationRate { get => mutationRate; set => mutationRate = value; }
        public int Maximum { get => maximum; set => maximum = value; }
        public int Minimum { get => minimum; set => minimum = value; }

        public DiscreetGeneticStatDescription(string name, string printableName, string description,
            float mutationRate, int minimum, int maximum, float multiplier) : base(name, printableName, description, multiplier)
        {
            this.mutationRate = mutationRate;
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public DiscreetGeneticStatDescription(string name, string printableName, string description,
            float mutationRate, int minimum, int maximum, float multiplier, List<FloatStringPair> valueDescriptions) : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.mutationRate = mutationRate;
            this.minimum = minimum;
            this.maximum = maximum;
        }
    }

    public class DiscreetStat : IStat 
    {
        StatDescription statDescription;
        public string Name { get => statDescription.Name; }
        public string PrintableName { get => statDescription.PrintableName; }
        public string Description { get => statDescription.Description; }

        int value;
        /// <summary>
        /// Throws StatNotInitialisedException until Initialise has run, and FloatValue reads
        /// through this property, so it throws too.
        /// </summary>
        public int Value { get
            {
                if (beenInitialised)
                    return value;
                else
                    throw new StatNotInitialisedException("Stat: " + Name + " has not been initialised.");                    
            }}
        public float FloatValue { get => Value; }
        public string valueDescription = ""; public string ValueDescription { get => valueDescription; }

        int duplicateIndex; public int DuplicateIndex { get => duplicateIndex; internal set => duplicateIndex = value; }

        private bool beenInitialised = false;

        float statMultiplier; public float StatMultiplier { get => statMultiplier; set => statMultiplier = value; }

        /// <summary>
        /// When the label search runs here, value is 0 and StatMultiplier still holds its default
        /// of 0, so the first pair with a Float of 0 or more is chosen; the multiplier is only
        /// copied from the description afterwards.
        /// </summary>
        public DiscreetStat(StatDescription statDescription)
        {
            this.statDescription = statDescription;
            value = 0;
            valueDescription = "";

            // Finding the value description
            if (statDescription.ValueDescriptions != null)
            {
                foreach (FloatStringPair fsP in statDescription.ValueDescriptions)
                    if (fsP.Float >= (value * StatMultiplier))
                    {
                        valueDescription = fsP.String;
                        break;
                    }
            }
            StatMultiplier = statDescription.Multiplier;
            beenInitialised = false;
        }

        /// <summary>
        /// Chooses the first pair in list order whose Float is at least the raw value, ignoring
        /// StatMultiplier; with pairs (2, "low") and (5, "high"), a value of 3 gives "high", and a
        /// value above every Float leaves the label empty.
        /// </summary>
        public virtual void Initialise(int value)
        {
            this.value = value;
            valueDescription = "";

            // Finding the value description
            if (statDescription.ValueDescriptions != null)
            {
                foreach (FloatStringPair fsP in statDescription.ValueDescriptions)
                    if (fsP.Float >= value)
                    {
                        valueDescription = fsP.String;
                        break;
                    }
            }
            beenInitialised = true;
        }

        public int GetValue() {
            return value;
        }

        /// <summary>
        /// Rounding and multiplier arguments have no effect here; the raw integer is returned as a
        /// float.
        /// </summary>
        public float GetValue(int roundingDecimals) {
            return (float)value;
        }

        public float GetValue(int roundingDecimals, float multiplier) {
            return (float)value;
        }

        public string GetNameAndValue() {
            return PrintableName + ": " + value;
        }

        /// <summary>
        /// Produces PrintableName, a colon and the raw value, such as "Speed: 4"; the arguments are
        /// unused.
        /// </summary>
        public string GetNameAndValue(int roundingDecimals) {
            return PrintableName + ": " + value;
        }

        public string GetNameAndValue(int roundingDecimals, float multiplier) {
            return PrintableName + ": " + value;
        }
    }
}
