using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// Scores a creature by the value of the statistic named TargetStatistic (a stat name as the
    /// rover panel lists them), read the way the stat highlight filter reads it. Every entity
    /// passed in must be a Creature, and the name must be one of its stats, or this throws.
    /// </summary>
    public class CreaturePrioritiser_Stat : CreaturePrioritiser
    {
        string targetStatistic = null;
        public string TargetStatistic { get { return targetStatistic; } set { targetStatistic = value; } }

        public override float GetOptimalityValue(Entity c)
        {
            Creature creature = (Creature)c;

            return creature.GetStat(targetStatistic).GetValue(5);
        }
    }
}
