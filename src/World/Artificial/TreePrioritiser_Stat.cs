using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// Scores a tree by one of its values, chosen by TreeStat; colours count 0..1 per channel. It
    /// is used with the tree overload of DeterminePriorityTarget, so every entity passed in must be
    /// a TreeObject, or the cast throws.
    /// </summary>
    public class TreePrioritiser_Stat : CreaturePrioritiser
    {
        TreeStat treeStat = TreeStat.energy;
        public TreeStat TreeStat { get { return treeStat; } set { treeStat = value; } }

        public override float GetOptimalityValue(Entity c)
        {
            TreeObject tree = (TreeObject)c;

            switch (treeStat)
            {
                case TreeStat.energy:
                    return tree.energy;
                case TreeStat.maxEnergy:
                    return tree.maxEnergy;
                case TreeStat.size:
                    return tree.size;
                case TreeStat.colour_Red:
                    return tree.colour.R / 255f;
                case TreeStat.colour_Green:
                    return tree.colour.G / 255f;
                default:
                    return tree.colour.B / 255f;
            }
        }
    }
}
