/*
 * Drives a 3D camera entity that turns mouse drag, keyboard and scroll-wheel input into yaw/pitch
 * angles and a position under one of several modes: free-flying FPS, orbit or rover-chase around a
 * target point, and an RTS view that hovers over a ground target. UpdateCamera first applies the
 * mode-specific motion, then clamps the result above terrain and water and inside the world
 * bounds, and finally refreshes the orbit target and any mode fallback for the next update.
 * CreateCameraMatrices must run after UpdateCamera to turn the new position, direction and FOV
 * into view, projection and frustum data. Initialise needs a ready graphics device for the aspect
 * ratio and far plane. Save and Load persist position, RTS target, height parts and angles as
 * attributes of one "Camera" element.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using System.Xml;
using Matrix=Microsoft.Xna.Framework.Matrix;

namespace SpeciesALRE
{
    public class GameCamera : World.Entity, ISaveLoadable
    {
        #region Variables

        /// <summary>
        /// Active mode; UpdateCamera can switch it back to rememberedCameraType or oldCameraType
        /// when orbit or rover-chase loses its creature, UI view or rovers.
        /// </summary>
        public CameraType cameraType = CameraType.RTS;
        /// <summary>
        /// Fallback when orbit has no selected creature or rover-chase finds the rover list empty;
        /// the rover branch resets it to RTS if it holds Orbit or RoverChase, so the fallback
        /// cannot lead back into a chase mode.
        /// </summary>
        public CameraType rememberedCameraType = CameraType.RTS;
        /// <summary>
        /// Mode restored when Orbit is active but the active UI view is not the "Creature" view.
        /// </summary>
        public CameraType oldCameraType = CameraType.RTS;

        public float temperature = 0.0f;

        /// <summary>
        /// Point that orbit and rover-chase circle; the camera sits at this point minus the view
        /// direction times the summed orbit distance.
        /// </summary>
        public Vector3 orbitTarget = Vector3.Zero;
        public float orbitKeyboardDistance = 220;
        /// <summary>
        /// Orbit distance is keyboard part plus wheel part; the wheel part drops by 0.01 per unit
        /// of wheel change since the last update, so a wheel move from 120 to 240 brings the camera
        /// 1.2 units closer.
        /// </summary>
        public float orbitMouseWheelDistance = 40;
        public float orbitOldMouseWheelDistance = 40;

        /// <summary>
        /// Ground point the RTS view looks at; moved by pan velocity or a minimap drag, its Y
        /// snapped to terrain height and its X/Z clamped to the world bounds in every update.
        /// </summary>
        public Vector3 rtsTarget = Vector3.Zero;
        /// <summary>
        /// Keyboard and wheel parts are summed and clamped into rtsTargetHeight, rtsActualHeight
        /// eases toward that target, and rtsOffsetHeight is added straight up on top of the result.
        /// </summary>
        public float rtsKeyboardHeight = 2000;
        public float rtsMouseWheelHeight = 0;
        public float rtsOldMouseWheelHeight = 0;
        public float rtsTargetHeight = 2000;
        public float rtsActualHeight = 2000;
        public float rtsOffsetHeight = 0;

        /// <summary>
        /// Viewport width over height, set in Initialise and used by the projection matrix.
        /// </summary>
        public float aspectRatio;
        /// <summary>
        /// Angles in radians; pitch is clamped just short of straight up or down in UpdateCamera.
        /// </summary>
        public float Pitch = 0, Yaw = 0, Roll = 0;
        public float cameraX = 0, cameraY = 0, cameraZ = 0;

        private bool spacebarToggle = false;

        public float nearClipPlane = 5;
        /// <summary>
        /// Replaced in Initialise by 40000 times the world size.
        /// </summary>
        public int farClipPlane = 60000;
        /// <summary>
        /// Used only to clamp the mouse position in CheckIfMouseIsOverControl; not assigned in this
        /// class.
        /// </summary>
        public float viewportWidth, viewportHeight;

        private CameraMatrices cameraMatrices;

        public BoundingFrustum boundingFrustum;

        public float FOV = 40;

        /// <summary>
        /// Velocity added to the position in FPS mode or to rtsTarget in RTS mode, then multiplied
        /// by 0.95 each update so movement coasts to a stop.
        /// </summary>
        public Vector3 cameraSpeed = Vector3.Zero;
        /// <summary>
        /// Rebuilt from the rotation matrix each update; RTS mode replaces it with a flattened
        /// heading tilted down by height.
        /// </summary>
        public Vector3 cameraDirection = Vector3.UnitX;

        /// <summary>
        /// Chassis position from the last W-held update, used to derive the rover heading from its
        /// motion.
        /// </summary>
        private Vector3 oldChassisPosition;
        #region other FOV stuff
        /// <summary>
        /// Smoothed speed of the chased rover along the view direction, which widens the FOV.
        /// </summary>
        private float FOVSmoothing = 40;
        #endregion

        /// <summary>
        /// Receives the nearest vegetation nodes when the camera's vegetation node changes.
        /// </summary>
        public SpeciesALRE.World.GrassDrawer grassDrawer;

        #region Properties

        public CameraMatrices CameraMatrices
        {
            get { return cameraMatrices; }
            set { cameraMatrices = value; }
        }

        /// <summary>
        /// These read-only properties return what UpdateCamera and CreateCameraMatrices last
        /// stored, so they reflect the previous calculation until those run again.
        /// </summary>
        public Matrix ViewMatrix
        {
            get { return cameraMatrices.viewMatrix; }
        }

        public Matrix ProjectionMatrix
        {
            get { return cameraMatrices.projectionMatrix; }
        }

        public Matrix WorldMatrix
        {
            get { return cameraMatrices.worldMatrix; }
        }

        public Matrix RotationMatrix
        {
            get { return cameraMatrices.camRotMatrix; }
        }
        #endregion
        #endregion
        /// <summary>
        /// The device argument is not used here; device-dependent values are filled in later by
        /// Initialise.
        /// </summary>
        public GameCamera(GraphicsDevice GraphicsDevice)
        {
            cameraMatrices = new CameraMatrices();
        }

        /// <summary>
        /// Per-update camera step: rotation from mouse drag, mode-specific movement, then terrain,
        /// water and world-bound clamps, then the orbit or rover target and mode fallbacks for the
        /// following update.
        /// </summary>
        public void UpdateCamera(GameTime gameTime, World.World world, GameMouse gMouse, KeyboardListener keyboard, Creature selectedCreature, int selectedRoverIndex)
        {
            //standard speed is 10
            float speed = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 10;

            // FOV is reset every update; only the rover-chase branch below widens it again.
            FOV = 40;

            //rotation
            if (gMouse.rotatingCamera)
            {
                // Two hundred pixels of mouse movement turn the camera one radian; in RTS mode
                // vertical drag also raises or lowers the view by one unit per pixel.
                Yaw += -gMouse.xSpeed / 200;
                Pitch += -gMouse.ySpeed / 200;
                if (cameraType == CameraType.RTS) rtsOffsetHeight += -gMouse.ySpeed;
            }

            // Keeping pitch 0.01 rad short of ±π/2 stops the forward vector becoming parallel to
            // Vector3.Up in CreateLookAt, which would give a degenerate view matrix.
            if (Pitch > MathHelper.PiOver2 - 0.01f)
            {
                Pitch = MathHelper.PiOver2 - 0.01f;
            }
            if (Pitch < -MathHelper.PiOver2 + 0.01f)
            {
                Pitch = -MathHelper.PiOver2 + 0.01f;
            }

            //update camera rotation matrix
            cameraMatrices.camRotMatrix = Matrix.CreateFromYawPitchRoll(Yaw, Pitch, Roll);

            cameraDirection = cameraMatrices.camRotMatrix.Forward;

            // Base acceleration step; Shift raises it to 1.0 in FPS mode.
            float increment = 0.1f;

            #region camera type

            if (cameraType == CameraType.FPS)
            {

                if (keyboard[Keys.LeftShift].IsDown) increment = 1.0f;

                //movement
                if (keyboard[Keys.W].IsDown || keyboard[Keys.Up].IsDown)
                {
                    // Each held key adds increment*speed to the velocity; with the 0.95 damping,
                    // holding W at speed 1 settles at about 2 units per update (about 20 with
                    // Shift).
                    cameraSpeed += cameraDirection * increment * speed;
                }
                if (keyboard[Keys.A].IsDown || keyboard[Keys.Left].IsDown)
                {
                    cameraSpeed += RotationMatrix.Left * increment * speed;
                }
                if (keyboard[Keys.D].IsDown || keyboard[Keys.Right].IsDown)
                {
                    cameraSpeed += RotationMatrix.Right * increment * speed;
                }
                if (keyboard[Keys.S].IsDown || keyboard[Keys.Down].IsDown)
                {
                    cameraSpeed += RotationMatrix.Backward * increment * speed;
                }
                if (keyboard[Keys.Q].IsDown || keyboard[Keys.Add].IsDown || keyboard[Keys.PageUp].IsDown)
                {
                    cameraSpeed += Vector3.Up * increment * speed;
                }
                if (keyboard[Keys.E].IsDown || keyboard[Keys.Subtract].IsDown || keyboard[Keys.PageDown].IsDown)
                {
                    cameraSpeed += Vector3.Down * increment * speed;
                }
                _position += cameraSpeed;
                cameraSpeed = cameraSpeed * 0.95f;
                // Outside RTS mode the drag offset is cleared, so a later switch to RTS starts
                // without it.
                rtsOffsetHeight = 0;
            }

            else if (cameraType == CameraType.Orbit || cameraType == CameraType.RoverChase)
            {
                // Keyboard zoom in orbit changes the distance by 1 per update and is not scaled by
                // frame time.
                if (keyboard[Keys.LeftShift].IsDown
                    || keyboard[Keys.Add].IsDown
                    || keyboard[Keys.PageUp].IsDown)
                {
                    orbitKeyboardDistance--;
                }
                if (keyboard[Keys.LeftControl].IsDown
                    || keyboard[Keys.Subtract].IsDown
                    || keyboard[Keys.PageDown].IsDown)
                {
                    orbitKeyboardDistance++;
                }
                orbitMouseWheelDistance -= (gMouse.mouseState.ScrollWheelValue - orbitOldMouseWheelDistance) * 0.01f;
                orbitOldMouseWheelDistance = gMouse.mouseState.ScrollWheelValue;


                // With the defaults 220 + 40 the camera sits 260 units back along the view
                // direction; orbitTarget is refreshed at the end of the update, so this uses the
                // previous update's target.
                _position = orbitTarget + -cameraDirection * (orbitKeyboardDistance + orbitMouseWheelDistance);

                // The RTS target follows the camera so a switch to RTS continues from the current
                // spot; the 300 height sets the pan step for that first RTS update before it is
                // recomputed.
                rtsTarget = _position;
                rtsTargetHeight = 300;

                rtsOffsetHeight = 0;


            }

            else if (cameraType == CameraType.RTS)
            {
                // Pan step grows with height: at a target height of 2000, sp = 0.1 * 2000 * 0.007
                // = 1.4; at 200 it is 0.14.
                float sp = increment * rtsTargetHeight * 0.007f;

                // Flattening keeps panning horizontal whatever the pitch; the pitch clamp keeps X
                // and Z from both being zero, so Normalize has a length to work with.
                Vector3 cameraRTSAdjustedDirection = new Vector3(cameraDirection.X, 0, cameraDirection.Z);
                cameraRTSAdjustedDirection.Normalize();

                // Edge scrolling is suppressed while the mouse is over any GroupBox in the active
                // or shared game view; the flag carries through both loops because the helper
                // returns it unchanged on a miss.
                bool hoveringOverUIElement = false;

                foreach (Control control in UIManager.ActiveUIView.Controls)
                {
                    hoveringOverUIElement = CheckIfMouseIsOverControl(hoveringOverUIElement, control);
                }

                foreach (Control control in UIManager.SharedGameUIView.Controls)
                {
                    hoveringOverUIElement = CheckIfMouseIsOverControl(hoveringOverUIElement, control);
                }

                // Each direction is triggered by its keys, or by the mouse within 10 pixels of
                // that screen edge.
                if (keyboard[Keys.W].IsDown
                            || keyboard[Keys.Up].IsDown
                            || (!hoveringOverUIElement && Game1.gMouse.mousePositionY < 10))
                {
                    cameraSpeed += cameraRTSAdjustedDirection * sp * speed;
                }
                if (keyboard[Keys.A].IsDown
                            || keyboard[Keys.Left].IsDown
                            || (!hoveringOverUIElement && Game1.gMouse.mousePositionX < 10))
                {
                    cameraSpeed += RotationMatrix.Left * sp * speed;
                }
                if (keyboard[Keys.D].IsDown
                            || keyboard[Keys.Right].IsDown
                            || (!hoveringOverUIElement && Game1.gMouse.mousePositionX > Game1.screenWidth - 10))
                {
                    cameraSpeed += RotationMatrix.Right * sp * speed;
                }
                if (keyboard[Keys.S].IsDown
                            || keyboard[Keys.Down].IsDown
                            || (!hoveringOverUIElement && Game1.gMouse.mousePositionY > Game1.screenHeight - 10))
                {
                    cameraSpeed += -cameraRTSAdjustedDirection * sp * speed;
                }
                if (keyboard[Keys.LeftControl].IsDown
                            || keyboard[Keys.Subtract].IsDown
                            || keyboard[Keys.PageDown].IsDown)
                {
                    // Height changes 20 times faster than panning: at target 2000 and speed 1 that
                    // is 28 units per update; Ctrl raises, Shift lowers.
                    rtsKeyboardHeight += sp * speed * 20;
                }
                if (keyboard[Keys.LeftShift].IsDown
                            || keyboard[Keys.Add].IsDown
                            || keyboard[Keys.PageUp].IsDown)
                {
                    rtsKeyboardHeight -= sp * speed * 20;
                }
                if (keyboard[Keys.Q].IsDown)
                {
                    // In RTS mode Q and E rotate the view by 0.02 rad per speed unit, while FPS
                    // mode uses them for vertical movement.
                    Yaw += speed * 0.02f;
                }
                if (keyboard[Keys.E].IsDown)
                {
                    Yaw -= speed * 0.02f;
                }

                rtsTarget += cameraSpeed;
                cameraSpeed = cameraSpeed * 0.95f;

                // Wheel zoom is proportional to height: a wheel change of 120 at height 2000
                // lowers the height by 240.
                rtsMouseWheelHeight -= (Game1.gMouse.mouseState.ScrollWheelValue - rtsOldMouseWheelHeight) * rtsTargetHeight * 0.001f;
                rtsOldMouseWheelHeight = Game1.gMouse.mouseState.ScrollWheelValue;

                // Example: keyboard 1000 + wheel 1000 gives 2000; a sum of 7000 clamps to 6000.
                // Both parts are then reset to half the clamped value, so their sum never stays
                // outside 200..6000.
                rtsTargetHeight = MathHelper.Clamp(rtsKeyboardHeight + rtsMouseWheelHeight, 200, 6000);
                rtsMouseWheelHeight = rtsTargetHeight / 2;
                rtsKeyboardHeight = rtsTargetHeight / 2;

                // Eases 20% of the gap per update: from 2000 toward 1100 it goes to 1820, then
                // 1676.
                rtsActualHeight = MathHelper.Lerp(rtsActualHeight, rtsTargetHeight, 0.2f);


                float buildingHeightMultiplier = 1 + rtsOffsetHeight / 100;
                // The downward part is (height - 100) / 1000, capped at 1.5, and is not
                // normalised: at height 2000 the camera ends up 2000 units back and 3000 up from
                // the target; at 100 or below the view is level.
                cameraDirection = new Vector3(cameraRTSAdjustedDirection.X, -MathHelper.Clamp(rtsActualHeight - 100, 0, 1500) / 1000, cameraRTSAdjustedDirection.Z);
                _position = rtsTarget + -cameraDirection * rtsActualHeight + Vector3.Up * (rtsOffsetHeight);

                // Snapping the target to the ground keeps the camera's height measured from the
                // terrain under the target.
                rtsTarget.Y = world.terrain.getHeight(rtsTarget.X, rtsTarget.Z);

                // The RTS camera stays at least 30 units above the terrain and 5 above the water
                // surface.
                float rtsCameraTerrain = world.terrain.getHeight(_position.X, _position.Z) + 30;
                rtsCameraTerrain = Math.Max(rtsCameraTerrain, world.waterPlane.waterHeight + 5);

                if (_position.Y < rtsCameraTerrain) _position = new Vector3(_position.X, rtsCameraTerrain, _position.Z);


                // Only the Forward row is replaced; Left and Right still come from yaw and pitch,
                // and the next update rebuilds the whole matrix from the angles.
                cameraMatrices.camRotMatrix.Forward = cameraDirection;
            }

            // Orbit persists only while the "Creature" UI view is active.
            if (cameraType == CameraType.Orbit)
                if (UIManager.ActiveUIView != UIManager.CurrentInstance.UIViews["Creature"])
                    cameraType = oldCameraType;
            #endregion

            // General floor applied to every mode after its own movement, never below 1 unit above
            // the water surface.
            float camTerrainHeight = world.terrain.getHeight(_position.X, _position.Z);
            camTerrainHeight = MathHelper.Max(camTerrainHeight, world.waterPlane.waterHeight + 1);

            //spacebar locks camera relative to terrain

            if (keyboard[Keys.Space].BeingPressed)
            {
                // While the toggle is off, the camera sinks by speed per update whenever it is
                // more than 2 units above the floor height; while on, it holds its height.
                spacebarToggle = !spacebarToggle;
            }

            if (!spacebarToggle)
            {
                if (_position.Y > camTerrainHeight + 2)
                {
                    _position = new Vector3(_position.X, _position.Y - 1 * speed, _position.Z); //slowly lower camera if it's above ground
                }
            }

            // Minimum clearance is 110 in FPS mode and 30 otherwise; with the toggle off, sinking
            // and this floor together settle the camera at exactly this clearance.
            float height = 110;
            if (cameraType != CameraType.FPS) height = 30;

            if (_position.Y < camTerrainHeight + height)
            {
                _position = new Vector3(_position.X, camTerrainHeight + height, _position.Z); //match camera height to terrain but don't let it dip beneath terrain

            }

            //restrict camera zoom
            if (_position.Y > 12000 * world.worldSize) _position = new Vector3(_position.X, 12000f * world.worldSize, _position.Z);

            // restrict camera movement to inside world
            float min = -0.5f; float max = 1.5f;
            // Without invisible walls the camera may range half a terrain width beyond each edge:
            // for a width of 10000, X and Z stay within -5000..15000.
            if (world.currentBackgroundSetting.HasInvisibleWalls)
            {
                min = MapBoundaries.LowerEdge;
                max = MapBoundaries.UpperEdge;
            }

            if (_position.X < world.terrain.AbsoluteTerrainWidth * min) _position = new Vector3(world.terrain.AbsoluteTerrainWidth * min,
                _position.Y, _position.Z);
            if (_position.X > world.terrain.AbsoluteTerrainWidth * max) _position = new Vector3(world.terrain.AbsoluteTerrainWidth * max,
                _position.Y, _position.Z);
            if (_position.Z < world.terrain.AbsoluteTerrainWidth * min) _position = new Vector3(_position.X, _position.Y,
                world.terrain.AbsoluteTerrainWidth * min);
            if (_position.Z > world.terrain.AbsoluteTerrainWidth * max) _position = new Vector3(_position.X, _position.Y,
                world.terrain.AbsoluteTerrainWidth * max);

            // The RTS target is clamped separately so it cannot drift past the bounds while the
            // camera is held at them.
            if (rtsTarget.X < world.terrain.AbsoluteTerrainWidth * min) rtsTarget.X = world.terrain.AbsoluteTerrainWidth * min;
            if (rtsTarget.X > world.terrain.AbsoluteTerrainWidth * max) rtsTarget.X = world.terrain.AbsoluteTerrainWidth * max;
            if (rtsTarget.Z < world.terrain.AbsoluteTerrainWidth * min) rtsTarget.Z = world.terrain.AbsoluteTerrainWidth * min;
            if (rtsTarget.Z > world.terrain.AbsoluteTerrainWidth * max) rtsTarget.Z = world.terrain.AbsoluteTerrainWidth * max;

            if (cameraType == CameraType.Orbit)
            {
                if (selectedCreature != null)
                {
                    // Target is the creature raised by its torso offset and shifted right by 30%
                    // of the orbit distance (78 units at 260), which places the creature left of
                    // the screen centre; it takes effect in the next update.
                    orbitTarget = selectedCreature._position + Vector3.Up * selectedCreature.BodyPlan.Torso.OffsetHeight
                        + RotationMatrix.Right * (orbitKeyboardDistance + orbitMouseWheelDistance) * 0.3f;
                }
                else
                {
                    cameraType = this.rememberedCameraType;
                }
            }

            if (cameraType == CameraType.RoverChase)
            {
                // selectedRoverIndex can be past the list's end (a rover deleted, a new world) until
                // the rover panel sets it again; the camera then waits.
                if (selectedRoverIndex < world.roverList.Count)
                {
                    // The chase target is 55 units above the chassis.
                    orbitTarget = world.roverList[selectedRoverIndex].Chassis.position + Vector3.Up * 55;

                    if(ProfileOptions.directRoverControl == "Direct")
                    {
                        if(keyboard[Keys.W].IsDown)
                        {
                            // Motion since the last W-held update gives the heading; because Yaw
                            // faces along (-sin, -cos), Atan2(-x, -z) is the yaw that looks along
                            // the motion.
                            Vector3 direction = (world.roverList[selectedRoverIndex].Chassis.position - oldChassisPosition);
                            float angle = (float)Math.Atan2(-direction.X, -direction.Z);
                            oldChassisPosition = world.roverList[selectedRoverIndex].Chassis.position;
                            // Shifting Yaw by 2π makes the lerp take the short way round: with Yaw
                            // 3.0 and angle -3.0, Yaw becomes about -3.28 and then eases toward
                            // -3.0.
                            if (Yaw - angle > MathHelper.Pi)
                                Yaw -= (float)Math.PI * 2.0f;
                            if (Yaw - angle < -MathHelper.Pi)
                                Yaw += (float)Math.PI * 2.0f;

                            Yaw = MathHelper.WrapAngle(MathHelper.Lerp(Yaw, angle, 0.02f));
                        }
                    }
                    else
                    {
                        // A and D turn the chase camera by 0.02 rad per update, not scaled by
                        // frame time.
                        if (keyboard[Keys.A].IsDown) Yaw += 0.02f;
                        if (keyboard[Keys.D].IsDown) Yaw -= 0.02f;
                    }

                    // Eases 4% per update toward the rover's speed along the view; at a steady
                    // forward speed of 10 the FOV approaches 60 degrees.
                    FOVSmoothing = MathHelper.Lerp(FOVSmoothing,
                    Vector3.Dot(world.roverList[selectedRoverIndex].Chassis.velocity, cameraDirection), 0.04f);

                    FOV = 40 + (FOVSmoothing * 2);
                }
                else if (world.roverList.Count == 0)
                {
                    if (rememberedCameraType == CameraType.Orbit
                        || rememberedCameraType == CameraType.RoverChase) rememberedCameraType = CameraType.RTS;

                    cameraType = rememberedCameraType;
                }
            }
        }

        /// <summary>
        /// Only GroupBox controls are tested; the mouse is first clamped 2 pixels inside the
        /// viewport, and the strict bounds test returns true on a hit, otherwise the incoming flag.
        /// </summary>
        private bool CheckIfMouseIsOverControl(bool hoveringOverUIElement, Control control)
        {
            GroupBox horizontalBar = control as GroupBox;

            if (horizontalBar != null)
            {
                float correctedMousePositionX = MathHelper.Clamp(Game1.gMouse.mousePositionX, 2, viewportWidth - 2);
                float correctedMousePositionY = MathHelper.Clamp(Game1.gMouse.mousePositionY, 2, viewportHeight - 2);

                if (correctedMousePositionX > horizontalBar.ToScreenPosition.X
                    && correctedMousePositionX < horizontalBar.ToScreenPosition.X + horizontalBar.sizeWidth)
                {
                    if (correctedMousePositionY > horizontalBar.ToScreenPosition.Y
                        && correctedMousePositionY < horizontalBar.ToScreenPosition.Y + horizontalBar.sizeHeight)
                    {
                        hoveringOverUIElement = true;
                    }
                }
            }
            return hoveringOverUIElement;
        }

        /// <summary>
        /// Creates the view, projection and world matrices and the bounding frustum from the current camera state.
        /// </summary>
        public void CreateCameraMatrices()
        {
            // The RTS direction is not unit length; CreateLookAt only needs a point along it, so
            // its length does not matter here.
            cameraMatrices.viewMatrix = Matrix.CreateLookAt(_position, _position + cameraDirection, Vector3.Up);
            cameraMatrices.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV),
                aspectRatio, nearClipPlane, farClipPlane);

            // worldMatrix holds the combined view-projection product, the same product the frustum
            // is built from.
            cameraMatrices.worldMatrix = Matrix.Identity * ViewMatrix * ProjectionMatrix;

            boundingFrustum = new BoundingFrustum(ViewMatrix * ProjectionMatrix);
        }

        /// <summary>
        /// this has to be called after the GraphicsDevice has been initialised
        /// </summary>
        internal void Initialise(GraphicsDevice GraphicsDevice, float worldSize)
        {
            // Starting state; the -π/2 pitch is pulled back to -π/2 + 0.01 by the first update.
            _position = new Vector3(2000, 1000, 2000);
            rtsTarget = new Vector3(5000, 0, 5000);

            Pitch = -MathHelper.PiOver2;

            aspectRatio = (float)GraphicsDevice.Viewport.Width /
                (float)GraphicsDevice.Viewport.Height;

            // For example, a world size of 1.5 gives a far plane of 60000.
            farClipPlane = (int)(40000 * worldSize);

        }

        /// <summary>
        /// grassDrawer must be assigned before this runs, since it is dereferenced directly.
        /// </summary>
        public override void On_CurrentVegeNodeChanged()
        {
            grassDrawer.SetCurrentNodes(closest4Nodes);

        }

        #region File IO

        /// <summary>
        /// Mode, orbit values and the target and actual RTS heights are not written; after a load
        /// the target height is rebuilt from the two saved parts on the next RTS update.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Camera");

            writer.WriteAttribute("_position", _position);
            writer.WriteAttribute("Target", rtsTarget);
            writer.WriteAttribute("KeyboardHeight", rtsKeyboardHeight);
            writer.WriteAttribute("MouseWheelHeight", rtsMouseWheelHeight);
            writer.WriteAttribute("OffsetHeight", rtsOffsetHeight);
            writer.WriteAttribute("Pitch", Pitch);
            writer.WriteAttribute("Yaw", Yaw);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Attribute names must match those written by Save.
        /// </summary>
        public void Load(XmlNode node)
        {
            _position = node.Attributes["_position"].ValueToVector3();
            rtsTarget = node.Attributes["Target"].ValueToVector3();
            rtsKeyboardHeight = node.Attributes["KeyboardHeight"].ValueToFloat();
            rtsMouseWheelHeight = node.Attributes["MouseWheelHeight"].ValueToFloat();
            // The old wheel value takes the live wheel total, so the first RTS update after a
            // load keeps the loaded height.
            rtsOldMouseWheelHeight = Game1.gMouse.mouseState.ScrollWheelValue;
            rtsOffsetHeight = node.Attributes["OffsetHeight"].ValueToFloat();
            Pitch = node.Attributes["Pitch"].ValueToFloat();
            Yaw = node.Attributes["Yaw"].ValueToFloat();


        }
        #endregion
    }
}
