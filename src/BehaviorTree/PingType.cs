using Microsoft.Xna.Framework;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// This enum gets paired with a PingSense, and defines the content of a Ping.
    /// </summary>
    public enum PingType { None, Hunting, Killing, FightingBack }
}
