/*
 * Describes a derived creature stat by pairing the base name, texts and multiplier with a formula
 * delegate in one of six shapes, named after tiers 1, 2, 3 and their combinations. Each of the
 * twelve constructors sends the text fields to the base class, six of them with a list of value
 * descriptions as well, and stores its formula in the field for that delegate type. When the
 * formula passed is not null, exactly one formula property is non-null, and that marks which shape
 * the description uses.
 */
using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    public class DerivedStatDescription : StatDescription
    {
        /// <summary>
        /// Only the field matching the constructor's delegate type is assigned; the other five keep
        /// these null initialisers.
        /// </summary>
        private Tier1CalculateDelegate tier1formula = null;
        private Tier2CalculateDelegate tier2formula = null;
        private Tier3CalculateDelegate tier3formula = null;
        private Tier12CalculateDelegate tier12formula = null;
        private Tier23CalculateDelegate tier23formula = null;
        private Tier123CalculateDelegate tier123formula = null;

        /// <summary>
        /// Each getter returns null unless its delegate type was the one passed to the constructor,
        /// and invoking a null delegate throws NullReferenceException.
        /// </summary>
        public Tier1CalculateDelegate Tier1Formula
        {
            get { return tier1formula; }
        }

        public Tier2CalculateDelegate Tier2Formula
        {
            get { return tier2formula; }
        }

        public Tier3CalculateDelegate Tier3Formula
        {
            get { return tier3formula; }
        }

        public Tier12CalculateDelegate Tier12Formula
        {
            get { return tier12formula; }
        }

        public Tier23CalculateDelegate Tier23Formula
        {
            get { return tier23formula; }
        }

        public Tier123CalculateDelegate Tier123Formula
        {
            get { return tier123formula; }
        }

        /// <summary>
        /// The compiler picks among these overloads by the static type of formula; this one fills
        /// only tier1formula.
        /// </summary>
        public DerivedStatDescription(string name, string printableName, string description, float multiplier, Tier1CalculateDelegate formula)
            : base(name, printableName, description, multiplier)
        {
            this.tier1formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, Tier2CalculateDelegate formula)
            : base(name, printableName, description, multiplier)
        {
            this.tier2formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, Tier3CalculateDelegate formula)
            : base(name, printableName, description, multiplier)
        {
            tier3formula = formula;
        }

        /// <summary>
        /// Combined-tier shapes are stored the same way, each in its own field rather than split
        /// into single-tier formulas.
        /// </summary>
        public DerivedStatDescription(string name, string printableName, string description, float multiplier, Tier12CalculateDelegate formula)
            : base(name, printableName, description, multiplier)
        {
            this.tier12formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, Tier23CalculateDelegate formula)
            : base(name, printableName, description, multiplier)
        {
            this.tier23formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, Tier123CalculateDelegate formula)
            : base(name, printableName, description, multiplier)
        {
            this.tier123formula = formula;
        }

        /// <summary>
        /// The same six delegate types again, now also forwarding valueDescriptions to the base
        /// constructor; the formula is stored exactly as above.
        /// </summary>
        public DerivedStatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier1CalculateDelegate formula)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.tier1formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier2CalculateDelegate formula)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.tier2formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier3CalculateDelegate formula)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.tier3formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier12CalculateDelegate formula)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.tier12formula = formula;
        }

        public DerivedStatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier23CalculateDelegate formula)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.tier23formula = formula;
        }

        /// <summary>
        /// Like its counterpart without value descriptions, this leaves every single-tier and
        /// two-tier field null.
        /// </summary>
        public DerivedStatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions, Tier123CalculateDelegate formula)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.tier123formula = formula;
        }
    }
}
