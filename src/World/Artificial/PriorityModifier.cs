/*
 * Bit flags that combine, so LowEnergy | Closer equals 3.
 */
using System;

using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Artificial
{
    [Flags]
    public enum PriorityModifier { None = 0, LowEnergy = 1, Closer = 2, }
}
