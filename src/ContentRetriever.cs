/*
 * Declares an empty class whose constructor does nothing and which holds no state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SpeciesALRE
{
    public class ContentRetriever
    {
        public ContentRetriever()
        {
        }
    }
}
