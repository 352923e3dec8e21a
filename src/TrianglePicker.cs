using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE
{
    /// <summary>
    /// Turns the mouse position into a ray into the scene, for picking.
    /// </summary>
    public static class TrianglePicker
    {
        public static Ray CalculateCursorRay(Viewport viewport, Matrix projection, Matrix view, Vector2 mousePosition)
        {
            Vector3 nearPoint = viewport.Unproject(new Vector3(mousePosition, 0f), projection, view, Matrix.Identity);
            Vector3 farPoint = viewport.Unproject(new Vector3(mousePosition, 1f), projection, view, Matrix.Identity);
            return new Ray(nearPoint, Vector3.Normalize(farPoint - nearPoint));
        }
    }
}
