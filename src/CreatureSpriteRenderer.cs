using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE
{
    /// <summary>
    /// Renders one creature into a square render target: the thumbnails and the large display
    /// sprite of the selected, average or nursery creature. The camera looks at the centre of the
    /// creature's body from CameraAngle and narrows its view until the body fills the square.
    /// </summary>
    public class CreatureSpriteRenderer
    {
        /// <summary>
        /// The camera's place relative to the creature's centre, in the creature's own frame (it
        /// faces -Z): its direction sets the view, its length the perspective. The UI moves it on a
        /// sphere of radius 300; this default is on that sphere, ahead, right and above.
        /// </summary>
        public Vector3 CameraAngle = new Vector3(200f, 100f, -200f);

        /// <summary>
        /// The body's radius is shown this much bigger, to leave a margin round it.
        /// </summary>
        const float Margin = 1.15f;

        GraphicsDevice device;
        RenderTarget2D renderTarget;
        CameraMatrices cameraMatrices = new CameraMatrices();

        public CreatureSpriteRenderer(GraphicsDevice device, ContentManager content, int size)
        {
            this.device = device;
            renderTarget = new RenderTarget2D(device, size, size, 1, SurfaceFormat.Color);
        }

        public Texture2D Draw(Creature creature)
        {
            return Draw(creature, true);
        }

        /// <summary>
        /// Poses the creature where it is and draws it. showHighlight keeps its highlight tint
        /// (selection, mutation) as in the world; without it (the species average, which is not in
        /// the world) it is drawn in its own colours. The texture returned is the render target's,
        /// so it holds the latest creature drawn.
        /// </summary>
        public Texture2D Draw(Creature creature, bool showHighlight)
        {
            BodyPlan bodyPlan = creature.BodyPlan;
            bodyPlan.CalculateCreatureWorldMatrix(creature, false);

            Vector3 centre = Vector3.Transform(bodyPlan.Center, bodyPlan.creatureWorldMatrix);
            float radius = (Vector3.Transform(bodyPlan.LocalBoundingBox.Max, bodyPlan.creatureWorldMatrix) - Vector3.Transform(bodyPlan.LocalBoundingBox.Min, bodyPlan.creatureWorldMatrix)).Length() * 0.5f;

            Vector3 cameraOffset = CameraAngle;
            if (cameraOffset.LengthSquared() == 0)
                cameraOffset = Vector3.UnitZ;
            Vector3 cameraPosition = centre + Vector3.TransformNormal(cameraOffset, bodyPlan.orientation);
            float distance = cameraOffset.Length();
            // The view angle that just holds a sphere of the body's radius at this distance.
            float fieldOfView = 2f * (float)Math.Asin(MathHelper.Clamp(radius * Margin / Math.Max(distance, radius * Margin), 0.01f, 1f));

            cameraMatrices.viewMatrix = Matrix.CreateLookAt(cameraPosition, centre, Vector3.Up);
            cameraMatrices.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.Clamp(fieldOfView, 0.01f, MathHelper.Pi - 0.01f), 1f, Math.Max(distance - radius * 2f, 0.1f), distance + radius * 2f);
            cameraMatrices.worldMatrix = cameraMatrices.viewMatrix * cameraMatrices.projectionMatrix;

            creature.PrepareDraw(cameraPosition, creature._position.Y, 0f, 0f, false);

            device.SetRenderTarget(0, renderTarget);
            device.Clear(new Color(Color.Black, 0f));
            bodyPlan.DrawWithoutStateBatching(device, cameraMatrices, showHighlight ? creature.highlightTint.FinalTint : Vector3.Zero);
            device.SetRenderTarget(0, null);

            return renderTarget.GetTexture();
        }
    }
}
