using Microsoft.Xna.Framework;

namespace SpeciesALRE.World
{
    /// <summary>
    /// Something that makes sound: a creature perceives it when it is within the creature's
    /// hearing range. Follows ISmellable, with a settable position.
    /// </summary>
    public interface IAudible
    {
        Vector3 _position { get; set; }
    }
}
