using Microsoft.Xna.Framework;

namespace SpeciesALRE
{
    /// <summary>
    /// The camera's matrices, shared by reference: the camera rewrites them each frame and every
    /// drawable reads them from here. Fields rather than properties, so parts of a matrix (e.g.
    /// camRotMatrix.Forward) can be assigned in place.
    /// </summary>
    public class CameraMatrices
    {
        public Matrix viewMatrix = Matrix.Identity;
        public Matrix projectionMatrix = Matrix.Identity;
        /// <summary>
        /// The camera sets this to view times projection.
        /// </summary>
        public Matrix worldMatrix = Matrix.Identity;
        public Matrix camRotMatrix = Matrix.Identity;
    }
}
