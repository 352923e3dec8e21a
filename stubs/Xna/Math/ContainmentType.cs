// Stand-in for XNA 3.1 (ContainmentType): written from the game's calls; how far one volume holds another.
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }
}
