// Stand-in for XNA 3.1 (ContentReader): written from the game's calls; a BinaryReader over an asset's data that knows its ContentManager.
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        internal ContentReader(ContentManager contentManager, Stream input)
            : base(input)
        {
            ContentManager = contentManager;
        }

        public ContentManager ContentManager { get; private set; }
    }
}
