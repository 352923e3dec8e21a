// Stand-in for XNA 3.1 (SoundState): written from the game's calls; whether a sound instance plays.
namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState
    {
        Playing,
        Paused,
        Stopped,
    }
}
