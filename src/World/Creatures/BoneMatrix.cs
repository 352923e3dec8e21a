/*
 * Scales a transform about its own position: the translation is moved to the origin, optionally
 * rotated into the matrix's own axes, scaled, then rotated and moved back.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public static class BoneMatrix
    {
        public static Matrix CreateLocalScale(Matrix matrix, Vector3 scaleVector, bool useQuat)
        {
            Vector3 scale;
            Quaternion rotQuat;
            Vector3 translation;
            matrix.Decompose(out scale, out rotQuat, out translation);

            Matrix mat = matrix;
            // Without this step, a translation of (5,0,0) scaled by (2,1,1) would end up at
            // (10,0,0) instead of staying at (5,0,0).
            mat *= Matrix.CreateTranslation(-translation);

            if (useQuat)
                mat = Matrix.Transform(mat, Quaternion.Inverse(rotQuat));

            mat *= Matrix.CreateScale(scaleVector);

            if (useQuat)
                mat = Matrix.Transform(mat, rotQuat);

            mat *= Matrix.CreateTranslation(translation);
            
            return mat;
        }
    }
}
