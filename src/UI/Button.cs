/*
 * Draws clickable buttons and works out their Up, Hover or Down state inside the same Draw call,
 * using a mouse position and button flag that the caller sets beforehand. Each visible Draw first
 * copies state into oldState, so OnRelease can then compare this frame with the last. Drawing uses
 * UIManager's shared sprite batch and font, focus goes to UIManager.ActiveFocus, and relative
 * sizes and tooltip offsets read Game1's screen size. SideBarButton draws a group box beneath a
 * Button and shows its own tooltip while it, or a linked ActiveButton, is hovered or held.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace SpeciesALRE.UI
{
    public class Button : Control
    {
        /// <summary>
        /// Draw skips a null sprite in its up, hover, down and forced paths and still draws the
        /// text.
        /// </summary>
        Texture2D UpSprite, HoverSprite, DownSprite;

        /// <summary>
        /// Relative means Size is a fraction of the screen: (0.1, 0.05) on an 800 by 600 screen
        /// draws 80 by 30 pixels; Absolute takes Size as pixels.
        /// </summary>
        Vector2Format sizeFormat = Vector2Format.Relative;

        public Vector2Format SizeFormat
        {
            get { return sizeFormat; }
            set { sizeFormat = value; }
        }

        Vector2 size = Vector2.Zero;

        public Vector2 Size
        {
            get { return size; }
            set { size = value; }
        }

        string text = "";

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Set from state at the start of every visible Draw, so during and after Draw it holds the
        /// previous frame's state.
        /// </summary>
        ButtonState oldState = ButtonState.Up;

        public ButtonState OldState
        {
            get { return oldState; }
            set { oldState = value; }
        }

        ButtonState state = ButtonState.Up;

        public ButtonState State
        {
            get { return state; }
            set { state = value; }
        }

        public bool IsDown()
        {
            if (state == ButtonState.Down)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Call after Draw in the same frame: true when the mouse was down over the button last
        /// frame and is now released over it. Setting oldState to Hover makes a second call return
        /// false until the next Draw.
        /// </summary>
        public bool OnRelease()
        {
            if (state == ButtonState.Hover && oldState == ButtonState.Down)
            {
                oldState = ButtonState.Hover;
                return true;
            }
            else
            {
                return false;
            }
        }

        string tooltipText = "";

        public string TooltipText
        {
            get { return tooltipText; }
            set { tooltipText = value; }
        }

        ToolTipAlign toolTipAlign = ToolTipAlign.Right;

        public ToolTipAlign ToolTipAlign
        {
            get { return toolTipAlign; }
            set { toolTipAlign = value; }
        }

        /// <summary>
        /// Tooltip panel: the label sits 10 pixels in and 3 down, and Draw sizes the box to text
        /// width plus 20 and height plus 8, so an 80 by 16 tip gets a 100 by 24 box.
        /// </summary>
        GroupBox GrpBox = new GroupBox();
        Label tooltip = new Label();

        public void LoadContent(Texture2D upSprite, Texture2D hoverSprite, Texture2D downSprite)
        {
            UpSprite = upSprite;
            HoverSprite = hoverSprite;
            DownSprite = downSprite;
        }

        /// <summary>
        /// Initialize reads UIManager.genericSpriteFont, so the font must be loaded before any
        /// Button is built, including the ActiveButton field of each SideBarButton.
        /// </summary>
        public Button()
        {
            Initialize();
        }

        public void Initialize()
        {
            GrpBox.SizeFormat = Vector2Format.Absolute;

            tooltip.PositionFormat = Vector2Format.Absolute;
            tooltip.Position = new Vector2(10, 3);
            tooltip.Font = UIManager.genericSpriteFont;
            GrpBox.AddControl(tooltip);
        }

        bool beingPressed = false;
        /// <summary>
        /// Requests one frame of pressed look: the next Draw that is not forced draws DownSprite,
        /// sets Down and clears the request; a forced Draw leaves the request pending.
        /// </summary>
        public void Press()
        {
            beingPressed = true;
        }

        bool forceState = false;
        /// <summary>
        /// Skips hit testing on the next visible Draw, which draws the given state as is. A hidden
        /// Draw keeps forceState set but resets state to Up.
        /// </summary>
        public void SetState(ButtonState state)
        {
            this.state = state;
            forceState = true;
        }

        /// <summary>
        /// Draw hit-tests against MousePosition and IsMouseDown, so the caller must update them
        /// before each Draw.
        /// </summary>
        Vector2 mousePosition;
        public Vector2 MousePosition { get { return mousePosition; } set { mousePosition = value; } }
        bool isMouseDown;
        public bool IsMouseDown { get { return isMouseDown; } set { isMouseDown = value; } }

        bool visible = true;
        public bool Visible { get { return visible; } set { visible = value; } }

        /// <summary>
        /// A hidden button draws nothing and drops to Up. A visible one first picks its size, then
        /// either hit-tests the mouse to choose and draw a state or, when forced, draws the stored
        /// state.
        /// </summary>
        public override void Draw()
        {
            if (visible)
            {
                // This must come before any state change below, or OnRelease and the beep check
                // would see this frame's state instead of the last one.
                oldState = state;

                Vector2 drawSize;
                // A zero Size means the button is drawn at UpSprite's own pixel size, so UpSprite
                // has to be loaded in that case.
                if (size == Vector2.Zero)
                    drawSize = new Vector2(UpSprite.Width, UpSprite.Height);
                else
                {
                    if (sizeFormat == Vector2Format.Relative)
                        drawSize = new Vector2(size.X * Game1.screenWidth, size.Y * Game1.screenHeight);
                    else
                        drawSize = size;
                }

                // Text is centred. For a button at (10, 10) sized 100 by 40 with 60 by 20 text, it
                // starts at (10 + 50 - 30, 10 + 20 - 10) = (30, 20). The Down look draws it one
                // pixel further right and down.
                Vector2 textsize = UIManager.genericSpriteFont.MeasureString(text);

                if (!forceState) // Forces a corresponding ButtonState
                {
                    // The comparisons are strict, so a mouse exactly on an edge counts as outside
                    // and the button is drawn Up.
                    if (MousePosition.X > ToScreenPosition.X && MousePosition.X < ToScreenPosition.X + drawSize.X)
                    {
                        if (MousePosition.Y > ToScreenPosition.Y && MousePosition.Y < ToScreenPosition.Y + drawSize.Y)
                        {
                            if (isMouseDown)
                            {
                                if (DownSprite != null)
                                    UIManager.spriteBatch.Draw(DownSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                                UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2) + 1, (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2) + 1), Color.White);
                                // oldState is Hover only on the first frame of a press that begins
                                // over the button. So the beep plays once, not while the button is
                                // held, and not when the mouse is dragged in already down.
                                if (oldState == ButtonState.Hover) UIManager.soundPlayer.PlayOnce(SFX.UI_Beep);
                                state = ButtonState.Down;
                            }
                            else
                            {
                                if (HoverSprite != null)
                                    UIManager.spriteBatch.Draw(HoverSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                                UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2), (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2)), Color.Yellow);
                                state = ButtonState.Hover;

                                if (tooltipText != "")
                                {
                                    // Bottom, and any alignment not matched, gives (0, 30), below
                                    // the button. Top moves that left by 12 percent of screen
                                    // width less 32. Left sits 12 percent of screen width left on
                                    // the same row, and Right sits 32 pixels right. On an 800 wide
                                    // screen Left gives (-96, 0).
                                    Vector2 offset = new Vector2(0, 30);
                                    if (toolTipAlign == ToolTipAlign.Bottom)
                                        offset = new Vector2(0, 30);
                                    else if (toolTipAlign == ToolTipAlign.Top)
                                        offset = new Vector2(32 - (0.12f * Game1.screenWidth), 30);

                                    if (toolTipAlign == ToolTipAlign.Left)
                                        offset = new Vector2(-(0.12f * Game1.screenWidth), 0);
                                    else if (toolTipAlign == ToolTipAlign.Right)
                                        offset = new Vector2(32, 0);

                                    GrpBox.Position = ToScreenPosition + offset;
                                    GrpBox.PositionFormat = Vector2Format.Absolute;
                                    tooltip.Text = tooltipText;
                                    GrpBox.Size = new Vector2((int)(UIManager.genericSpriteFont.MeasureString(tooltipText).X) + 20, (int)UIManager.genericSpriteFont.MeasureString(tooltipText).Y + 8);
                                    GrpBox.Position = new Vector2((int)ToScreenPosition.X + offset.X, (int)ToScreenPosition.Y + offset.Y);
                                    GrpBox.Draw();

                                    tooltip.Text = tooltipText;

                                    GrpBox.Draw();
                                }
                            }

                            // Hovering, pressed or not, claims UIManager.ActiveFocus only when no
                            // control holds it, so an existing focus owner keeps it.
                            if (UIManager.ActiveFocus == null)
                            {
                                HasFocus = true;
                                UIManager.ActiveFocus = this;
                            }
                        }
                        else
                        {
                            if (UpSprite != null)
                                UIManager.spriteBatch.Draw(UpSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                            UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2), (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2)), Color.White);
                            state = ButtonState.Up;
                        }
                    }
                    else
                    {
                        if (UpSprite != null)
                            UIManager.spriteBatch.Draw(UpSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                        UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2), (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2)), Color.White);
                        state = ButtonState.Up;
                    }

                    // This runs after the hit test, so a pending Press overrides whatever state
                    // the mouse gave this frame.
                    if (beingPressed)
                    {
                        UIManager.spriteBatch.Draw(DownSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                        UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2) + 1, (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2) + 1), Color.White);
                        state = ButtonState.Down;
                        beingPressed = false;
                    }

                    base.Draw();
                }
                else
                {
                    // Forced path: the state set through SetState is drawn as is, with no hit
                    // test, sound, tooltip, focus change or base.Draw.
                    switch (state)
                    {
                        case ButtonState.Up:
                            if (UpSprite != null)
                                UIManager.spriteBatch.Draw(UpSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                            UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2), (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2)), Color.White);
                            break;
                        case ButtonState.Hover:
                            if (HoverSprite != null)
                                UIManager.spriteBatch.Draw(HoverSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                            UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2), (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2)), Color.Yellow);
                            break;
                        case ButtonState.Down:
                            if (DownSprite != null)
                                UIManager.spriteBatch.Draw(DownSprite, new Rectangle((int)ToScreenPosition.X, (int)ToScreenPosition.Y, (int)drawSize.X, (int)drawSize.Y), Color.White);
                            UIManager.spriteBatch.DrawString(UIManager.genericSpriteFont, text, new Vector2((int)(ToScreenPosition.X + drawSize.X / 2 - textsize.X / 2) + 1, (int)(ToScreenPosition.Y + drawSize.Y / 2 - textsize.Y / 2) + 1), Color.White);
                            break;
                    }
                }
                // Cleared after every visible Draw, so a SetState lasts one frame unless it is
                // repeated.
                forceState = false;
            }
            else
            {
                // While hidden, state stays Up, so OnRelease returns false.
                oldState = state;
                state = ButtonState.Up;
            }

            
        }
    }

    // This is a button that directly controls a group of controls
    public class SideBarButton : Button
    {
        /// <summary>
        /// Draw draws this first, so the button renders over it; null means nothing unfolds.
        /// </summary>
        GroupBox unfoldingGroupBox;

        public GroupBox UnfoldingGroupBox { get { return unfoldingGroupBox; } set { unfoldingGroupBox = value; } }

        /// <summary>
        /// A separate Button whose state, set by whatever draws it, also makes this tooltip show
        /// when it is Hover or Down.
        /// </summary>
        Button activeButton = new Button();

        public Button ActiveButton { get { return activeButton; } set { activeButton = value; } }

        /// <summary>
        /// These hide Button's tooltip members of the same names. Setting them through a
        /// SideBarButton reference leaves Button's own tooltipText empty, so only the tooltip drawn
        /// below appears.
        /// </summary>
        string tooltipText = "";

        public string TooltipText
        {
            get { return tooltipText; }
            set { tooltipText = value; }
        }

        ToolTipAlign toolTipAlign = ToolTipAlign.Right;

        public ToolTipAlign ToolTipAlign
        {
            get { return toolTipAlign; }
            set { toolTipAlign = value; }
        }

        GroupBox tooltipGroupBox = new GroupBox();
        Label tooltip = new Label();

        /// <summary>
        /// Button's constructor runs only Initialize, so callers must call this to get absolute
        /// placement and the tooltip label.
        /// </summary>
        public void Initialise()
        {
            PositionFormat = Vector2Format.Absolute;
            SizeFormat = Vector2Format.Absolute;

            tooltipGroupBox.SizeFormat = Vector2Format.Absolute;

            tooltip.PositionFormat = Vector2Format.Absolute;
            tooltip.Position = new Vector2(10, 3);
            tooltip.Font = UIManager.genericSpriteFont;
            tooltipGroupBox.AddControl(tooltip);
        }

        public override void Draw()
        {
            if(unfoldingGroupBox != null) unfoldingGroupBox.Draw();

            base.Draw();

            // Handle the toolTip stuff a bit differently from Button for ease of implementation.
            Vector2 offset = new Vector2(0, 30);
            // Bottom and other values give (0, 30); Top uses 10 percent of screen width instead of
            // Button's 12. Left shifts by the box width, text width plus 20, so 80 wide text gives
            // -100 and the box ends at the button's left edge.
            if (toolTipAlign == ToolTipAlign.Bottom)
                offset = new Vector2(0, 30);
            else if (toolTipAlign == ToolTipAlign.Top)
                offset = new Vector2(32 - (0.1f * Game1.screenWidth), 30);

            if (toolTipAlign == ToolTipAlign.Left)
                offset = new Vector2(-(int)(UIManager.genericSpriteFont.MeasureString(tooltipText).X + 20), 0);
            else if (toolTipAlign == ToolTipAlign.Right)
                offset = new Vector2(32, 0);

            // Shown while either button is Hover or Down, so it stays up while pressed, unlike
            // Button's tooltip, which shows only on hover.
            if (State == ButtonState.Hover || ActiveButton.State == ButtonState.Hover || State == ButtonState.Down || ActiveButton.State == ButtonState.Down)
            {
                tooltipGroupBox.Position = ToScreenPosition + offset;
                tooltipGroupBox.PositionFormat = Vector2Format.Absolute;
                tooltip.Text = tooltipText;
                tooltipGroupBox.Size = new Vector2((int)(UIManager.genericSpriteFont.MeasureString(tooltipText).X) + 20, (int)UIManager.genericSpriteFont.MeasureString(tooltipText).Y + 8);
                tooltipGroupBox.Position = new Vector2((int)ToScreenPosition.X + offset.X, (int)ToScreenPosition.Y + offset.Y);
                // Keeps the box on screen vertically. On a 600 high screen, a 24 high box at y 590
                // would end at 614, so it moves to 600 - 24 - 10 = 566.
                if (tooltipGroupBox.Position.Y + tooltipGroupBox.Size.Y > Game1.screenHeight) tooltipGroupBox.Position = new Vector2(tooltipGroupBox.Position.X, Game1.screenHeight - tooltipGroupBox.Size.Y - 10);
                tooltipGroupBox.Draw();
            }
        }
    }
}
