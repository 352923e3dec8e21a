namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Element of CorpseList's fixed array. The list only allocates its slots (AddCorpse records
    /// nothing yet), so a corpse has no members: the dead creature itself stays in the world as
    /// the edible that scavengers eat until it has decayed.
    /// </summary>
    public class Corpse
    {
    }
}
