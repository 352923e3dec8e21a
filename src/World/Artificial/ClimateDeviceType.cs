using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// The type of artificial climate device.
    /// </summary>
    public enum ClimateDeviceType { Temperature, Fertility }
}
