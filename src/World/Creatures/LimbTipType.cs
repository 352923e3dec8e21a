namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Named values of a limb tip's type, an index into CreatureData.importedLimbTips compared as an
    /// int. Type 0 is the empty entry: the limb ends without a hand or foot.
    /// </summary>
    public static class LimbTipType
    {
        public const int None = 0;
    }
}
