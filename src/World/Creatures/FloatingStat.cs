using System;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A plain float stat, the counterpart of DiscreetStat and BooleanStat, and the base of the
    /// other float stats (genetic, updatable, derived and basal). Unlike DiscreetStat, Value does
    /// not throw before Initialise and reads 0: pooled creatures that never lived are still saved
    /// and listed.
    /// </summary>
    public class FloatingStat : IStat
    {
        StatDescription statDescription;

        protected float value;

        public string Name { get { return statDescription.Name; } }
        public string PrintableName { get { return statDescription.PrintableName; } }
        public string Description { get { return statDescription.Description; } }

        public float Value { get { return value; } }
        public float FloatValue { get { return value; } }

        int duplicateIndex;
        public int DuplicateIndex { get { return duplicateIndex; } internal set { duplicateIndex = value; } }

        float statMultiplier;
        public float StatMultiplier { get { return statMultiplier; } set { statMultiplier = value; } }

        /// <summary>
        /// The label of the first threshold at or above the displayed value (value times
        /// StatMultiplier), or "" when there are no thresholds or none is high enough.
        /// </summary>
        public string ValueDescription
        {
            get
            {
                if (statDescription.ValueDescriptions != null)
                    foreach (FloatStringPair fsP in statDescription.ValueDescriptions)
                        if (fsP.Float >= value * statMultiplier)
                            return fsP.String;
                return "";
            }
        }

        public FloatingStat(StatDescription statDescription)
        {
            this.statDescription = statDescription;
            this.statMultiplier = statDescription.Multiplier;
        }

        public virtual void Initialise(float value)
        {
            this.value = value;
        }

        public void SetValue(float value)
        {
            this.value = value;
        }

        /// <summary>
        /// The raw value rounded; StatMultiplier is not applied (StatLabel multiplies by it).
        /// </summary>
        public float GetValue(int roundingDecimals)
        {
            return (float)Math.Round(value, roundingDecimals);
        }

        public float GetValue(int roundingDecimals, float multiplier)
        {
            return (float)Math.Round(value * multiplier, roundingDecimals);
        }

        public string GetNameAndValue(int roundingDecimals)
        {
            return PrintableName + ": " + GetValue(roundingDecimals, statMultiplier);
        }

        public string GetNameAndValue(int roundingDecimals, float multiplier)
        {
            return PrintableName + ": " + GetValue(roundingDecimals, multiplier);
        }
    }
}
