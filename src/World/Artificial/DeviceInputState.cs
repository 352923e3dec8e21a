/*
 * Device input is either idle (None) or in Placing mode.
 */
using SpeciesALRE.UI;

namespace SpeciesALRE.World.Artificial
{
    public enum DeviceInputState { None, Placing }
}
