/*
 * Drives a ground bot whose AI behaviour is fixed by its type at construction. MoveToLocation or
 * MoveToEntity turns the heading toward a target and sets a speed from distance. Update then moves
 * along the heading, pins height to the terrain and rebuilds the World matrix that Draw renders.
 * LoadContent must run before Draw, which walks the loaded model's meshes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace SpeciesALRE.World.Artificial
{
    public class NurseBot : Entity
    {
        /// <summary>
        /// Rebuilt at the end of each physics step; the next step moves along its Left vector, so
        /// motion follows the heading from the previous step.
        /// </summary>
        Matrix World = Matrix.Identity;
        Model model;
        float topSpeed = 10;
        float turnRate = 0.1f;
        float speed;
        int AIreverse;
        float turnInput;

        public NurseBotAI AI { get; private set; }

        /// <summary>
        /// Every type sets the same modifier; they differ in high or low target mode and task, and
        /// any type other than KillBot or HelpBot gets low targets with irradiation.
        /// </summary>
        public NurseBot(NurseBotType type)
        {
            this.AI = new NurseBotAI(this);

            if (type == NurseBotType.KillBot)
            {
                this.AI.TargetPrioritiser.HighLowTargetMode = TargetMode.High;
                this.AI.TargetPrioritiser.SetModifier(PriorityModifier.None);
                this.AI.ArtificialSelectionMode = RoverTaskType.Kill;
            }
            else if (type == NurseBotType.HelpBot)
            {
                this.AI.TargetPrioritiser.HighLowTargetMode = TargetMode.Low;
                this.AI.TargetPrioritiser.SetModifier(PriorityModifier.None);
                this.AI.ArtificialSelectionMode = RoverTaskType.FeedHealAndGrow;
            }
            else
            {
                this.AI.TargetPrioritiser.HighLowTargetMode = TargetMode.Low;
                this.AI.TargetPrioritiser.SetModifier(PriorityModifier.None);
                this.AI.ArtificialSelectionMode = RoverTaskType.Irradiate;
            }
        }

        public void LoadContent(ContentManager Content)
        {
            this.model = Content.Load<Model>("Rover\\NurseBot");
        }

        public void Update(QuadTerrain terrain)
        {
            this.StepPhysics(terrain);
        }

        public void StepPhysics(QuadTerrain terrain)
        {
            _rotation += turnInput;

            _position += speed * this.World.Left;
            // Only X and Z come from the motion; Y is replaced by the terrain height at the new
            // spot so the bot stays on the ground.
            _position = new Vector3(_position.X, terrain.getHeight(_position.X, _position.Z), _position.Z);

            this.World = Matrix.CreateScale(1.2f) * Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateRotationY(_rotation - MathHelper.PiOver2) * Matrix.CreateTranslation(_position);
        }

        internal void StopMoving()
        {
            this.turnInput = 0;
            this.speed = 0;
        }

        public void MoveToEntity(Entity creature)
        {
            this.MoveToLocation(creature._position);
        }

        public void MoveToLocation(Vector3 location)
        {
            // Offset runs from target to bot; Atan2 of this X and Z pair gives the heading the
            // turn logic aims at.
            double left = _position.X - location.X;
            double top = _position.Z - location.Z;

            Vector2 n = new Vector2(
                (float)left,
                (float)top);
            n.Normalize();

            float targetrotation = (float)Math.Atan2(left, top);

            this.TurnTowardsTargetRot(targetrotation);

            // Full speed beyond 600 units; inside that, speed scales with distance, e.g. 300 units
            // gives 300/600*10 = 5.
            if (new Vector2((float)left, (float)top).Length() > 600) speed = topSpeed;
            else
            {
                speed = (new Vector2((float)left, (float)top).Length() / 600) * topSpeed;

                // Under 200 units a tenth of top speed is subtracted, clamped at zero: at 100
                // units 1.67 becomes 0.67, and at 60 units or less the bot stops.
                if (new Vector2((float)left, (float)top).Length() < 200)
                {
                    speed = MathHelper.Max(speed - (topSpeed * 0.1f), 0);
                }

                if (turnInput > 1) AIreverse = 30;
                if (AIreverse > 0) 
                { 
                    speed = -MathHelper.Max(speed - (topSpeed * 0.1f), 0); 
                    turnInput = -turnInput;
                    AIreverse--;
                }
            }
        }

        /// <summary>
        /// Rotates the heading by at most turnRate per call the shorter way round, snapping to the
        /// target once within 0.1 radians.
        /// </summary>
        private void TurnTowardsTargetRot(float targetrotation)
        {
            float tNorm = MathHelper.WrapAngle(targetrotation);
            float dNorm = MathHelper.WrapAngle(this._rotation);

            // Both angles lie in [-π, π], so the true gap is one of these three and the smallest
            // magnitude picks the direction: for target 3.0 and heading -3.0, dist2 is about
            // -0.28, so the heading decreases past -π instead of turning almost a full circle.
            float dist1 = tNorm - dNorm;
            float dist2 = tNorm - dNorm - MathHelper.TwoPi;
            float dist3 = tNorm - dNorm + MathHelper.TwoPi;

            float distAbs1 = Math.Abs(dist1);
            float distAbs2 = Math.Abs(dist2);
            float distAbs3 = Math.Abs(dist3);

            float bestDist = 0;

            if (distAbs3 < distAbs2)
            {
                if (distAbs1 < distAbs3)
                {
                    bestDist = dist1;
                }
                else
                {
                    bestDist = dist3;
                }
            }
            else
            {
                if (distAbs1 < distAbs2)
                {
                    bestDist = dist1;
                }
                else
                {
                    bestDist = dist2;
                }
            }

            if (bestDist < -0.1f) this._rotation -= turnRate;
            else if (bestDist > 0.1f) this._rotation += turnRate;
            else this._rotation = MathHelper.WrapAngle(targetrotation);
        }

        public void Draw(GameCamera cCamera, Vector3 sunlightVector, Vector3 fogColour)
        {
            foreach (ModelMesh mesh in this.model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = this.World;

                    effect.View = cCamera.ViewMatrix;
                    effect.Projection = cCamera.ProjectionMatrix;

                    effect.FogEnabled = true;
                    effect.FogColor = fogColour;

                    // Fog begins at 62.5% and is total at 90% of the far clip plane, e.g. 625 to
                    // 900 for a plane at 1000.
                    effect.FogStart = cCamera.farClipPlane * 0.625f;
                    effect.FogEnd = cCamera.farClipPlane * 0.9f;

                    effect.EnableDefaultLighting();
                    effect.AmbientLightColor = Color.Black.ToVector3();

                    // With black ambient, light comes only from a white key along the negated sun
                    // vector, a dim blue fill along the vector itself and a gray light straight
                    // down.
                    effect.DirectionalLight0.Direction = -sunlightVector;
                    effect.DirectionalLight1.Direction = sunlightVector;
                    effect.DirectionalLight2.Direction = Vector3.Down;

                    effect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
                    effect.DirectionalLight1.DiffuseColor = Color.LightSteelBlue.ToVector3() * 0.4f;
                    effect.DirectionalLight2.DiffuseColor = Color.Gray.ToVector3();
                }

                mesh.Draw();
            }
        }
    }
}
