using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE
{
    /// <summary>
    /// The mouse cursor: the form's pointer, with the current interaction tool's icon beside it.
    /// </summary>
    public class GameCursor
    {
        private Texture2D[] toolIcons;
        private Texture2D spliceFullIcon;
        private SpriteBatch spriteBatch;

        public void LoadContent(ContentManager content, SpriteBatch spriteBatch)
        {
            this.spriteBatch = spriteBatch;
            toolIcons = new Texture2D[System.Enum.GetValues(typeof(InteractionTool)).Length];
            for (int i = 1; i < toolIcons.Length; i++)
                toolIcons[i] = content.Load<Texture2D>(@"UI\Cursors\" + (InteractionTool)i);
            spliceFullIcon = content.Load<Texture2D>(@"UI\Cursors\SpliceFull");
        }

        /// <summary>
        /// Called inside the game's sprite batch. The splice icon shows a held strand of DNA, and
        /// the radiation icon pulses once a second.
        /// </summary>
        public void Draw(Game1 game, System.Windows.Forms.Form form, GameMouse gMouse, InteractionTool tool, float totalRealSeconds, bool spliceToolOn)
        {
            System.Windows.Forms.Cursor cursor = tool == InteractionTool.None ? System.Windows.Forms.Cursors.Default : System.Windows.Forms.Cursors.Cross;
            if (form.Cursor != cursor) form.Cursor = cursor;
            if (tool == InteractionTool.None) return;

            Texture2D icon = (tool == InteractionTool.Splice && spliceToolOn) ? spliceFullIcon : toolIcons[(int)tool];
            float alpha = tool == InteractionTool.Irradiate ? 0.6f + 0.4f * (float)System.Math.Abs(System.Math.Sin(totalRealSeconds * MathHelper.Pi)) : 1f;
            spriteBatch.Draw(icon, new Rectangle(gMouse.mousePositionX + 12, gMouse.mousePositionY + 12, 24, 24), new Color(Vector4.One * alpha));
        }
    }
}
