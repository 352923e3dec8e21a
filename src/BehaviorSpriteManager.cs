/*
 * Collects one screen-space marker per visible creature each frame and draws them with a texture
 * for each BehaviorSprite value. Update projects a creature and appends its marker, and Draw
 * renders every marker gathered. Draw never empties the list, so Clear must run before each round
 * of Update calls or markers pile up.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE
{
    /// <summary>
    /// Shows each creature's current behaviour as a small sprite floating over its head.
    /// </summary>
    public class BehaviorSpriteManager
    {
        private Dictionary<BehaviorSprite, Texture2D> sprites = new Dictionary<BehaviorSprite, Texture2D>();
        /// <summary>
        /// Each entry packs screen X, Y, scale and opacity into one Vector4.
        /// </summary>
        private List<KeyValuePair<BehaviorSprite, Vector4>> boards = new List<KeyValuePair<BehaviorSprite, Vector4>>();

        public bool Visible = true;

        public BehaviorSpriteManager(ContentManager content)
        {
            foreach (BehaviorSprite sprite in Enum.GetValues(typeof(BehaviorSprite)))
                sprites.Add(sprite, content.Load<Texture2D>(@"UI\BehaviorSprites\" + sprite));
        }

        public void Clear()
        {
            boards.Clear();
        }

        /// <summary>
        /// Places the creature's sprite one bounding radius above it, shrinking with depth.
        /// </summary>
        public void Update(GraphicsDevice graphicsDevice, World.World world, Creature creature)
        {
            if (!Visible || creature.CurrentPictureBoardOpacity <= 0) return;
            Vector3 projection = graphicsDevice.Viewport.Project(creature._position + Vector3.Up * creature.BoundingSphere.Radius * 3, world.cCamera.ProjectionMatrix, world.cCamera.ViewMatrix, Matrix.Identity);
            // Projected depth runs 0 to 1; for example Z = 0.998 gives (1 - 0.998) * 150 = 0.3,
            // which passes the 0.2 cut, and the result is capped at 1.
            float size = MathHelper.Min((1 - projection.Z) * 150, 1f);
            if (projection.Z < 1 && size > 0.2f)
                boards.Add(new KeyValuePair<BehaviorSprite, Vector4>(creature.CurrentPictureBoard, new Vector4(projection.X, projection.Y, size, creature.CurrentPictureBoardOpacity)));
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (!Visible) return;
            foreach (KeyValuePair<BehaviorSprite, Vector4> board in boards)
            {
                Texture2D sprite = sprites[board.Key];
                // Anchored at the texture's bottom centre so it rises above the point; every
                // colour channel, alpha included, is scaled by the opacity.
                spriteBatch.Draw(sprite, new Vector2(board.Value.X, board.Value.Y), null, new Color(Vector4.One * board.Value.W), 0f, new Vector2(sprite.Width / 2, sprite.Height), board.Value.Z * 0.5f, SpriteEffects.None, 0);
            }
        }
    }
}
