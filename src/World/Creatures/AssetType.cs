using System.Collections.Generic;
using System.Linq;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Contains constants for each type of asset, to differentiate one texture from another in the Dictionary.
    /// </summary>
    public enum AssetType { Texture2D, Model, StaticBodyModel, SkinnedBodyModel, InstancedModel }
}
