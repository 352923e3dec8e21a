/*
 * Holds a creature's level-of-detail value, which is its squared distance to the camera divided by
 * its actual size, plus a copy scaled by 0.000001.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Creatures
{
  public class LevelOfDetail {
    public float lodActual;
    public float scaledLOD = 0f;

    public LODLevel LODLevel {
      get;
      set;
    }

    public bool drawnAsSprite = false;


    public void SetScaledLOD() {
      scaledLOD = lodActual * 0.000001f;
    }

    internal void CalculateLODActual(Creature parent, GameCamera cCamera)
    {
      float distance2 = Vector3.DistanceSquared(parent._position, cCamera._position);
      // For example, a creature of size 2 that is 100 units away gets 10000 / 2 = 5000.
      lodActual = (1 / parent.Specimen.actualSize) * distance2;
    }
  }
}
