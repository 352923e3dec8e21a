/*
 * Two-dimensional shapes that expose a read-only area and perimeter.
 */
namespace SpeciesALRE.World.Creatures
{
    public interface Shape2D
    {
        float Area { get; }
        float Perimeter { get; }
    }
}
