using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Enum defining the blending methods of images. None will perform no blending, Add will add the back buffer onto itself, 
    /// and NoAlpha will assume no transparancy.
    /// </summary>
    public enum ImageBlendType
    {
        /// <summary>
        /// None is the first member, so it is also the default value.
        /// </summary>
        None, Add, NoAlpha
    }
}
