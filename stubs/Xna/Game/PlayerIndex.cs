// Stand-in for XNA 3.1 (PlayerIndex): written from the game's calls; the four controller slots.
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four,
    }
}
