// Stand-in for XNA 3.1 (ButtonState): written from the game's calls; whether a mouse or pad button is down.
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed,
    }
}
