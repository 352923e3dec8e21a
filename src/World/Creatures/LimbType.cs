namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Named values of a limb's type, which is an index into CreatureData.importedLimbs and so is
    /// compared as an int. Type 0 is the empty entry, no limb; the other indices are the limb
    /// models in the body-part data, and the first of them is the standard leg.
    /// </summary>
    public static class LimbType
    {
        public const int None = 0;
        public const int LeggedType = 1;
    }
}
