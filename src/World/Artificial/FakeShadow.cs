namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// A rover's shadow: a dark blob drawn under it with the shared shadow model
    /// (Rover.DefaultShadow, the creatures' shadow) rather than cast by a light. The rover keeps
    /// one; nothing is kept in it yet.
    /// </summary>
    public class FakeShadow
    {
    }
}
