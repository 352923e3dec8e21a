/*
 * Base class holding effect parameter handles for the world, view and projection matrices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Creatures
{
    public class Node
    {
        internal EffectParameter effectParamWorld;
        internal EffectParameter effectParamView;
        internal EffectParameter effectParamProjection;
    }
}
