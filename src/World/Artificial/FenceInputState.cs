/*
 * Fence input states: idle, placing the first post, placing the second.
 */
using SpeciesALRE.UI;

namespace SpeciesALRE.World.Artificial
{
    public enum FenceInputState { None, PlacingFirstPost, PlacingSecondPost}
}
