/*
 * Rover selection modes, task types and target modes, plus delegates that act on an Entity target
 * or return a bool about it.
 */
namespace SpeciesALRE.World.Artificial
{
    public enum RoverSelectionMode { Feed, Kill };
    public enum RoverTaskType { Feed, Kill, FeedAndHeal, FeedHealAndGrow, Irradiate };
    public enum TargetMode { High, Low }

    public delegate void RoverAction(Entity target);
    public delegate bool RoverInvalidate(Entity target);
}
