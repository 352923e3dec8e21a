// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Storage): written from the game's calls; the game only imports the namespace, so it holds one empty type.
namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
    }
}
