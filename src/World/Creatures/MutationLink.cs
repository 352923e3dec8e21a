/*
 * A weighted link from a start index to an end index.
 */
namespace SpeciesALRE.World.Creatures
{
    public struct MutationLink
    {
        public int start;
        public int end;
        public float weight;
    }
}
