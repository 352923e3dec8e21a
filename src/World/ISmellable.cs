/*
 * A smellable object only exposes a settable position vector.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World
{
    public interface ISmellable
    {
        Vector3 _position { get; set; }
    }
}
