/*
 * Places a device that nudges the local fertility or temperature toward a target value and puffs
 * smoke whose colour shows whether the sampled value is below or above that target. Update pushes
 * the climate after a fixed number of calls, samples the vegetation grid at the device's clamped
 * ground position and emits smoke more often the larger the gap. Draw needs LoadContent to have
 * set the mesh first. Save and Load carry position, target and type as XML attributes, and Load
 * runs Initialise again.
 */
using System;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World.Artificial
{
    public class ClimateDevice : Entity, ISelectable
    {
        Model deviceMesh;
        /// <summary>
        /// Counted in Update calls and not scaled by game speed; because timer must exceed this
        /// value, a rate of 60 pushes on every 61st call.
        /// </summary>
        int emissionRate = 60;
        int timer = 0;
        float particleTimer = 0;

        float climateTarget;
        public float ClimateTarget
        {
            get { return climateTarget; }
        }

        ClimateDeviceType type;
        public ClimateDeviceType Type
        {
            get { return type; }
        }

        public BoundingSphere BoundingSphere
        {
            get;
            private set;
        }

        public float SelectionCircleSize
        {
            // With the radius of 90 set in Initialise and Update, the circle size is 36.
            get { return BoundingSphere.Radius * 0.4f; }
        }

        public Vector3 HighlightTint
        {
            get;
            set;
        }

        internal void LoadContent(ContentManager Content)
        {
            deviceMesh = Content.Load<Model>("Rover\\climateDevice_2");
        }

        internal void Initialise(ClimateDeviceType type, float climateTarget)
        {
            this.type = type;
            this.climateTarget = climateTarget;
            // The sphere starts at the origin; Update moves it above the device.
            BoundingSphere = new BoundingSphere(Vector3.Zero, 90);
        }

        public void Update(World world, ClimateSystem climate, float gameSpeedMultiplier)
        {
            timer++;
            if (timer > emissionRate)
            {
                timer = 0;
                // Only X and Z of the position are passed, so the change is centred on the
                // device's ground position.
                if (type == ClimateDeviceType.Fertility)
                    climate.ChangeLocalFertility(new Vector2(_position.X, _position.Z), 0.1f, climateTarget);
                else
                    climate.ChangeLocalTemperature(new Vector2(_position.X, _position.Z), 0.1f, climateTarget);
            }

            // Keeps X and Z 0.01 inside each edge of the terrain so the sample never falls on or
            // beyond the border; both axes are clamped to the terrain width.
            Vector2 clampedPosition = new Vector2(MathHelper.Clamp(_position.X, 0.01f, world.terrain.AbsoluteTerrainWidth - 0.01f), MathHelper.Clamp(_position.Z, 0.01f, world.terrain.AbsoluteTerrainWidth - 0.01f));
            Rg32 v = world.vegeGrid.GetFertilityTemperatureAtLocation(clampedPosition, world.terrain.AbsoluteTerrainWidth);

            float delta;
            if (Type == ClimateDeviceType.Temperature)
            {
                // X of the sampled pair is temperature and Y is fertility, as ClimateSystem writes
                // them, whatever the order in the method's name.
                delta = ClimateTarget - v.ToVector2().X;
                // Smoke builds up in proportion to the gap: with a gap of 0.2 and a multiplier of
                // 1, the sum passes 0.5 on the third update, so a puff comes every third call, and
                // a zero gap never emits.
                particleTimer += Math.Abs(delta) * gameSpeedMultiplier;
                if (particleTimer > 0.5f)
                {
                    // Red smoke when the target is above the sampled temperature, blue when it is
                    // at or below it; the puff rises from an offset of (26, 52, -26).
                    if (delta > 0)
                        world.particleManager.redSmokePlumeParticles.AddParticle(_position + new Vector3(1, 2, -1) * 26, Vector3.Zero);
                    else
                        world.particleManager.blueSmokePlumeParticles.AddParticle(_position + new Vector3(1, 2, -1) * 26, Vector3.Zero);
                    
                    particleTimer = 0;
                }
            }
            else
            {
                delta = ClimateTarget - v.ToVector2().Y;
                // Unlike the temperature branch, this sum is not multiplied by
                // gameSpeedMultiplier.
                particleTimer += Math.Abs(delta);
                if (particleTimer > 0.5f)
                {
                    // Green smoke when the target is above the sampled fertility, black when it is
                    // at or below it.
                    if (delta > 0)
                        world.particleManager.greenSmokePlumeParticles.AddParticle(_position + new Vector3(1, 2, -1) * 26, Vector3.Zero);
                    else
                        world.particleManager.blackSmokePlumeParticles.AddParticle(_position + new Vector3(1, 2, -1) * 26, Vector3.Zero);
                    
                    particleTimer = 0;
                }
            }

            // Centred 45 units above the device with radius 90 and rebuilt each update, so the
            // sphere follows the device when it moves.
            BoundingSphere = new BoundingSphere(_position + Vector3.Up * 45, 90);
        }

        public void Draw(GameCamera cCamera, Vector3 sunlightVector, Vector3 fogColour)
        {
            foreach (ModelMesh currentMesh in deviceMesh.Meshes)
            {
                foreach (BasicEffect currentEffect in currentMesh.Effects)
                {
                    // Scales by half and turns -90 degrees about X around the model's own origin
                    // before moving it to the position.
                    currentEffect.World = Matrix.CreateScale(0.5f) * Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateTranslation(_position);
                    currentEffect.View = cCamera.ViewMatrix;
                    currentEffect.Projection = cCamera.ProjectionMatrix;
                    currentEffect.FogEnabled = true;
                    currentEffect.FogColor = fogColour;
                    // Fog begins at 62.5% of the far clip plane and is full at 90%; with a far
                    // plane of 1000 that is 625 to 900.
                    currentEffect.FogStart = cCamera.farClipPlane * 0.625f;
                    currentEffect.FogEnd = cCamera.farClipPlane * 0.9f;
                    currentEffect.EnableDefaultLighting();
                    // The tint is used as ambient light, so any nonzero tint brightens the whole
                    // model evenly.
                    currentEffect.AmbientLightColor = HighlightTint;
                    // Light 0 travels against sunlightVector at full white, light 1 travels along
                    // it as a dim steel-blue fill at 40%, and light 2 shines straight down in
                    // gray.
                    currentEffect.DirectionalLight0.Direction = -sunlightVector;
                    currentEffect.DirectionalLight1.Direction = sunlightVector;
                    currentEffect.DirectionalLight2.Direction = Vector3.Down;
                    currentEffect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
                    currentEffect.DirectionalLight1.DiffuseColor = Color.LightSteelBlue.ToVector3() * 0.4f;
                    currentEffect.DirectionalLight2.DiffuseColor = Color.Gray.ToVector3();
                }
                currentMesh.Draw();
            }
        }

        internal void Save(XmlWriter writer)
        {
            writer.WriteStartElement("ClimateDevice");
            writer.WriteAttribute("Position", _position);
            writer.WriteAttribute("Target", climateTarget);
            writer.WriteAttribute("Type", (int)type);
            writer.WriteEndElement();
        }

        internal void Load(XmlNode node)
        {
            // Initialise puts the bounding sphere back at the origin, and it stays there until the
            // next Update.
            _position = node.Attributes["Position"].ValueToVector3();
            climateTarget = node.Attributes["Target"].ValueToFloat();
            type = (ClimateDeviceType)node.Attributes["Type"].ValueToInt();
            Initialise(type, climateTarget);
        }
    }
}
