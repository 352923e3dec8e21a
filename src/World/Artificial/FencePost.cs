/*
 * A selectable post tied to its Fence, which sets its position. It offers a thin box 2 units wide
 * reaching 31 units up, a sphere spanning the full fence height, and a selection circle half that
 * sphere's radius.
 */
using Microsoft.Xna.Framework;
using SpeciesALRE.Instancing;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Artificial
{
    public class FencePost : Entity, ISelectable
    {
        Fence parent;

        public Fence Parent
        {
            get { return parent; }
            private set { parent = value; }
        }

        public FencePost(Fence parent)
        {
            Parent = parent;
        }

        public BoundingBox BoundingBox
        {
            get { return new BoundingBox(_position - Vector3.One, _position + Vector3.One + (Vector3.Up * 30)); }
        }

        public BoundingSphere BoundingSphere
        {
            get { return new BoundingSphere(_position + Vector3.Up * Fence.FENCE_HEIGHT * 0.5f, Fence.FENCE_HEIGHT * 0.5f); }
        }

        public float SelectionCircleSize
        {
            // With FENCE_HEIGHT at 90, the sphere radius is 45, so this is 22.5.
            get { return BoundingSphere.Radius * 0.5f; }
        }
    }
}
