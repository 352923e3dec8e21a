/*
 * Shows a map picture with a nursery icon that the user can drag. Update works out the control's
 * pixel size, tests the mouse against it, and moves the nursery to the clicked point. Draw then
 * places the icon using that size. The nursery position is kept as fractions of the map, with Y
 * counted up from the bottom edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE;

namespace SpeciesALRE.UI
{
        public class MapPreview : PictureBox
        {
            /// <summary>
            /// Pixel size is set only in Update, so Update must run before Draw or the icon is
            /// placed as if the map had zero size.
            /// </summary>
            Vector2 actualSize;
            public Texture2D NurseryIcon = null;
            /// <summary>
            /// Fractions of the map's width and height; the default is the centre.
            /// </summary>
            public Vector2 NurseryLocation = Vector2.One * 0.5f;

            public Vector2 MousePosition = Vector2.Zero;
            public bool IsMouseDown = false;

            internal void Update()
            {
                if ( this.sizeFormat == Vector2Format.Relative )
                    this.actualSize = new Vector2( this.size.X * Game1.screenWidth, this.size.Y * Game1.screenHeight );
                else
                    this.actualSize = this.size;

                if ( this.MousePosition.X > this.ToScreenPosition.X && this.MousePosition.X < this.ToScreenPosition.X + this.actualSize.X )
                {
                    if ( this.MousePosition.Y > this.ToScreenPosition.Y && this.MousePosition.Y < this.ToScreenPosition.Y + this.actualSize.Y )
                    {
                        // Focus is only ever set here, never cleared.
                        this.HasFocus = true;

                        if ( this.IsMouseDown )
                        {
                            // Example: map at (100,50) sized 200x100, mouse at (150,75): X =
                            // 50/200 = 0.25 and Y = 1 - 25/100 = 0.75. Both are clamped to 0.1–0.9
                            // so the icon stays off the edges.
                            this.NurseryLocation = new Vector2( MathHelper.Clamp( ( this.MousePosition.X - this.ToScreenPosition.X ) / this.actualSize.X, 0.1f, 0.9f ), MathHelper.Clamp( 1f - ( this.MousePosition.Y - this.ToScreenPosition.Y ) / this.actualSize.Y, 0.1f, 0.9f ) );
                        }
                    }
                }
            }

            public override void Draw()
            {
                base.Draw();
                // Y is flipped back and half the icon's size is subtracted so the icon is centred
                // on the point; NurseryIcon must be set.
                UIManager.spriteBatch.Draw( this.NurseryIcon, new Vector2( (int)this.ToScreenPosition.X + this.NurseryLocation.X * this.actualSize.X - this.NurseryIcon.Width*0.5f, (int)this.ToScreenPosition.Y + ( 1f - this.NurseryLocation.Y ) * this.actualSize.Y - this.NurseryIcon.Height*0.5f ), Color.White );
            }
        }
}
