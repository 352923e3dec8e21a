// Stand-in for XNA 3.1 (ContentTypeReader, ContentTypeReader<T>): written from the game's calls; the base the game's own readers derive from, which the ContentManager runs.
namespace Microsoft.Xna.Framework.Content
{
    public abstract class ContentTypeReader
    {
        internal abstract object ReadAsset(ContentReader input, object existingInstance);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        internal override object ReadAsset(ContentReader input, object existingInstance)
        {
            return Read(input, existingInstance == null ? default(T) : (T)existingInstance);
        }

        protected abstract T Read(ContentReader input, T existingInstance);
    }
}
