using Microsoft.Xna.Framework;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// This enum gets paired with a PingType, and defines the context in which a PingType becomes relevant.
    /// </summary>
    public enum PingSense { Smell, Sound, Sight, Touch }
}
