/*
 * Rescales a matrix around its own position: with useQuat the scale follows the matrix's
 * decomposed rotation axes, otherwise the world axes, and the decomposed translation stays where
 * it was.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public static class TransformMatrix
    {
        public static Matrix CreateLocalScale(Matrix matrix, Vector3 scaleVector, bool useQuat)
        {
            Vector3 scale;
            Quaternion rotQuat;
            Vector3 translation;
            matrix.Decompose(out scale, out rotQuat, out translation);

            Matrix mat = matrix;
            mat *= Matrix.CreateTranslation(-translation);

            // Undoing the rotation first lets scaleVector act along local axes, and the later
            // Transform restores the orientation.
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
