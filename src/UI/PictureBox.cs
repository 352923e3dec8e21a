/*
 * Draws a texture in a UI control, sized in one of four ways. A zero Size draws it at native
 * texture size, an absolute Size is in pixels, and a relative Size is a fraction of the screen
 * that is stretched. Otherwise the image is tiled at a scale set by ZoomPan, with each tile
 * clipped to the control's rectangle. Tiles are first gathered as matching destination and source
 * rectangles, then drawn in order. NoAlpha turns alpha blending off on the shared sprite batch
 * device only for this draw, and base.Draw runs last.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.UI
{
    public class PictureBox : Control
    {
        //others
        internal Vector2Format sizeFormat = Vector2Format.Relative;
        /// <summary>
        /// Zero is a special value meaning the texture's own pixel size, whatever the format.
        /// </summary>
        internal Vector2 size = Vector2.Zero;
        public float rotation = 0f;
        public Vector2 origin = Vector2.Zero;

        private Texture2D image;
        private Color tintColour = Color.White;
        private ImageBlendType blendType = ImageBlendType.Add;
        private PictureStretchFormat stretchFormat = PictureStretchFormat.Stretch;
        /// <summary>
        /// Only read when tiling; its size over the screen size gives the zoom ratio and its
        /// position gives the pan.
        /// </summary>
        private Rectangle zoomPan = Rectangle.Empty;

        public Vector2Format SizeFormat { get { return this.sizeFormat; } set { this.sizeFormat = value; } }
        public Vector2 Size { get { return this.size; } set { this.size = value; } }
        public Texture2D Image { get { return this.image; } set { this.image = value; } }
        public Color TintColour { get { return this.tintColour; } set { this.tintColour = value; } }
        public ImageBlendType BlendType { get { return this.blendType; } set { this.blendType = value; } }
        public PictureStretchFormat StretchFormat { get { return this.stretchFormat; } set { this.stretchFormat = value; } }
        public Rectangle ZoomPan { get { return this.zoomPan; } set { this.zoomPan = value; } }

        public override void Draw()
        {
            // Alpha blending is shared device state, so it is switched back on after drawing.
            if ( this.blendType == ImageBlendType.NoAlpha )
            {
                UIManager.spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            }

            if ( this.image != null )
            {
                // Size zero ignores sizeFormat and stretchFormat.
                if ( this.size == Vector2.Zero )
                    UIManager.spriteBatch.Draw( this.image, new Rectangle( (int)ToScreenPosition.X, (int)ToScreenPosition.Y, this.image.Width, this.image.Height ), null, tintColour, rotation, origin, SpriteEffects.None, 1.0f );
                else
                {
                    if ( this.sizeFormat == Vector2Format.Absolute )
                    {
                        UIManager.spriteBatch.Draw( this.image, new Rectangle( (int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)size.X, (int)size.Y ), null, tintColour, rotation, origin, SpriteEffects.None, 1.0f );
                    }
                    else
                    {
                        if ( this.stretchFormat == PictureStretchFormat.Stretch )
                            UIManager.spriteBatch.Draw( this.image, new Rectangle( (int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)( this.size.X * Game1.screenWidth ), (int)( this.size.Y * Game1.screenHeight ) ), null, tintColour, rotation, origin, SpriteEffects.None, 1.0f );
                        else // If it tiles
                        {
                            Vector2 zoomRatio;
                            // A ZoomPan the size of the screen gives a ratio of 1, so each tile is
                            // exactly the control's size.
                            zoomRatio.X = (float)this.ZoomPan.Width/(float)Game1.screenWidth;
                            zoomRatio.Y = (float)this.ZoomPan.Height/(float)Game1.screenHeight;

                            List<Rectangle> destinationRectangles = new List<Rectangle>();
                            List<Rectangle?> sourceRectangles = new List<Rectangle?>();
                            
                            // The pan sets the tile grid's offset. The start is then stepped by
                            // whole tiles until it is at or before the control's left and top
                            // edges and less than a tile before them, so the first tile covers the
                            // corner. Example: size 0.5, screen 1280, ratio 0.5 gives a 1280-pixel
                            // tile step.
                            int destinationBaseX = (int)((this.ToScreenPosition.X - this.ZoomPan.Left)/zoomRatio.X);
                            int destinationBaseY = (int)((this.ToScreenPosition.Y - this.ZoomPan.Top)/zoomRatio.Y);

                            while ( destinationBaseX > this.ToScreenPosition.X )
                                destinationBaseX -= (int)( this.size.X * Game1.screenWidth / zoomRatio.X );
                            while ( destinationBaseY > this.ToScreenPosition.Y )
                                destinationBaseY -= (int)( this.size.Y * Game1.screenHeight / zoomRatio.Y );
                            while ( destinationBaseX + (int)( this.size.X * Game1.screenWidth / zoomRatio.X ) <= this.ToScreenPosition.X )
                                destinationBaseX += (int)( this.size.X * Game1.screenWidth / zoomRatio.X );
                            while ( destinationBaseY + (int)( this.size.Y * Game1.screenHeight / zoomRatio.Y ) <= this.ToScreenPosition.Y )
                                destinationBaseY += (int)( this.size.Y * Game1.screenHeight / zoomRatio.Y );

                            // Tiles are placed from the base corner in steps of one tile until
                            // past the control's right and bottom edges.
                            for ( int destinationX = destinationBaseX; destinationX < this.ToScreenPosition.X + ( this.size.X * Game1.screenWidth ); destinationX += (int)( this.size.X * Game1.screenWidth / zoomRatio.X ) )
                            {
                                for ( int destinationY = destinationBaseY; destinationY < this.ToScreenPosition.Y + ( this.size.Y * Game1.screenHeight ); destinationY += (int)( this.size.Y * Game1.screenHeight / zoomRatio.Y ) )
                                {
                                    // Worked example: tile step 400, control X 100 and width 640
                                    // (size 0.5 of a 1280 screen), base X 0. The first tile gets
                                    // addX 100, so it starts at X 100 with width 300. The second
                                    // tile starts at 400, and its end of 800 is past 740, so it is
                                    // cut to 340. A third would start at 800, past the edge, so
                                    // none is made.
                                    int X = destinationX; int Y = destinationY;
                                    int rectangleWidth = (int)( this.size.X * Game1.screenWidth / zoomRatio.X ), rectangleHeight = (int)( this.size.Y * Game1.screenHeight / zoomRatio.Y );
                                    int widthSoFar = rectangleWidth, heightSoFar = rectangleHeight;
                                    int addX = 0, addY = 0;

                                    //correct for negatives
                                    if ( X < this.ToScreenPosition.X )
                                    {
                                        addX = ( (int)this.ToScreenPosition.X - X );
                                        X += addX;
                                        // The part of the tile before the control's edge is cut
                                        // off, and addX is kept so the source can skip the same
                                        // share of the image.
                                        widthSoFar -= addX;
                                    }
                                    if ( Y < this.ToScreenPosition.Y )
                                    {
                                        addY = ( (int)this.ToScreenPosition.Y - Y );
                                        Y += addY;
                                        heightSoFar -= addY;
                                    }

                                    //correct for overflow
                                    if ( X + widthSoFar > this.ToScreenPosition.X + ( this.size.X * Game1.screenWidth ) )
                                    {
                                        // Trims the tile so it ends at the control's right edge.
                                        widthSoFar -= ( X + widthSoFar ) - (int)( this.ToScreenPosition.X + ( this.size.X * Game1.screenWidth ) );
                                    }
                                    if ( Y + heightSoFar > this.ToScreenPosition.Y + ( this.size.Y * Game1.screenHeight ) )
                                    {
                                        heightSoFar -= ( Y + heightSoFar) - (int)( this.ToScreenPosition.Y + ( this.size.Y * Game1.screenHeight ) );
                                    }

                                    destinationRectangles.Add( new Rectangle( X, Y, widthSoFar, heightSoFar ) );
                                    // Source offsets and sizes are the same shares of the texture
                                    // as of the tile. In the example the first tile reads from
                                    // 100/400 = 0.25 of the image width for 0.75 of it, and the
                                    // trimmed second reads 0.85 of the width from the left.
                                    sourceRectangles.Add( new Rectangle( (int)((float)addX/rectangleWidth*this.image.Width), (int)((float)addY/rectangleHeight*this.image.Height), (int)( (float)widthSoFar / rectangleWidth * this.image.Width ), (int)( ( (float)heightSoFar / rectangleHeight * this.image.Height ) ) ) );
                                    
                                }
                            }

                            // Each destination rectangle is drawn with the source rectangle at the
                            // same index.
                            for (int drawnTiles = 0; drawnTiles < destinationRectangles.Count; drawnTiles++ )
                            {
                                DrawTiledImage( destinationRectangles[drawnTiles], sourceRectangles[drawnTiles] );
                            }

                        }
                    }
                }
            }

            if ( this.blendType == ImageBlendType.NoAlpha )
            {
                UIManager.spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            }

            // Runs after blending is restored, so anything it draws blends normally.
            base.Draw();
        }

        private void DrawTiledImage( Rectangle destinationRectangle, Rectangle? sourceRectangle )
        {
            // Uses the control's tint, rotation and origin with layer depth 1.0, the same as the
            // non-tiled draws.
            UIManager.spriteBatch.Draw( this.image, destinationRectangle, sourceRectangle, tintColour, rotation, origin, SpriteEffects.None, 1.0f );
        }
    }
}
