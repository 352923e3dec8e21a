using System.Linq;

namespace SpeciesALRE.Instancing
{
    /// <summary>
    /// Instancing technique to use when rendering these instances.
    /// </summary>
    public enum InstancingTechnique
    {
        /// <summary>
        /// Explicit zero keeps hardware instancing as the default value of an uninitialised field
        /// of this type.
        /// </summary>
        HardwareInstancing = 0, //SM4.0
        ShaderInstancing, //SM3.0 and up
        NoInstancing, //just to see how much this does for performance
        NoInstancingOrStateBatching //further down from just no instancing
    }
}
