using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.Instancing;
using SpeciesALRE.UI;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// The fences in the world: the player's barbed wire and the nursery's concrete walls. A new
    /// fence is placed with the mouse: BuildFence starts it, a click on the ground sets the first
    /// post, the second post follows the cursor until the next click, and Escape drops it. Only
    /// the player's fences are saved; the nursery builds its walls itself.
    /// </summary>
    public class FenceList
    {
        public List<Fence> Fences = new List<Fence>();

        /// <summary>
        /// Leaves room for the start and end posts in a fence's 200 posts.
        /// </summary>
        const float MaximumFenceLength = 198 * Fence.DISTANCE_BETWEEN_POSTS;

        FenceInputState inputState = FenceInputState.None;
        Fence fenceBeingPlaced;
        QuadTerrain placementTerrain;

        InstancedModel fencePostModel;
        Effect fenceShader;
        Texture2D barbedWireTexture, concreteTexture;

        public void LoadContent(ContentManager Content)
        {
            fencePostModel = Content.Load<InstancedModel>("Rover\\fencePost");
            fenceShader = Content.Load<Effect>("Rover\\fenceShader");
            barbedWireTexture = Content.Load<Texture2D>("Rover\\barbedWire");
            concreteTexture = Content.Load<Texture2D>("Rover\\concreteWall");
        }

        /// <summary>
        /// True when the straight path between the two points crosses any fence.
        /// </summary>
        public bool FenceBetween(Vector3 position1, Vector3 position2)
        {
            foreach (Fence fence in Fences)
                if (fence.IsBetween(position1, position2))
                    return true;
            return false;
        }

        /// <summary>
        /// Starts placing a new fence of the given type; one already being placed is dropped.
        /// </summary>
        public void BuildFence(GraphicsDevice device, QuadTerrain terrain, FenceType type)
        {
            placementTerrain = terrain;
            fenceBeingPlaced = new Fence(device, terrain, fencePostModel, type, false, false);
            inputState = FenceInputState.PlacingFirstPost;
        }

        /// <summary>
        /// Adds a finished fence from start to end (both on the ground), as the nursery does for
        /// its walls.
        /// </summary>
        public Fence AddFence(GraphicsDevice device, QuadTerrain terrain, FenceType type, Vector3 start, Vector3 end, bool snapToStart, bool snapToEnd)
        {
            Fence fence = new Fence(device, terrain, fencePostModel, type, snapToStart, snapToEnd);
            fence._position = start;
            fence.direction = end - start;
            fence.UpdatePlacement();
            Fences.Add(fence);
            return fence;
        }

        public void Update(KeyboardListener keyboard, GameMouse gMouse, Ray cursorRay, GameCamera cCamera)
        {
            if (inputState == FenceInputState.None)
                return;

            if (keyboard[Keys.Escape].BeingPressed)
            {
                fenceBeingPlaced = null;
                inputState = FenceInputState.None;
                return;
            }

            float? distance = placementTerrain.GetIntersection(cursorRay);
            if (distance == null)
                return;
            Vector3 groundPoint = cursorRay.Position + Vector3.Normalize(cursorRay.Direction) * (float)distance;

            // A fresh click on the world, not on the interface.
            bool clicked = gMouse.leftButtonDown && !gMouse.leftButtonWasDown && UIManager.ActiveFocus == null;

            if (inputState == FenceInputState.PlacingFirstPost)
            {
                // A stub of a fence shows the first post under the cursor.
                fenceBeingPlaced._position = groundPoint;
                fenceBeingPlaced.direction = Vector3.Forward;
                fenceBeingPlaced.UpdatePlacement();

                if (clicked)
                    inputState = FenceInputState.PlacingSecondPost;
            }
            else
            {
                Vector3 direction = groundPoint - fenceBeingPlaced._position;
                if (direction.Length() > MaximumFenceLength)
                    direction = Vector3.Normalize(direction) * MaximumFenceLength;
                // A fence of no length has no direction to stand in.
                if (direction.X == 0 && direction.Z == 0)
                    direction = Vector3.Forward;
                fenceBeingPlaced.direction = direction;
                fenceBeingPlaced.UpdatePlacement();

                if (clicked)
                {
                    Fences.Add(fenceBeingPlaced);
                    fenceBeingPlaced = null;
                    inputState = FenceInputState.None;
                }
            }
        }

        public void Draw(GraphicsDevice device, GameCamera cCamera, Vector3 sunlightVector)
        {
            fenceShader.Parameters["World"].SetValue(Matrix.Identity);
            fenceShader.Parameters["View"].SetValue(cCamera.ViewMatrix);
            fenceShader.Parameters["Projection"].SetValue(cCamera.ProjectionMatrix);

            foreach (Fence fence in Fences)
            {
                fenceShader.Parameters["xTexture"].SetValue(fence.Type == FenceType.Concrete ? concreteTexture : barbedWireTexture);
                fence.Draw(device, fenceShader, cCamera, sunlightVector, false);
            }

            if (fenceBeingPlaced != null)
            {
                fenceShader.Parameters["xTexture"].SetValue(fenceBeingPlaced.Type == FenceType.Concrete ? concreteTexture : barbedWireTexture);
                fenceBeingPlaced.Draw(device, fenceShader, cCamera, sunlightVector, true);
            }
        }

        /// <summary>
        /// Empties the list for a new world and drops any fence being placed.
        /// </summary>
        public void Clear()
        {
            Fences.Clear();
            fenceBeingPlaced = null;
            inputState = FenceInputState.None;
        }

        /// <summary>
        /// One "Fences" element holding the player's fences (Fence.Save); concrete fences are the
        /// nursery's walls, which are not saved.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Fences");
            foreach (Fence fence in Fences)
                if (fence.Type != FenceType.Concrete)
                    fence.Save(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Adds the saved fences as barbed wire (Fence.Save keeps neither type nor snapping). The
        /// list is not emptied first, so the walls of the nursery already built for this world stay.
        /// </summary>
        public void Load(XmlNode node, GraphicsDevice device, QuadTerrain terrain)
        {
            foreach (XmlNode fenceNode in node.ChildNodes)
            {
                Fence fence = new Fence(device, terrain, fencePostModel, FenceType.BarbedWire, false, false);
                fence.Load(fenceNode);
                Fences.Add(fence);
            }
        }
    }
}
