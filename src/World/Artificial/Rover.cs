/*
 * Simulates a drivable four-wheeled vehicle as one chassis body plus four wheel bodies, each with
 * its own world position and velocity, tied to the chassis by spring-like suspension forces.
 * AcceptInput, AcceptIndirectInput and MoveToLocation only set steering, speed and brake state.
 * Update turns that state into motion in a fixed order: it clears the chassis force and torque,
 * steps each wheel (which adds into them), steps the chassis (which uses them), then refreshes
 * each wheel's chassis-space position. Draw renders the chassis, wheel and suspension meshes from
 * that state. Save and Load store the AI settings, the chassis transform and per-wheel state in
 * one XML element.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SpeciesALRE.Instancing;
using System.IO;
using SpeciesALRE.UI;
using System.Xml;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// One rover: a chassis, four wheels stored by index 0 to 3, an AI object built around this
    /// instance, and the driving state that Update turns into wheel forces each frame.
    /// </summary>
    public class Rover : ISaveLoadable
    {
        #region Fields
        static public Model DefaultChassis, DefaultWheel, DefaultSuspension;

        /// <summary>
        /// Target wheel speed for forward driving; reverse uses half of it, and MoveToLocation
        /// scales it down near the target.
        /// </summary>
        float topSpeed = 10f;
        public bool isNew = true;
        /// <summary>
        /// Indexes the shared name list with the index picked in the constructor.
        /// </summary>
        public string Name {
            get {
                return roverNames[roverNameIndex];
            }
        }
        static public InstancedModel DefaultShadow;
        /// <summary>
        /// Stays -1 until the constructor picks an index from roverNames.Length.
        /// </summary>
        int roverNameIndex = -1;
        /// <summary>
        /// Filled by InitialiseNameLibrary, which has to run before any Rover is constructed,
        /// because the constructor reads roverNames.Length.
        /// </summary>
        static public string[] roverNames;

        /// <summary>
        /// Models used by Draw; the wheel and suspension meshes are each drawn once per wheel.
        /// </summary>
        Model chassisModel, wheelModel, suspensionModel;

        /// <summary>
        /// Built in the constructor with this rover; Save and Load read and write its prioritiser
        /// settings.
        /// </summary>
        public RoverAI AI;

        FakeShadow shadow;
        public FakeShadow Shadow
        {
            get { return shadow; }
            set { shadow = value; }
        }

        public RoverChassis Chassis
        {
            get { return chassis; }
            set { chassis = value; }
        }

        /// <summary>
        /// Wheels 0 and 1 sit at Z -22.5, which is the XNA forward side, and wheels 2 and 3 sit at
        /// Z +22.5. Save and Load match wheels to XML elements by this index.
        /// </summary>
        public RoverWheel[] wheels = new RoverWheel[4];

        float temperature = 0f;
        /// <summary>
        /// Latches after the first nursery message so it is shown only once. No shown code resets
        /// it.
        /// </summary>
        bool trappedInNursery = false;

        RoverChassis chassis;
        /// <summary>
        /// Only the X component is ever non-zero, since it is Vector3.Left scaled by turnInput.
        /// </summary>
        Vector3 steerDir = Vector3.Zero;
        /// <summary>
        /// Persists between frames. Update overwrites it only while beingDriven is true; otherwise
        /// it keeps whatever MoveToLocation or StopMoving last set.
        /// </summary>
        float speed = 0f;

        /// <summary>
        /// True for direct driving, where Update derives speed from the drive and reverse flags.
        /// False when MoveToLocation controls speed.
        /// </summary>
        bool beingDriven = false;
        bool drive = false;
        bool reverse = false;
        bool turnLeft = false;
        bool turnRight = false;
        /// <summary>
        /// Grows by 0.05 per frame while a turn flag is held and decays by 5% per frame. Holding a
        /// turn settles at x = (x + 0.05) * 0.95, so x = 0.95.
        /// </summary>
        float turnInput = 0f;
        /// <summary>
        /// Cleared by every input method. MoveToLocation sets it near the target, and each wheel
        /// then multiplies its traction correction by brakeTread.
        /// </summary>
        bool brake = false;

        float drawTimer = 0;

        /// <summary>
        /// Frames left in the AI reverse manoeuvre. MoveToLocation sets it to 30 and counts it down
        /// once per call.
        /// </summary>
        int AIreverse = 0;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new instance of Rover.
        /// </summary>
        public Rover(Model Chassis, Model Wheel, Model Suspension, Vector3 position)
        {
            // The chassis has to exist first because each wheel constructor reads
            // chassis.position.
            chassis = new RoverChassis(position);

            // Arguments: rest position in chassis space, forward vector, suspension anchor,
            // steering factor and index. The front pair steers with factor -1 and the rear pair
            // with 0.4, so the rear wheels turn the opposite way at 40% of the front angle.
            wheels[0] = new RoverWheel(chassis, new Vector3(22.5f, -15f, -22.5f), Vector3.Forward, new Vector3(13.5f, -2f, 36f), -1f, 0);
            wheels[1] = new RoverWheel(chassis, new Vector3(-22.5f, -15f, -22.5f), Vector3.Forward, new Vector3(-13.5f, -2f, 36f), -1f, 1);
            wheels[2] = new RoverWheel(chassis, new Vector3(22.5f, -15f, 22.5f), Vector3.Forward, new Vector3(13.5f, -2f, -26f), 0.4f, 2);
            wheels[3] = new RoverWheel(chassis, new Vector3(-22.5f, -15f, 22.5f), Vector3.Forward, new Vector3(-13.5f, -2f, -26f), 0.4f, 3);

            chassisModel = Chassis;
            wheelModel = Wheel;
            suspensionModel = Suspension;

            // Created after the chassis and wheels, so the AI receives a fully built rover.
            AI = new RoverAI(this);

            shadow = new FakeShadow();

            // Throws if InitialiseNameLibrary has not filled roverNames yet.
            roverNameIndex = GameRandom.Next(roverNames.Length);
        } 
        #endregion

        #region ReactionMethods + ClimateGrowthFactorReaction
        /// <summary>
        /// Controls the accelleration and motion of wheels on the Rover.
        /// </summary>
        public void AcceptInput(bool drive, bool reverse, bool turnRight, bool turnLeft)
        {
            // Direct control: marks the rover as driven so that Update computes speed from these
            // flags each frame until another input call changes them.
            brake = false;
            beingDriven = true;
            this.drive = drive;
            this.reverse = reverse;
            this.turnLeft = turnLeft;
            this.turnRight = turnRight;
        }

        /// <summary>
        /// Accepts camera-direction-sensitive input.
        /// </summary>
        internal void AcceptIndirectInput(bool drive, bool reverse, bool turnRight, bool turnLeft, Vector3 cameraDirection)
        {
            // Camera-relative control. Forward hands the rover to MoveToLocation, reverse drives
            // it directly with left and right swapped, and no input just drops drive and reverse.
            brake = false;
            if (drive)
            {
                beingDriven = false;
                // Aims at a point 50000 units along the camera direction. That is far beyond the
                // 600-unit full-speed radius, and MoveToLocation only uses its X and Z.
                MoveToLocation(Chassis.position + cameraDirection * 50000f);
            }
            else if (reverse)
            {
                beingDriven = true;
                this.drive = drive;
                this.reverse = reverse;
                this.turnLeft = turnRight;
                // While reversing, the turn flags are swapped.
                this.turnRight = turnLeft;
            }
            else
            {
                beingDriven = true;
                this.drive = false;
                this.reverse = false;
            }
        }

        /// <summary>
        /// Controls the motion of the rover, and checks for collisions
        /// </summary>
        public void Update(World world, RoverList roverList)
        {
            // Both are cleared here because each wheel's StepPhysics adds into them and
            // chassis.StepPhysics consumes them in this same call.
            chassis.force = Vector3.Zero;
            chassis.torque = Quaternion.Identity;

            // Control scheme
            if (turnLeft)
                turnInput += 0.05f;
            else if (turnRight)
                turnInput -= 0.05f;

            // Decays steering on every frame, including frames where MoveToLocation changed
            // turnInput.
            turnInput *= 0.95f;
            steerDir = Vector3.Left * turnInput;

            if (beingDriven)
            {
                // Releasing drive and reverse gives zero speed, so the wheels' traction pulls the
                // velocity toward zero.
                speed = 0f;

                if (drive)
                    speed = topSpeed;
                else if (reverse)
                    speed = -topSpeed * 0.5f;
            }


            // The wheels have to step before the chassis, since their suspension forces and
            // torques feed chassis.StepPhysics.
            foreach (RoverWheel wheel in wheels)
            {
                wheel.StepPhysics(world, chassis, speed, steerDir, brake);
            }

            // Integrates the chassis and rebuilds its transform and inverses from the new position
            // and rotation.
            chassis.StepPhysics(world, roverList);


            // Re-expresses each wheel position relative to the moved chassis. Draw uses this to
            // size the suspension meshes.
            foreach (RoverWheel wheel in wheels)
            {
                wheel.wheelposition_ChassisSpace = Vector3.Transform(wheel.wheelPosition, chassis.inverseTransform);
            }

            // The message text depends on whether the player was driving. The trappedInNursery
            // flag stops it from repeating.
            if (!trappedInNursery && world.Nursery.WithinNursery(chassis.position))
            {
                if (beingDriven)
                    UIManager.CurrentInstance.MessagingHandler.AddMessage("And now you've trapped yourself in the nursery. Why would you do that? Seriously, what was " +
                        "going through your head?", true, new Vector3(1.0f, 1.0f, 0.0f));
                else
                    UIManager.CurrentInstance.MessagingHandler.AddMessage("Um... there's a rover in the nursery. Just thought you should know.", true, new Vector3(1.0f, 1.0f, 0.0f));
                trappedInNursery = true;
            } 

        }
        #endregion

        #region Rendering Methods
        /// <summary>
        /// Draws three mesh sets with the same camera, fog and three-light setup. The wheel and
        /// suspension meshes are redrawn for each wheel with a new World matrix.
        /// </summary>
        public void Draw(
            GameCamera cCamera, QuadTerrain terrain, Color fogColour, Vector3 sunlightVector)
        {
            // drawTimer advances by 0.05 per Draw call.
            drawTimer += 0.05f;
             
            // Draw the rover itself
            foreach (ModelMesh mesh in chassisModel.Meshes)
            {
                foreach (BasicEffect pEffect in mesh.Effects)
                {
                    // Model-space fix-up (scale 0.75, a -90° turn about X, a lift of 18 units),
                    // followed by the chassis world transform.
                    pEffect.World = Matrix.CreateScale(0.75f) *
                                   Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateTranslation(0, 18, 0) * chassis.transform;
                    pEffect.View = cCamera.ViewMatrix;
                    pEffect.Projection = cCamera.ProjectionMatrix;

                    pEffect.FogEnabled = true;
                    pEffect.FogColor = fogColour.ToVector3();
                    // Fog begins at 62.5% and is full at 90% of the far clip distance. For a far
                    // plane of 10000, that is 6250 to 9000.
                    pEffect.FogStart = cCamera.farClipPlane * 0.625f;
                    pEffect.FogEnd = cCamera.farClipPlane * 0.9f;

                    pEffect.EnableDefaultLighting();
                    // Black ambient light, so unlit faces get light only from the three
                    // directional lights.
                    pEffect.AmbientLightColor = Color.Black.ToVector3();

                    // Light 0 is set to -sunlightVector, light 1 (a dim blue fill at 40%) to
                    // sunlightVector, and light 2 points straight down.
                    pEffect.DirectionalLight0.Direction = -sunlightVector;
                    pEffect.DirectionalLight1.Direction = sunlightVector;
                    pEffect.DirectionalLight2.Direction = Vector3.Down;

                    pEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
                    pEffect.DirectionalLight1.DiffuseColor = Color.LightSteelBlue.ToVector3() * 0.4f;
                    pEffect.DirectionalLight2.DiffuseColor = Color.Gray.ToVector3();
                }
                mesh.Draw();
            }


            // Draw the wheels
            foreach (ModelMesh mesh in wheelModel.Meshes)
            {
                foreach (BasicEffect pEffect in mesh.Effects)
                {
                    pEffect.View = cCamera.ViewMatrix;
                    pEffect.Projection = cCamera.ProjectionMatrix;

                    pEffect.FogEnabled = true;
                    pEffect.FogColor = fogColour.ToVector3();
                    pEffect.FogStart = cCamera.farClipPlane * 0.625f;
                    pEffect.FogEnd = cCamera.farClipPlane * 0.9f;

                    pEffect.EnableDefaultLighting();
                    pEffect.AmbientLightColor = Color.Black.ToVector3();

                    pEffect.DirectionalLight0.Direction = -sunlightVector;
                    pEffect.DirectionalLight1.Direction = sunlightVector;
                    pEffect.DirectionalLight2.Direction = Vector3.Down;

                    pEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
                    pEffect.DirectionalLight1.DiffuseColor = Color.LightSteelBlue.ToVector3() * 0.4f;
                    pEffect.DirectionalLight2.DiffuseColor = Color.Gray.ToVector3();
                }

                // One mesh is drawn four times. The effects' World matrix is replaced before each
                // mesh.Draw, so each draw shows one wheel.
                foreach (RoverWheel wheel in wheels)
                {
                    RoverWheel wheelCopy = wheel;
                    foreach (BasicEffect pEffect in mesh.Effects)
                    {

                        // forwardAmount is the accumulated rolling angle. Its sign is flipped for
                        // wheels on the negative X side, and the result is passed as the roll
                        // argument.
                        float yaw = wheelCopy.forwardAmount;
                        if (wheelCopy.optimalWheelPosition.X < 0f)
                            yaw = -wheelCopy.forwardAmount;

                        // The steering yaw is -steerDir.X times the wheel's factor. X / |X| is ±1
                        // because every wheel's rest X is ±22.5, so the wheel turns ±90° to face
                        // outward. The final translation uses the wheel's own world position, not
                        // the chassis position.
                        pEffect.World = Matrix.CreateFromYawPitchRoll(-steerDir.X * wheelCopy.SteerAmount, 0.0f, yaw) *
                                        Matrix.CreateRotationY(MathHelper.PiOver2 * wheelCopy.optimalWheelPosition.X / Math.Abs(wheelCopy.optimalWheelPosition.X)) *
                                        Matrix.CreateTranslation(0f, 10f, 0f)
                                        * chassis.rotationMatrix * Matrix.CreateTranslation(wheelCopy.wheelPosition);
                    }
                    mesh.Draw();
                }
                
            }


            // draw the suspenders
            foreach (ModelMesh mesh in suspensionModel.Meshes)
            {
                foreach (BasicEffect pEffect in mesh.Effects)
                {
                    pEffect.View = cCamera.ViewMatrix;
                    pEffect.Projection = cCamera.ProjectionMatrix;

                    pEffect.FogEnabled = true;
                    pEffect.FogColor = fogColour.ToVector3();
                    pEffect.FogStart = cCamera.farClipPlane * 0.625f;
                    pEffect.FogEnd = cCamera.farClipPlane * 0.9f;

                    pEffect.EnableDefaultLighting();
                    pEffect.AmbientLightColor = Color.Black.ToVector3();

                    pEffect.DirectionalLight0.Direction = -sunlightVector;
                    pEffect.DirectionalLight1.Direction = sunlightVector;
                    pEffect.DirectionalLight2.Direction = Vector3.Down;

                    pEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
                    pEffect.DirectionalLight1.DiffuseColor = Color.LightSteelBlue.ToVector3() * 0.4f;
                    pEffect.DirectionalLight2.DiffuseColor = Color.Gray.ToVector3();
                }

                foreach (RoverWheel wheel in wheels)
                {
                    RoverWheel wheelCopy = wheel;
                    foreach (BasicEffect pEffect in mesh.Effects)
                    {
                        // Per-axis ratio of the current arm (wheel minus anchor) to the rest arm.
                        // For wheel 0 the rest arm is (9, -13, -58.5). At rest every ratio is 1,
                        // giving a scale of 0.35 + 1/3 ≈ 0.68. If the Y arm compresses to -6.5,
                        // the Y ratio is 0.5 and the Y scale is about 0.52. None of the four rest
                        // arms has a zero component.
                        var suspensionScale = (wheelCopy.wheelposition_ChassisSpace - wheelCopy.suspensionConnection) / (wheelCopy.optimalWheelPosition - wheelCopy.suspensionConnection);

                        Matrix reverseX = Matrix.Identity;
                        // X * Z is positive for wheels 1 and 2. Their suspension mesh is mirrored
                        // across the X = 0 plane; wheels 0 and 3 are not mirrored.
                        if(wheelCopy.optimalWheelPosition.X * wheelCopy.optimalWheelPosition.Z > 0)
                            reverseX = Matrix.CreateReflection(new Plane(Vector3.Left, 0f));

                        // Orients the mesh, mirrors it when needed, stretches it by the arm ratio,
                        // turns it outward, then places it like the wheel.
                        pEffect.World = Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateRotationY(MathHelper.PiOver2) * reverseX *
                                        Matrix.CreateScale(Vector3.One * 0.35f + suspensionScale / 3f) *
                                        Matrix.CreateRotationY(MathHelper.PiOver2 * wheelCopy.optimalWheelPosition.X / Math.Abs(wheelCopy.optimalWheelPosition.X)) *
                                        Matrix.CreateTranslation(0f, 10f, 0f)
                                        * chassis.rotationMatrix * Matrix.CreateTranslation(wheelCopy.wheelPosition);
                    }

                    mesh.Draw();
                }

            }
        }
        #endregion

        #region RoverDriving
        /// <summary>
        /// Treats the plane as the points x with Normal·x = D. This is why ReflectWheelOffTerrain
        /// flips a plane's normal but keeps its D. For a ray from (0,5,0) pointing down and plane
        /// (Up, 0), the numerator is -5, the denominator is -1, and t = 5. It returns null only for
        /// exactly parallel rays; a negative t is returned as is.
        /// </summary>
        private static float? RayPlaneIntersection(ref Ray ray, ref Plane plane)
        {
            Vector3 point = (plane.D * plane.Normal);
            float denominator = Vector3.Dot(plane.Normal, ray.Direction);
            if (denominator == 0)
                return null;// we are paraller

            float numerator = Vector3.Dot(plane.Normal, point - ray.Position);
            float t = numerator / denominator;

            return t;
        }

        /// <summary>
        /// Directs the rover toward a given creature.
        /// </summary>
        public void MoveToEntity(Entity creature)
        {
            // Clears direct driving first, so that Update keeps the speed set by MoveToLocation.
            beingDriven = false;
            MoveToLocation(creature._position);
        }

        /// <summary>
        /// Steers by nudging turnInput and sets speed directly. If beingDriven is still true,
        /// Update overwrites this speed on the next frame.
        /// </summary>
        public void MoveToLocation(Vector3 location)
        {

            // Where are we going?
            float directionX = chassis.position.X - location.X;
            // Points from the target to the rover, which is opposite to the direction of travel.
            float directionZ = chassis.position.Z - location.Z;
            Vector2 movementDirection = new Vector2(directionX, directionZ);
            movementDirection.Normalize();

            brake = false;


            // east
            float angle1 = (float)Math.Atan2(chassis.rotationMatrix.Forward.X, chassis.rotationMatrix.Forward.Z);
            // east
            Vector2 roverDirection = new Vector2(chassis.rotationMatrix.Forward.X, chassis.rotationMatrix.Forward.Z);
            // Ranges from 0 to 2. When the rover faces the target, the dot product is -1 and
            // opposition is 0. When the target is directly behind, opposition is 2. The turn step
            // below is scaled by it, so an aimed rover gets no correction.
            float opposition = 1 + Vector2.Dot(movementDirection, roverDirection);




            // west
            float angle2 = (float)Math.Atan2(directionX, directionZ);
            // because angle1's range of 0-PI means overflow does not occur when subtracting post-PI directions,
            // rover will attempt to jump-cut when turning around, so we add a PI to angle1 to retrieve the desired outcome
            float angle = (float)((angle1 + Math.PI) - angle2);

            // Angles in (0, π-0.05) add to the turn, and (π-0.05, π-0.01) is a band with no
            // change. Angles above 2π also add; everything else subtracts. Each step is opposition
            // × 0.1.
            if (angle < Math.PI - 0.01f && angle > 0.0f)
            {
                if (angle < (Math.PI - 0.05f))
                {
                    turnInput += opposition * 0.1f;
                }
            }
            else
            {
                if (angle > (Math.PI * 2))
                {
                    turnInput += opposition * 0.1f;
                }
                else
                {
                    turnInput -= opposition * 0.1f;
                }
            }      

            // Full speed beyond 600 units; inside that, speed is linear in distance. With topSpeed
            // 10, a target 300 units away gives 5.
            if (new Vector2(directionX, directionZ).Length() > 600f)
                speed = topSpeed;
            else
            {
                speed = new Vector2(directionX, directionZ).Length() / 600f * topSpeed;

                if (new Vector2(directionX, directionZ).Length() < 200f)
                {
                    // Within 200 units, a tenth of topSpeed is subtracted and the brake is set. At
                    // 150 units: 2.5 - 1 = 1.5. At 50 units: 0.83 - 1, clamped to 0.
                    speed = Math.Max(speed - topSpeed * 0.1f, 0f);
                    brake = true;
                }

                // Opposition above 1 means the target is behind the rover's heading, which starts
                // 30 calls of reversing. This happens only within 600 units.
                if (opposition > 1f)
                    AIreverse = 30;

                if (AIreverse > 0)
                {
                    // While counting down, speed is the negated reduced speed and turnInput is
                    // negated on every call.
                    speed = 	-Math.Max(speed - topSpeed * 0.1f, 0f);
                    turnInput = -turnInput;
                    AIreverse--;
                }
            }
        }
        #endregion

        #region Initializers
        /// <summary>
        /// Self explanatory
        /// </summary>
        internal static void InitialiseNameLibrary()
        {
            // Reads the list from a path under the application base directory.
            StreamReader preImport = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\Libraries\\RoverNames.txt"));
            string postImport = preImport.ReadToEnd();
            // Splits only on CRLF. A file with LF-only line endings becomes a single name, and a
            // trailing CRLF adds an empty last entry.
            roverNames = postImport.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            preImport.Close();
        }
        #endregion

        #region Others
        /// <summary>
        /// stop in a stupid way
        /// </summary>
        internal void StopMoving()
        {
            // Only zeroes speed. If beingDriven and drive are still set, the next Update restores
            // topSpeed.
            speed = 0.0f;
        }
        #endregion

        /// <summary>
        /// Writes one Rover element with attributes, then a ChassisTransform child and one child
        /// per wheel. Load reads the same layout.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Rover");
            writer.WriteAttribute("Velocity", Chassis.velocity);
            writer.WriteAttribute("SelectionMode", (int)AI.ArtificialSelectionMode);

            // Encodes the active prioritiser by runtime type, tested in this order. Any other type
            // is written as 3, which Load maps to the population-control prioritiser.
            if (AI.Prioritiser is CreaturePrioritiser_Stat)
                writer.WriteAttribute("Prioritiser", 0);
            else if (AI.Prioritiser is TreePrioritiser_Stat)
                writer.WriteAttribute("Prioritiser", 1);
            else if (AI.Prioritiser is CreaturePrioritiser_ByTarget)
                writer.WriteAttribute("Prioritiser", 2);
            else
                writer.WriteAttribute("Prioritiser", 3);
            writer.WriteAttribute("Modifier", (int)AI.Prioritiser.Modifier);
            writer.WriteAttribute("HighLow", (int)AI.Prioritiser.HighLowTargetMode);
            // The settings of all prioritisers are written, not only the active one, so each keeps
            // its settings across a reload.
            writer.WriteAttribute("TargetStat", AI.StatPrioritiser.TargetStatistic);
            writer.WriteAttribute("TargetPopulation", AI.PopulationControlPrioritiser.TargetPopulation);
            writer.WriteAttribute("TargetTreeStat", (int)AI.TreeStatPrioritiser.TreeStat);

            writer.WriteStartElement("ChassisTransform");
            // Only the full transform is stored. Load derives the position, rotation and both
            // inverses from it.
            writer.WriteString(Chassis.transform.ToStringInvariant());
            writer.WriteEndElement();
            foreach (RoverWheel wheel in wheels)
                wheel.Save(writer);
            writer.WriteEndElement();
        }

        public void Load(XmlNode node)
        {
            // A missing attribute makes the indexer return null, so .Value throws. int.Parse
            // throws on non-numeric text.
            Chassis.velocity = Vector3Parser.Parse(node.Attributes["Velocity"].Value);
            AI.ArtificialSelectionMode = (RoverTaskType)int.Parse(node.Attributes["SelectionMode"].Value);

            int prioritiserType = int.Parse(node.Attributes["Prioritiser"].Value);
            // Reverses the 0 to 3 encoding from Save. Any value other than 0, 1 or 2 selects the
            // population-control prioritiser.
            if (prioritiserType == 0)
                AI.Prioritiser = AI.StatPrioritiser;
            else if (prioritiserType == 1)
                AI.Prioritiser = AI.TreeStatPrioritiser;
            else if (prioritiserType == 2)
                AI.Prioritiser = AI.TargetPrioritiser;
            else
                AI.Prioritiser = AI.PopulationControlPrioritiser;
            // Runs after the active prioritiser is chosen, so the modifier and high/low mode land
            // on that prioritiser.
            AI.Prioritiser.SetModifier((PriorityModifier)int.Parse(node.Attributes["Modifier"].Value));
            AI.Prioritiser.HighLowTargetMode = (TargetMode)int.Parse(node.Attributes["HighLow"].Value);
            AI.StatPrioritiser.TargetStatistic = node.Attributes["TargetStat"].Value;
            AI.PopulationControlPrioritiser.TargetPopulation = int.Parse(node.Attributes["TargetPopulation"].Value);
            AI.TreeStatPrioritiser.TreeStat = (TreeStat)int.Parse(node.Attributes["TargetTreeStat"].Value);

            // Holds the parsed transform; the loop replaces it when a ChassisTransform child is
            // present.
            Matrix transform = Matrix.Identity;
            Vector3 position, scale;
            Quaternion rotation;
            foreach (XmlNode childNode in node)
            {
                switch(childNode.LocalName)
                {
                    case "ChassisTransform":
                        transform = MatrixParser.Parse(childNode.InnerText);
                        Chassis.transform = transform;
                        // Scale is discarded. Position and rotation are split out because the
                        // chassis keeps them in separate fields.
                        transform.Decompose(out scale, out rotation, out position);
                        Chassis.position = position;
                        Chassis.rotationMatrix = Matrix.CreateFromQuaternion(rotation);
                        // Both inverses are rebuilt here because the wheels read them before the
                        // chassis next steps.
                        Chassis.inverseTransform = Matrix.Invert(transform);
                        Chassis.inverseRotationMatrix = Matrix.Invert(Chassis.rotationMatrix);
                        break;
                    default:
                        // Each other child is matched by name to a wheel (Wheel0 to Wheel3).
                        // Children with unknown names are ignored.
                        foreach (RoverWheel wheel in wheels)
                        {
                            if (childNode.LocalName == "Wheel" + wheel.index)
                                wheel.Load(childNode);
                        }
                        break;
                }
            }

            ((RoverButtonList)UIManager.CurrentInstance.ControlAccess["RoverButtonList"]).retreiveRoverStats = true;
        }

        /// <summary>
        /// A wheel is a point mass in world space. A spring pulls it toward its rest position in
        /// chassis space, and the equal and opposite force goes to the chassis.
        /// </summary>
        public class RoverWheel : ISaveLoadable
        {
            public float SteerAmount
            {
                get { return steerAmount; }
                set { steerAmount = value; }
            }

            #region Fields
            /// <summary>
            /// Rest position relative to the chassis, used as the suspension spring target.
            /// </summary>
            public Vector3 optimalWheelPosition;
            /// <summary>
            /// Current world position, advanced by ReflectWheelOffTerrain each step.
            /// </summary>
            public Vector3 wheelPosition;
            public Vector3 wheelForwardVector;
            /// <summary>
            /// By storing world position from the last frame, then converting it into Chassis space relative to the
            /// updated chassis position, we can use that to
            /// </summary>
            public Vector3 wheelposition_ChassisSpace;

            /// <summary>
            /// Anchor of the suspension arm in chassis space; only Draw reads it.
            /// </summary>
            public Vector3 suspensionConnection;

            int wheelIndex;
            public int index { get => wheelIndex; private set => wheelIndex = value; }

            /// <summary>
            /// Wheel force is divided by this mass before it is added to velocity.
            /// </summary>
            public float mass = 1.25f;

            public Vector3 force = Vector3.Zero;
            public Vector3 velocity = Vector3.Zero;

            float steerAmount = 0f;
            /// <summary>
            /// Share of the velocity along the plane normal kept after a bounce. With 0.1, 90% of
            /// it is removed.
            /// </summary>
            public float elasticity = 0.1f;
            /// <summary>
            /// tread scales traction along the wheel's Z axis and sideTread along its X axis.
            /// brakeTread multiplies the whole correction while braking.
            /// </summary>
            public float tread = 0.7f;
            public float sideTread = 0.5f;
            public float brakeTread = 10f;

            /// <summary>
            /// Spring factor on the vertical offset, followed by the velocity damping factor.
            /// wheelHold is the factor on the two horizontal offset axes.
            /// </summary>
            public float suspensionHardness = 0.9f;
            public float suspensionClamp = 10f;
            public float suspensionDampening = 4f;

            public float wheelHold = 5f;

            Vector3 kineticForce = Vector3.Zero;

            /// <summary>
            /// Accumulated rolling angle, advanced from forward speed and read by Draw.
            /// </summary>
            public float forwardAmount = 0f;

            /// <summary>
            /// Result of the previous step's ground test. It decides whether traction applies in
            /// the next step.
            /// </summary>
            bool touchingGround = false;
            #endregion

            #region Constructor
            public RoverWheel(RoverChassis chassis, Vector3 OptimalWheelPosition, Vector3 WheelForwardVector,
                                Vector3 Suspension, float steerAmount, int index)
            {
                this.index = index;
                optimalWheelPosition = OptimalWheelPosition;
                // Adds the chassis position without rotating, since the chassis starts with an
                // identity rotation.
                wheelPosition = optimalWheelPosition + chassis.position;

                wheelForwardVector = WheelForwardVector;
                this.steerAmount = steerAmount;

                suspensionConnection = Suspension;
            }
            #endregion


            #region Methods
            /// <summary>
            /// Builds one force from traction, water, suspension and map edges, integrates it with
            /// gravity, then resolves fences and terrain. The suspension reaction goes into the
            /// chassis force and torque.
            /// </summary>
            public void StepPhysics(World world, RoverChassis chassis, float driveSpeed, Vector3 steerDirection, bool brake)
            {
                force = Vector3.Zero;

                // First, the 3D movement vector of the wheel must be decided.
                var roverForward = wheelForwardVector + steerDirection * steerAmount;
                // Chassis-space drive direction. For a front wheel with turnInput 0.95, it is
                // (0.95, 0, -1) normalized, about (0.69, 0, -0.73).
                roverForward.Normalize();

                // Retrieve the normal of the ground at the location that the wheel touches.
                var groundNormal = world.terrain.getNormalSmooth(wheelPosition.X, wheelPosition.Z);
                // The Y and Z components are swapped before use, so the vertical part comes from
                // the third component returned.
                groundNormal = new Vector3(groundNormal.X, groundNormal.Z, groundNormal.Y);
                groundNormal.Normalize();

                // Put everything into rover space. This makes the velocity measurement more accurate.
                Vector3 roversVelocity = Vector3.Transform(velocity, chassis.inverseRotationMatrix);

                bool onWaterPlane = false;
                // Counts as in water whenever the wheel is below the water height.
                if (wheelPosition.Y < world.waterPlane.waterHeight)
                    onWaterPlane = true;

                // This hard codes the z-zero plane (sea level) as the default 'spherical' shape.
                Plane icePlane = new Plane(0, 1, 0, 0);
                // For the Ice Plane however, we do check the actual conditions of the terrain, at this location.
                Vector2 paintPosition = new Vector2(wheelPosition.X, wheelPosition.Z);
                // Below 0.21 on this reading, the ice plane is raised to the water height, making
                // frozen water a solid floor.
                float temperature = world.vegeGrid.GetFertilityTemperatureAtLocation(paintPosition, world.terrain.AbsoluteTerrainWidth).ToVector2().X;
                if (temperature < 0.21f) // glacier baby! biome, yeah!
                {
                    // In the ice caps, there is a fictional icey Y-zero plane. This is a clutch, but it should be okay.
                    icePlane = new Plane(0, 1, 0, world.waterPlane.waterHeight);
                }

                // Traction needs ground contact from the last step, or water.
                if (touchingGround || onWaterPlane)
                {
                    // The rover will accellerate up to speed, and decellerate using this fake friction.
                    // Eventually, optimum speed perpendicular to optimak vector may be achieved
                    var optimalWheelMovement = ((roverForward * driveSpeed) - roversVelocity) * 0.1f;
                    // Moves a tenth of the way toward the target velocity, scaled per axis. From
                    // rest at speed 10 straight ahead: (0, 0, -10) × 0.1 = -1, times 0.7 gives
                    // -0.7. After dividing by the mass 1.25, that is a 0.56 velocity change.
                    optimalWheelMovement.X *= sideTread;
                    optimalWheelMovement.Z *= tread;

                    // Multiplying by 10 means the wheel reaches its target velocity within about
                    // one step. When speed is near 0, that stops it quickly.
                    if (brake)
                        optimalWheelMovement *= brakeTread;

                    // Traction is computed in chassis space and rotated back to world space here.
                    var accModelMovement = Vector3.Transform(optimalWheelMovement, chassis.rotationMatrix);
                    force += accModelMovement;
                }


                // Rolling angle grows with the chassis-relative forward velocity.
                forwardAmount += roversVelocity.Z * 0.05f;
                

                if (onWaterPlane)
                {
                    // In water, lift is 35% of the horizontal traction plus buoyancy proportional
                    // to depth, and 5% of the velocity is removed as drag.
                    force.Y = (float)Math.Sqrt(force.X * force.X + force.Z * force.Z) * 0.35f;
                    force.Y += (world.waterPlane.waterHeight - wheelPosition.Y) * 0.0015f;
                    force -= velocity * 0.05f;
                }

                // Measured against the chassis transform from the previous chassis step.
                wheelposition_ChassisSpace = Vector3.Transform(wheelPosition, chassis.inverseTransform);

                // Spring displacement toward the rest position, minus damping on the wheel's
                // velocity relative to the chassis, in chassis space.
                var newCSWheelPosition = optimalWheelPosition - wheelposition_ChassisSpace -
                                   Vector3.Transform(velocity - chassis.velocity, chassis.inverseRotationMatrix) * suspensionDampening;

                newCSWheelPosition.Y *= suspensionHardness;
                newCSWheelPosition.X *= wheelHold;
                newCSWheelPosition.Z *= wheelHold;



                var resultingOptimalWheelHold = Vector3.Transform(newCSWheelPosition, chassis.rotationMatrix);
                // Equal and opposite: 1% of the hold force goes to the wheel and the same amount
                // is taken from the chassis.
                force += resultingOptimalWheelHold * 0.01f;

                chassis.force -= resultingOptimalWheelHold * 0.01f;

                // This should spin the wheel to match with its suspension position.
                if (resultingOptimalWheelHold.LengthSquared() > 0.00001f)
                {
                    var torVec1 = chassis.position - wheelPosition;
                    torVec1.Normalize();
                    var torVec2 = resultingOptimalWheelHold;
                    torVec2.Normalize();
                    var crossVec = Vector3.Cross(torVec1, torVec2);
                    crossVec.Normalize();
                    chassis.torque *= Quaternion.CreateFromAxisAngle(crossVec, 0.002f * resultingOptimalWheelHold.Length());
                }



                // Confine to map bounds.
                if (world.currentBackgroundSetting.HasInvisibleWalls)
                {
                    // Pushes back in proportion to the overshoot past each edge. A wheel 50 units
                    // past an edge gets 0.5 of force back.
                    if (wheelPosition.X < world.terrain.AbsoluteTerrainWidth * MapBoundaries.LowerEdge)
                    {
                        force.X -= (wheelPosition.X - world.terrain.AbsoluteTerrainWidth * MapBoundaries.LowerEdge) * 0.01f;
                    }

                    if (wheelPosition.X > world.terrain.AbsoluteTerrainWidth * MapBoundaries.UpperEdge)
                    {
                        force.X -= (wheelPosition.X - world.terrain.AbsoluteTerrainWidth * MapBoundaries.UpperEdge) * 0.01f;
                    }

                    if (wheelPosition.Z < world.terrain.AbsoluteTerrainWidth * MapBoundaries.LowerEdge)
                    {
                        force.Z -= (wheelPosition.Z - world.terrain.AbsoluteTerrainWidth * MapBoundaries.LowerEdge) * 0.01f;
                    }
                    if (wheelPosition.Z > world.terrain.AbsoluteTerrainWidth * MapBoundaries.UpperEdge)
                    {
                        force.Z -= (wheelPosition.Z - world.terrain.AbsoluteTerrainWidth * MapBoundaries.UpperEdge) * 0.01f;
                    }
                }

                
                // Put velocity onto a wheel
                velocity += force / mass;

                // Update Velocity
                velocity += world.gravitationalConstant;


                // Terrain point directly under the wheel, used for the fence height test, the
                // ground plane and the final clamp.
                Vector3 currentTerrainPosition = new Vector3(wheelPosition.X, world.terrain.getHeight(wheelPosition.X, wheelPosition.Z), wheelPosition.Z);

                // Collide with fences. A bit like world-bounds.
                foreach (var fence in world.fenceList.Fences)
                {
                    // In fence space, the fence spans Z from 0 to -length, and the sign of X tells
                    // which side a point is on. Fences only apply within 90 units above the
                    // terrain.
                    var fenceMatrix = Matrix.Invert(fence.worldMatrix);
                    var roverChassisLocationInFenceSpace = Vector3.Transform(chassis.position, fenceMatrix);
                    var transformedWheelLocation = Vector3.Transform(wheelPosition, fenceMatrix);
                    var transformedVelocity = Vector3.Transform(wheelPosition + velocity, fenceMatrix);
                    if (wheelPosition.Y - currentTerrainPosition.Y < 90)
                        if (transformedWheelLocation.Z < 0 && transformedWheelLocation.Z > -fence.direction.Length())
                        {
                            // A wheel that has ended up on the other side of the fence from its
                            // chassis is moved back to 0.5 units on the chassis side.
                            if (roverChassisLocationInFenceSpace.X < 0 && transformedWheelLocation.X > 0)
                            {
                                wheelPosition = Vector3.Transform(new Vector3(-0.5f, transformedWheelLocation.Y, transformedWheelLocation.Z), fence.worldMatrix);
                            }
                            else if (roverChassisLocationInFenceSpace.X > 0 && transformedWheelLocation.X < 0)
                            {
                                wheelPosition = Vector3.Transform(new Vector3(0.5f, transformedWheelLocation.Y, transformedWheelLocation.Z), fence.worldMatrix);
                            }

                            // If this step would carry the wheel across the fence, the velocity
                            // component along the fence's Left axis is removed and the position is
                            // moved back by twice that component.
                            if ((transformedWheelLocation.X < 0 && transformedVelocity.X > 0 || transformedWheelLocation.X > 0 && transformedVelocity.X < 0))
                            {
                                float transformedFloat = -Vector3.Dot(velocity, fence.worldMatrix.Left);
                                velocity += fence.worldMatrix.Left * transformedFloat;
                                wheelPosition += fence.worldMatrix.Left * transformedFloat * 2;
                            }
                        }
                }

                #region Reflect off the terrain
                // Moves the wheel by its velocity, bouncing off the ground or ice plane, and
                // updates touchingGround.
                ReflectWheelOffTerrain(world.terrain, groundNormal, currentTerrainPosition, icePlane);
                #endregion

                #region Particle effects
                // Particles appear only above a speed of 1.
                if (velocity.Length() > 1.0f)
                { 
                    // On ground, dust is emitted when there is no ice plane or the wheel is more
                    // than 1 unit above it; otherwise ice dust is emitted. The else pairs with the
                    // inner if.
                    if (touchingGround)
                        if (icePlane.D == 0 || wheelPosition.Y > icePlane.D + 1)
                        {
                            world.particleManager.wheelDustParticles.AddParticle(wheelPosition, 
                                Vector3.Zero);
                            // An extra large dust particle appears when the force's squared length
                            // exceeds 0.2.
                            if (force.LengthSquared() > 0.2f)
                                world.particleManager.largeWheelDustParticles.AddParticle(wheelPosition,
                                    Vector3.Zero);
                        }
                        else
                        {
                            world.particleManager.wheelIceDustParticles.AddParticle(wheelPosition,
                                                Vector3.Zero);
                        }

                    // Splashes appear only where the water is not frozen. Above a speed of 7, four
                    // large splashes are thrown outward at 25 times the horizontal velocity.
                    if (onWaterPlane && icePlane.D == 0)
                    {
                        Vector3 splashPosition = new Vector3(wheelPosition.X, world.waterPlane.waterHeight, wheelPosition.Z);
                        world.particleManager.splashParticles.AddParticle(splashPosition, Vector3.Zero);

                        if (velocity.Length() > 7.0f)
                            for (int i = 0; i < 4; i++)
                                world.particleManager.largeSplashParticles.AddParticle(splashPosition, 
                                    new Vector3(velocity.X * 25, 0f, velocity.Z * 25));
                    }
                }
                #endregion
            }

            /// <summary>
            /// Advances the wheel one step along its velocity. If that path crosses the local
            /// ground plane, the wheel is reflected at the crossing point.
            /// </summary>
            private void ReflectWheelOffTerrain(QuadTerrain terrain, Vector3 groundNormal, Vector3 currentTerrainPosition,
                                                Plane icePlane)
            {
                Vector3 velocityNormal = velocity;
                // A zero velocity is left as is, so Normalize never runs on a zero vector.
                if (velocityNormal != Vector3.Zero) velocityNormal.Normalize();
                float vLength = velocity.Length();
                Vector3 roverWheel = wheelPosition;
                Vector3 roverWheelVelocity = wheelPosition + velocity;

                Vector3 terrainHitPos = new Vector3(roverWheelVelocity.X, terrain.getHeight(roverWheelVelocity.X, roverWheelVelocity.Z), roverWheelVelocity.Z);

                Plane terrainPlane;


                // The sloped terrain plane is used when the ground lies above the ice plane.
                // Otherwise the flat ice plane is the floor. Without ice its D is 0, so terrain
                // below height 0 is treated as flat at height 0.
                if (icePlane.D < currentTerrainPosition.Y)
                {
                    // Near-vertical normals use the flat branch, because Up × normal would be a
                    // zero vector there.
                    if (groundNormal.Y < 0.99999f)
                    {
                        var v1 = currentTerrainPosition;
                        var v2 = currentTerrainPosition + Vector3.Cross(Vector3.Up, groundNormal);
                        // The second point lies along the level direction across the slope, and
                        // the third along the slope direction. All three lie in the tangent plane
                        // through the ground point.
                        var v3 = currentTerrainPosition + Vector3.Cross(groundNormal, Vector3.Cross(Vector3.Up, groundNormal));

                        terrainPlane = new Plane(v1, v2, v3);
                    }
                    else
                    {
                        // D is the negated height, as the three-point plane gives it, so that
                        // after the flip both planes sit at the ground.
                        terrainPlane = new Plane(Vector3.Up, -currentTerrainPosition.Y);
                    }
                    // Only the normal is negated, keeping D, which matches how
                    // RayPlaneIntersection reads a plane.
                    terrainPlane.Normal = -terrainPlane.Normal; // flip normal
                }
                else
                {
                    // On ice, the clamp below uses the ice height instead of the terrain height.
                    currentTerrainPosition = new Vector3(roverWheel.X, icePlane.D, roverWheel.Z);
                    terrainPlane = icePlane;
                }

                Ray velocityIntersectRay = new Ray(roverWheel, velocityNormal);

                // Contact requires a crossing ahead of the wheel, within this step's travel
                // distance, while moving against the ground normal.
                touchingGround = true;
                float? f = RayPlaneIntersection(ref velocityIntersectRay, ref terrainPlane);

                if (f == null) touchingGround = false;
                else if (f <= 0f) touchingGround = false;
                else if (Math.Abs((float)f) > Math.Abs(vLength)) touchingGround = false;
                else if (Vector3.Dot(groundNormal, velocityIntersectRay.Direction) > 0) touchingGround = false;

                if (touchingGround)
                {
                    // Reflect horizontally
                    var velocityReflection = Vector3.Reflect(velocityNormal, terrainPlane.Normal);
                    var terrainReflection = terrainPlane.Normal * Vector3.Dot(velocityReflection, terrainPlane.Normal);
                    velocityReflection += -(terrainReflection) * (1.0f - elasticity);
                    float howMuchVelocityConsumed = vLength - (float)f;

                    wheelPosition = roverWheel + velocityNormal * (float)f + howMuchVelocityConsumed * velocityReflection;
                    velocity = velocityReflection * vLength;

                }
                else
                {
                    // With no contact, the wheel moves its full velocity.
                    wheelPosition = roverWheelVelocity;
                }

                // Keeps the wheel 0.02 units above the ground and counts any resulting clamp as
                // contact.
                if (wheelPosition.Y < currentTerrainPosition.Y + 0.02f)
                {
                    touchingGround = true;
                    wheelPosition.Y = currentTerrainPosition.Y + 0.02f;
                }



            }

            /// <summary>
            /// Each wheel writes its own child element, named by index, holding its world position
            /// and velocity.
            /// </summary>
            public void Save(XmlWriter writer)
            {
                writer.WriteStartElement("Wheel" + index);
                writer.WriteAttribute("Position", wheelPosition);
                writer.WriteAttribute("Velocity", velocity);
                writer.WriteEndElement();
            }

            /// <summary>
            /// Load throws if either attribute is missing.
            /// </summary>
            public void Load(XmlNode wheelNode)
            {
                wheelPosition = Vector3Parser.Parse(wheelNode.Attributes["Position"].Value);
                velocity = Vector3Parser.Parse(wheelNode.Attributes["Velocity"].Value);
            }
        }

        #endregion

        /// <summary>
        /// The rigid body that the wheels hang from. It keeps its rotation, its world transform and
        /// cached inverses of both, which the wheels read every step.
        /// </summary>
        public class RoverChassis
        {
            public RoverChassis(Vector3 position)
            {
                this.position = position;
                transform = Matrix.CreateTranslation(position);
                inverseTransform = Matrix.Invert(transform);
            }


            #region Fields
            // for the combination of all other components
            public Matrix rotationMatrix = Matrix.Identity;
            public Matrix inverseRotationMatrix = Matrix.Invert(Matrix.Identity);   //optimisation step, to reduce the amount of calculation done only matrix inverses are done twice. Consider it cached.

            public Vector3 position = Vector3.Zero;
            /// <summary>
            /// The constructor sets both from the position, as the wheels read them before the
            /// first StepPhysics call, which rebuilds them from then on.
            /// </summary>
            public Matrix transform = Matrix.CreateTranslation(5500f, 1300f, 5500f);
            public Matrix inverseTransform = Matrix.Invert(Matrix.CreateTranslation(5500f, 1300f, 5500f));

            /// <summary>
            /// Chassis force is divided by this mass before it is added to velocity.
            /// </summary>
            public float mass = 1.4f;

            /// <summary>
            /// Filled by the wheels and by nearby rovers, and cleared by Rover.Update at the start
            /// of each frame.
            /// </summary>
            public Vector3 force = Vector3.Zero;
            public Vector3 velocity = Vector3.Zero;
            /// <summary>
            /// Composed from small rotations during the frame, then reset to identity by
            /// Rover.Update.
            /// </summary>
            public Quaternion torque = Quaternion.Identity;
            /// <summary>
            /// The torque is multiplied into this value each step, and it is then moved 8% of the
            /// way back to identity, which damps spinning.
            /// </summary>
            Quaternion angularVelocity = Quaternion.Identity;
            #endregion

            #region Methods
            /// <summary>
            /// Adds the uprighting and collision terms, integrates rotation and velocity, resolves
            /// fences, moves the body and rebuilds the transforms.
            /// </summary>
            public void StepPhysics(World world, RoverList roverList)
            {
                // Make the Rover always stay upright
                if (rotationMatrix.Up.Y < 0.5f)
                    torque *= Quaternion.CreateFromAxisAngle(Vector3.Cross(rotationMatrix.Up, Vector3.Up), (0.5f - rotationMatrix.Up.Y) * 0.2f);


                // Physical collision with other rovers
                Vector3 minus;
                // For every other rover within 100 units, its chassis is pushed away by a unit
                // vector, each of its wheels by twice that plus Up, and this chassis the opposite
                // way.
                foreach (Rover rover in roverList)
                {
                    if (rover.chassis != this)
                    {
                        minus = rover.chassis.position - position;
                        // Coinciding positions are skipped, so a zero vector is never normalized.
                        if (minus != Vector3.Zero)
                            if (minus.Length() < 100)
                            {
                                rover.chassis.force += Vector3.Normalize(minus);

                                foreach (var wheel in rover.wheels)
                                    wheel.force += Vector3.Normalize(minus) * 2 + Vector3.Up;

                                force -= Vector3.Normalize(minus);
                            }
                    }
                }


                // Within 6 units above the water, an extra fixed tilt back toward upright is
                // added.
                if (position.Y < world.waterPlane.waterHeight + 6)
                {
                    torque *= Quaternion.CreateFromAxisAngle(Vector3.Cross(rotationMatrix.Up, Vector3.Up), 0.05f);
                }


                // Multiplies in this frame's torque, then damps the result.
                angularVelocity *= torque;
                angularVelocity = Quaternion.Slerp(angularVelocity, Quaternion.Identity, 0.08f);

                // Applies this step's rotation to the chassis orientation.
                rotationMatrix = Matrix.Transform(rotationMatrix, angularVelocity);

                // Cached for the wheels, which read it every step.
                inverseRotationMatrix = Matrix.Invert(rotationMatrix);

                // Put velocity onto the chassis
                velocity += force / mass;

                // Update velocity
                velocity += world.gravitationalConstant;


                // Collide with the fences, like world boundaries.
                Vector3 currentTerrainPosition = new Vector3(position.X, world.terrain.getHeight(position.X, position.Z), position.Z);

                // Same fence test as for the wheels, but with no snap to one side: only the
                // crossing velocity component is removed and the body is moved back.
                foreach (var fence in world.fenceList.Fences)
                {
                    var fenceMatrix = Matrix.Invert(fence.worldMatrix);
                    var transformedPosition = Vector3.Transform(position, fenceMatrix);
                    var transformedVelocity = Vector3.Transform(position + velocity, fenceMatrix);
                    if (position.Y - currentTerrainPosition.Y < 90)
                    {
                        if (transformedPosition.Z < 0 && transformedPosition.Z > -fence.direction.Length())
                            if (transformedPosition.X < 0 && transformedVelocity.X > 0 || transformedPosition.X > 0 && transformedVelocity.X < 0)
                            {
                                float transformedFloat = -Vector3.Dot(velocity, fence.worldMatrix.Left);
                                velocity += fence.worldMatrix.Left * transformedFloat;
                                position += fence.worldMatrix.Left * transformedFloat * 2;
                            }
                    }
                }

                // Update position
                position += velocity;


                // Update transform
                transform = rotationMatrix * Matrix.CreateTranslation(position);
                // Rebuilt after the move, so Rover.Update's chassis-space refresh and the next
                // wheel step use the new pose.
                inverseTransform = Matrix.Invert(transform);


                // Above a speed of 1 in water, a splash is emitted at the surface; above 10, a
                // large splash carrying the velocity is added.
                if (velocity.Length() > 1.0f)
                {
                    bool onWaterPlane = false;
                    if (position.Y < world.waterPlane.waterHeight)
                        onWaterPlane = true;
                    Vector3 splashPosition = new Vector3(position.X, world.waterPlane.waterHeight, position.Z);
                    if (onWaterPlane)
                    {
                        world.particleManager.splashParticles.AddParticle(splashPosition, Vector3.Zero);

                        if (velocity.Length() > 10.0f)
                            world.particleManager.largeSplashParticles.AddParticle(splashPosition, velocity);
                    }
                }
            }
            #endregion
        }
    }
}
