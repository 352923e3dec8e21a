/*
 * A placeable fence entity: a start position and a direction vector become evenly spaced posts
 * resting on the terrain, drawn as instanced post models joined by either flat barbed-wire quads
 * or thick concrete panels. UpdatePlacement must run after _position or direction changes; it
 * fills the posts and sets a flag that makes the next Draw rebuild the post transforms and the
 * vertex buffer. IsBetween tests whether a segment crosses the fence on the XZ plane, and Save and
 * Load round-trip the position and direction through XML.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Instancing;
using System.Xml;

/// @cond SUPPRESS

namespace SpeciesALRE.World.Artificial
{
    public class Fence : Entity, ISaveLoadable
    {
        /// <summary>
        /// Spacing target in world units: UpdatePlacement splits the direction into equal gaps that
        /// are always shorter than this, e.g. a length of 450 gives three gaps of 150.
        /// </summary>
        public const float DISTANCE_BETWEEN_POSTS = 200;
        /// <summary>
        /// Panels rise this far above each post, and concrete panels also reach this far below each
        /// post so they meet sloping ground.
        /// </summary>
        public const float FENCE_HEIGHT = 90;
        /// <summary>
        /// Barbed-wire texture coordinates run from 0 to 3 across and up each segment, repeating
        /// the texture three times in each direction.
        /// </summary>
        public const float UV_MULTIPLIER = 3;
        public FenceType Type = FenceType.Concrete;

        public FencePost[] Posts
        {
            get { return posts; }
        }

        InstancedModel fencePostModel;
        /// <summary>
        /// Vector from the first post to the last; its length decides how many posts are placed.
        /// </summary>
        public Vector3 direction;
        public Matrix worldMatrix;
        /// <summary>
        /// Set by UpdatePlacement; Draw rebuilds the post transforms and vertex buffer only while
        /// it is true, then clears it.
        /// </summary>
        private bool placementUpdated = false;

        /// <summary>
        /// Both counts are set to the number of posts placed; the segment loops in Draw run one
        /// time fewer.
        /// </summary>
        private int numberOfPosts = 0;
        private int numberOfFenceSegments = 0;

        /// <summary>
        /// Barbed wire needs one quad (6 vertices) per section; concrete needs 18 for a front face,
        /// a back face and a top strip.
        /// </summary>
        int vertsPerFenceSection = 6;

        /// <summary>
        /// Fixed at 200 entries; UpdatePlacement writes indices up to its post count, so the
        /// direction must stay under 39,800 units for that count to stay at most 199.
        /// </summary>
        FencePost[] posts;
        /// <summary>
        /// Per-instance colour and matrix for the post model, one entry per drawn post.
        /// </summary>
        InstancedVertex[] postTransforms;

        VertexPositionNormalTexture[] triangleList;
        DynamicVertexBuffer triangleVertexBuffer;
        VertexDeclaration triangleVertexDeclaration;
        
        /// <summary>
        /// Tint from the previous Draw, compared each frame to decide whether to recolour the
        /// posts.
        /// </summary>
        Vector3 oldHighlightTint;

        QuadTerrain terrain;

        public Vector3 HighlightTint { get; set; }
        /// <summary>
        /// When set, the first (or last) post is left out of post drawing, and IsBetween extends
        /// the fence 30 units past that end.
        /// </summary>
        public bool SnapToStart { get; set; }
        public bool SnapToEnd { get; set; }

        public Fence(GraphicsDevice device, QuadTerrain terrain, InstancedModel fencePostModel, FenceType Type, bool snapToStart, bool snapToEnd)
        {
            // Placement reads ground heights from the terrain, so it has to exist before any post
            // is positioned.
            if (terrain == null)
                throw new NullReferenceException(
                        "Object Reference not set to an instance of an object: terrain cannot be null.");

            this.terrain = terrain;
            this.Type = Type;


            if (Type == FenceType.BarbedWire)
                vertsPerFenceSection = 6;
            else
                vertsPerFenceSection = 18;

            SnapToStart = snapToStart;
            SnapToEnd = snapToEnd;

            // Every post gets a random yaw between 0 and π; concrete fences overwrite it with the
            // fence heading in UpdatePlacement, while barbed wire keeps it.
            posts = new FencePost[200];
            
            for (int i = 0; i < 200; ++i)
            {
                posts[i] = new FencePost(this);
                posts[i]._rotation = GameRandom.NextFloat() * MathHelper.Pi;
            }

            postTransforms = new InstancedVertex[200];

            this.fencePostModel = fencePostModel;
            

            // Sized for 200 sections of the chosen vertex count, matching the post capacity, so
            // every triangleList that Draw builds fits.
            triangleVertexBuffer = new DynamicVertexBuffer(device, VertexPositionNormalTexture.SizeInBytes * 200 * vertsPerFenceSection, BufferUsage.WriteOnly);
            triangleVertexDeclaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
        }

        public void UpdatePlacement()
        {
            // The first post keeps the origin's height as given; every later post is dropped onto
            // the terrain.
            posts[0]._position = _position;
            // Example: a length of 450 gives 450 / 200 = 2.25, truncated to 2, plus 1 = 3;
            // interior posts go at 1/3 and 2/3 and the final post at index 3, four posts in all.
            // Below 200 units only the two end posts are placed.
            int postCount = (int)(direction.Length() / DISTANCE_BETWEEN_POSTS) + 1;

            for (int i = 1; i < postCount; ++i)
            {
                Vector3 position = _position + direction * ((float)i / (float)postCount);

                position = new Vector3(position.X, terrain.getHeight(position.X, position.Z), position.Z);

                posts[i]._position = position;
            }

            Vector3 finalPostPosition = _position + direction;
            finalPostPosition = new Vector3(finalPostPosition.X, terrain.getHeight(finalPostPosition.X, finalPostPosition.Z), finalPostPosition.Z);
            posts[postCount]._position = finalPostPosition;

            // Both are postCount + 1, the number of posts just written.
            numberOfFenceSegments = postCount + 1;
            numberOfPosts = numberOfFenceSegments;

            worldMatrix = Matrix.CreateWorld(_position, direction, Vector3.Up);

            // Concrete posts all turn to the fence heading, the yaw about Y given by Atan2 of the
            // X and Z components.
            if (Type == FenceType.Concrete)
                foreach (FencePost post in posts)
                    post._rotation = (float)Math.Atan2(direction.X, direction.Z);

            placementUpdated = true;
        }

        /// <summary>
        /// Tests whether the segment from position1 to position2 crosses the fence on the XZ plane,
        /// ignoring height, by solving position1 + b·i = c + d·j and requiring both i and j to lie
        /// in 0..1.
        /// </summary>
        public bool IsBetween(Vector3 position1, Vector3 position2)
        {
            Vector3 a = position1;
            Vector3 b = position2 - position1;
            Vector3 c = _position;
            Vector3 d = direction;
            Vector3 offsetDirection = Vector3.Normalize(direction) * 30;

            // Each snapped end pushes the fence 30 units past that end; start snapping moves the
            // origin back and lengthens d by the same amount, so the far end stays put.
            if (SnapToStart)
            {
                c -= offsetDirection;
                d += offsetDirection;
            }

            if (SnapToEnd)
            {
                d += offsetDirection;
            }
            

            // Parallel or collinear segments make the denominator zero, so i is infinite or NaN,
            // both range checks fail and the method returns false. Example: fence origin (0,0,0)
            // with d (100,0,0), and a segment from (50,0,-10) with b (0,0,20), give i = -1000 /
            // -2000 = 0.5, then j = 50 / 100 = 0.5, so they cross.
            float i = (a.Z * d.X + d.Z * c.X - c.Z * d.X - d.Z * a.X) / (b.X * d.Z - b.Z * d.X);
            if (i >= 0 && i <= 1)
            {
                // Solved along the fence's larger axis, so a fence aligned with the Z axis (d.X
                // of 0) does not divide by zero.
                float j = Math.Abs(d.X) >= Math.Abs(d.Z) ? (a.X + b.X * i - c.X) / d.X : (a.Z + b.Z * i - c.Z) / d.Z;

                if (j >= 0 && j <= 1)
                {
                    return true;
                }
            }

            return false;
        }

        public void Draw(GraphicsDevice device, Effect fenceShader, GameCamera cCamera, Vector3 sunlightVector, bool temporaryPlacement)
        {
            // If the device dropped the buffer contents, the last built triangle list is uploaded
            // again.
            if (triangleVertexBuffer.IsContentLost)
            {
                triangleVertexBuffer.SetData(triangleList);
            }

            // Each snapped end removes one post from the instanced posts; e.g. four posts with
            // both snaps draw two instances, from posts[1] and posts[2].
            int verticesStart = (SnapToStart ? 1 : 0);
            int verticesEnd = (SnapToEnd ? 1 : 0);


            if (numberOfPosts > 0) // What if we only have one post? makes no sense but might happen.
            {
                

                // Update the vertexbuffer only when the fence object has seen changes.
                // Otherwise use the old vertexbuffer.
                if (placementUpdated)
                {
                    for (int i = 0; i < numberOfPosts - verticesStart - verticesEnd; ++i)
                    {

                        // Default post colour; every rebuild writes it over any highlight tint,
                        // and the tint only returns when HighlightTint next changes.
                        postTransforms[i].Colour = new Vector4(0.8f, 0.65f, 0.6f, 1.0f);
                        postTransforms[i].Matrix = Matrix.CreateScale(0.75f) * Matrix.CreateRotationY(posts[i + verticesStart]._rotation) * Matrix.CreateTranslation(posts[i + verticesStart]._position);
                    }

                    
                    if (Type == FenceType.BarbedWire)
                    {
                        // One quad per gap from post i to post i + 1, from the ground to
                        // FENCE_HEIGHT; the array holds one more section than the loop fills, and
                        // those trailing vertices keep their default values at the origin.
                        triangleList = new VertexPositionNormalTexture[numberOfFenceSegments * vertsPerFenceSection];

                        for (int i = 0; i < numberOfFenceSegments - 1; ++i)
                        {
                            triangleList[i * 6] = new VertexPositionNormalTexture(posts[i]._position, Vector3.One, Vector2.Zero);
                            triangleList[i * 6 + 1] = new VertexPositionNormalTexture(posts[i + 1]._position, Vector3.One, Vector2.UnitX * UV_MULTIPLIER);
                            triangleList[i * 6 + 2] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * FENCE_HEIGHT, Vector3.One, Vector2.One * UV_MULTIPLIER);
                            triangleList[i * 6 + 3] = new VertexPositionNormalTexture(posts[i]._position, Vector3.One, Vector2.Zero);
                            triangleList[i * 6 + 4] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * FENCE_HEIGHT, Vector3.One, Vector2.One * UV_MULTIPLIER);
                            triangleList[i * 6 + 5] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Up * FENCE_HEIGHT, Vector3.One, Vector2.UnitY * UV_MULTIPLIER);
                        }
                    }
                    else
                    {
                        triangleList = new VertexPositionNormalTexture[numberOfFenceSegments * vertsPerFenceSection];

                        for (int i = 0; i < numberOfFenceSegments - 1; ++i)
                        {
                            // A horizontal vector across the fence, scaled to 2, so the front and
                            // back faces sit 4 units apart.
                            Vector3 normal = Vector3.Cross(Vector3.Up, posts[i]._position - posts[i + 1]._position);
                            normal.Normalize();
                            normal *= 2;

                            Vector3 normal2 = -normal;

                            // highest is the lower of the two post tops, and left and right are
                            // the heights above each post that reach it, which keeps the top edge
                            // level. Example: posts at Y 10 and 30 have tops at 100 and 120, so
                            // highest is 100, left is 90 and right is 70.
                            float highest = Math.Min((posts[i + 1]._position + Vector3.Up * FENCE_HEIGHT).Y,
                                                     (posts[i]._position + Vector3.Up * FENCE_HEIGHT).Y);
                            float left = highest - (posts[i]._position + Vector3.Up * FENCE_HEIGHT).Y + FENCE_HEIGHT;
                            float right = highest - (posts[i + 1]._position + Vector3.Up * FENCE_HEIGHT).Y + FENCE_HEIGHT;

                            float textureMultiply = 0.6f;

                            // Vertices 0 to 5 form the front face, 6 to 11 the back face offset by
                            // normal2, and 12 to 17 the upward-facing strip joining their top
                            // edges; texture coordinates span 0 to 0.6.
                            triangleList[i * vertsPerFenceSection + 0] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Down * FENCE_HEIGHT + normal, normal, Vector2.Zero * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 1] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Down * FENCE_HEIGHT + normal, normal, Vector2.UnitX * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 2] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * right + normal, normal, Vector2.One * textureMultiply);

                            triangleList[i * vertsPerFenceSection + 3] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Down * FENCE_HEIGHT + normal, normal, Vector2.Zero * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 4] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * right + normal, normal, Vector2.One * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 5] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Up * left + normal, normal, Vector2.UnitY * textureMultiply);

                            triangleList[i * vertsPerFenceSection + 6] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Down * FENCE_HEIGHT + normal2, normal2, Vector2.Zero * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 7] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Down * FENCE_HEIGHT + normal2, normal2, Vector2.UnitX * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 8] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * right + normal2, normal2, Vector2.One * textureMultiply);

                            triangleList[i * vertsPerFenceSection + 9] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Down * FENCE_HEIGHT + normal2, normal2, Vector2.Zero * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 10] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * right + normal2, normal2, Vector2.One * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 11] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Up * left + normal2, normal2, Vector2.UnitY * textureMultiply);

                            triangleList[i * vertsPerFenceSection + 12] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * right + normal, Vector3.Up, Vector2.Zero * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 13] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Up * left + normal, Vector3.Up, Vector2.UnitX * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 14] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * right + normal2, Vector3.Up, Vector2.One * textureMultiply);

                            triangleList[i * vertsPerFenceSection + 15] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Up * left + normal, Vector3.Up, Vector2.Zero * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 16] = new VertexPositionNormalTexture(posts[i + 1]._position + Vector3.Up * right + normal2, Vector3.Up, Vector2.One * textureMultiply);
                            triangleList[i * vertsPerFenceSection + 17] = new VertexPositionNormalTexture(posts[i]._position + Vector3.Up * left + normal2, Vector3.Up, Vector2.UnitY * textureMultiply);
                        }
                    }

                    // Uploads the rebuilt list; the flag is cleared afterwards so later frames
                    // reuse the buffer.
                    triangleVertexBuffer.SetData(triangleList);

                    placementUpdated = false;
                }

                // If the tint value is changed -> everything needs to change.
                if (oldHighlightTint != HighlightTint)
                {
                    // Tints all 200 instance entries, not only the drawn ones.
                    for (int i = 0; i < postTransforms.Length; ++i)
                    {
                        postTransforms[i].Colour = new Vector4(HighlightTint, 1.0f);
                    }

                    triangleVertexBuffer.SetData(triangleList);
                }

                // Post instances are drawn only when at least one post remains after snapped ends
                // are excluded.
                if (numberOfPosts - verticesStart - verticesEnd > 0)
                    fencePostModel.DrawInstances(postTransforms, // Not pretty way to exclude the start/end position.
                                                 numberOfPosts - verticesStart - verticesEnd,
                                                 cCamera.ViewMatrix, cCamera.ProjectionMatrix,
                                                 terrain.visionDisplayParameters, terrain.highlightCircle,
                                                 10f);

                device.VertexDeclaration = triangleVertexDeclaration;
                device.Vertices[0].SetSource(triangleVertexBuffer, 0, VertexPositionNormalTexture.SizeInBytes);

                // Culling is off so each panel shows from both sides, and the alpha test discards
                // pixels whose alpha is 20 or less out of 255.
                device.RenderState.CullMode = CullMode.None;
                device.RenderState.AlphaTestEnable = true;
                device.RenderState.AlphaFunction = CompareFunction.Greater;
                device.RenderState.ReferenceAlpha = 20;
                {
                    fenceShader.Parameters["highlightTint"].SetValue(HighlightTint);
                    fenceShader.Begin();

                    foreach (EffectPass pass in fenceShader.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        // The primitive count covers every allocated section; e.g. a concrete
                        // fence with four posts has 4 × 18 = 72 vertices, drawn as 24 triangles.
                        device.DrawPrimitives(PrimitiveType.TriangleList, 0, triangleList.Length / 3);

                        pass.End();
                    }
                    fenceShader.End();
                }

                // Restores counter-clockwise culling for later draws.
                device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

                // Stored last, so the next Draw recolours only if the tint changes again.
                oldHighlightTint = HighlightTint;
            }
            
        }

        /// <summary>
        /// Only the origin and the direction are written; Load rebuilds the posts from them.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Fence");

            writer.WriteAttribute("Position", _position);
            writer.WriteAttribute("Direction", direction);

            writer.WriteEndElement();
        }

        public void Load(XmlNode node)
        {
            _position = node.Attributes["Position"].ValueToVector3();
            direction = node.Attributes["Direction"].ValueToVector3();

            // Recomputes the posts from the loaded values so the next Draw rebuilds the geometry.
            UpdatePlacement();
            placementUpdated = true;
        }
    }
}
/// @endcond
