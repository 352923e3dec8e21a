using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// The metadata shared by every stat of one kind: its key, the names shown to the player, the
    /// multiplier applied when the value is displayed, and optional value-to-label thresholds.
    /// Name is the key in StatData's collections.
    /// </summary>
    public class StatDescription
    {
        string name;
        string printableName;
        string description;
        float multiplier;
        List<FloatStringPair> valueDescriptions;

        public string Name { get { return name; } }
        public string PrintableName { get { return printableName; } }
        public string Description { get { return description; } }

        /// <summary>
        /// Display scale: the shown value and the label thresholds use the value times this.
        /// </summary>
        public float Multiplier { get { return multiplier; } set { multiplier = value; } }

        /// <summary>
        /// Ascending thresholds, or null when the stat has no labels.
        /// </summary>
        public List<FloatStringPair> ValueDescriptions { get { return valueDescriptions; } }

        public StatDescription(string name, string printableName, string description, float multiplier)
            : this(name, printableName, description, multiplier, null)
        {
        }

        public StatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions)
        {
            this.name = name;
            this.printableName = printableName;
            this.description = description;
            this.multiplier = multiplier;
            this.valueDescriptions = valueDescriptions;
        }
    }
}
