/*
 * Selectable objects supply a selection circle size and a bounding sphere.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World
{
    public interface ISelectable
    {
        float SelectionCircleSize { get; }
        BoundingSphere BoundingSphere { get; }
    }
}
