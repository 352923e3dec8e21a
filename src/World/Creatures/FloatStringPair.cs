namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// One value-to-label threshold of a stat description: a value at or below Float reads as
    /// String. Lists of these are kept in ascending order, and the first threshold that the value
    /// does not exceed gives the label.
    /// </summary>
    public struct FloatStringPair
    {
        float floatValue;
        string stringValue;

        public float Float { get { return floatValue; } }
        public string String { get { return stringValue; } }

        public FloatStringPair(float floatValue, string stringValue)
        {
            this.floatValue = floatValue;
            this.stringValue = stringValue;
        }
    }
}
