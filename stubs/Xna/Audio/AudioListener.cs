// Stand-in for XNA 3.1 (AudioListener): written from the game's calls; only the type is named, nothing is heard.
namespace Microsoft.Xna.Framework.Audio
{
    public class AudioListener
    {
    }
}
