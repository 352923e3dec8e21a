// Stand-in for XNA 3.1 (PlaneIntersectionType): written from the game's calls; side of a plane a volume lies on.
namespace Microsoft.Xna.Framework
{
    public enum PlaneIntersectionType
    {
        Front,
        Back,
        Intersecting
    }
}
