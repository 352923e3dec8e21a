using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SpeciesALRE
{
    public class GameMouse
    {        
        public Vector2 rotateCameraArrow;
        public float xSpeed;
        public float ySpeed;

        public int mousePositionX;
        public int mousePositionY;

        public MouseState mouseState;

        public bool rotatingCamera = false;
        public bool leftButtonDown = false;
        public bool leftButtonWasDown = false;

        public bool leftClickEventDetected;
        public bool rightClickEventDetected;

        public GameMouse()
        {

        }

        /// <summary>
        /// Change view by navigating with mouse.
        ///         subroutine that calculates the speed 
        //  at which the view changes as the mouse moves
        //  to the left, right, up, or down
        /// </summary>
        public void UpdateMouse(int ScreenWidth, int ScreenHeight)
        {
            mouseState = Mouse.GetState();

            // Only ever set true here; nothing in this method clears it.
            if (mouseState.LeftButton == ButtonState.Pressed)
                leftButtonDown = true;

            if (leftClickEventDetected)
            {
                leftButtonDown = true;
                leftClickEventDetected = false;
            }

            if (mouseState.RightButton == ButtonState.Pressed)
                rotatingCamera = true;
            else
            {
                // While the right button is up, the anchor follows the cursor, so rotation starts
                // from where the button was pressed with zero speed.
                SetMousePositionValues();
                rotatingCamera = false;
            }

            // Speed is offset from the anchor times sensitivity; when not rotating the anchor
            // equals the cursor, so both speeds are zero.
            xSpeed = (mouseState.X - mousePositionX) * ProfileOptions.mouseSensitivity;

            if (ProfileOptions.invertMouse)
                ySpeed = -(mouseState.Y - mousePositionY) * ProfileOptions.mouseSensitivity;
            else ySpeed = (mouseState.Y - mousePositionY) * ProfileOptions.mouseSensitivity;

            // move the mouse back to its original position so it 
            // does not wander off the screen
            if (rotatingCamera)
            {                
                // Warping back to the anchor makes each frame's offset a fresh delta instead of a
                // growing total.
                Mouse.SetPosition(mousePositionX, mousePositionY);

                rotateCameraArrow.X += xSpeed;
                rotateCameraArrow.Y += ySpeed;

                // Caps the arrow at length 10; 100 is 10 squared, so e.g. (12, 16) becomes (6, 8).
                if (rotateCameraArrow.LengthSquared() > 100f)
                {
                    // Normalize
                    rotateCameraArrow = Vector2.Normalize(rotateCameraArrow) * 10f;
                }
            }
        }

        public void SetMousePositionValues()
        {
            mousePositionX = mouseState.X;
            mousePositionY = mouseState.Y;
        }
    }
}
