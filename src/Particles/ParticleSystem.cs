using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// Base of the particle systems. A subclass only fills in the settings; the base keeps a
    /// fixed pool of particles, moves them on simulation time (so they freeze while the game is
    /// paused), and draws the live ones as point sprites with the particle effect and texture.
    /// A particle's path is worked out from its birth values, so nothing is integrated per frame.
    /// </summary>
    public abstract class ParticleSystem
    {
        /// <summary>
        /// The values a particle is born with; everything later follows from its age.
        /// </summary>
        private struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public Color Color;
            public float StartSize;
            public float EndSize;
            public float RotateSpeed;
            public float BirthTime;
            public float Duration;
        }

        private Game game;
        private ContentManager content;
        private ParticleSettings settings = new ParticleSettings();

        /// <summary>
        /// Ring buffer in order of birth: the oldest live particle is at firstActiveParticle and
        /// the others follow it, wrapping round the end of the array.
        /// </summary>
        private Particle[] particles;
        private int firstActiveParticle = 0;
        private int activeParticleCount = 0;

        /// <summary>
        /// Simulation time of the last Update; new particles are born at this time.
        /// </summary>
        private float currentTime = 0;

        private Effect particleEffect;
        private Texture2D texture;
        private VertexDeclaration vertexDeclaration;
        private VertexPositionColorTexture[] vertices;

        /// <summary>
        /// Particles only change how things look, so they draw on their own generator and leave
        /// the seeded game generator to the simulation.
        /// </summary>
        private Random random = new Random();

        protected ParticleSystem(Game game, ContentManager content)
        {
            this.game = game;
            this.content = content;

            InitializeSettings(settings);

            particles = new Particle[settings.MaxParticles];
            vertices = new VertexPositionColorTexture[settings.MaxParticles];
        }

        /// <summary>
        /// Fills in the settings that make this system look the way it does.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        /// <summary>
        /// Loads the effect and texture named by the settings.
        /// </summary>
        public void LoadContent()
        {
            particleEffect = content.Load<Effect>(settings.ShaderName);
            texture = content.Load<Texture2D>(settings.TextureName);
            vertexDeclaration = new VertexDeclaration(game.GraphicsDevice, VertexPositionColorTexture.VertexElements);
        }

        /// <summary>
        /// Adds one particle at the position. The given velocity (of whatever emits it) is scaled
        /// by EmitterVelocitySensitivity, and a random push within the settings' horizontal and
        /// vertical ranges is added. When the pool is full the particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (activeParticleCount >= particles.Length)
                return;

            Particle particle;
            particle.Position = position;

            // The horizontal push points in any direction on the ground plane.
            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, NextFloat());
            float horizontalAngle = NextFloat() * MathHelper.TwoPi;

            particle.Velocity = velocity * settings.EmitterVelocitySensitivity;
            particle.Velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            particle.Velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            particle.Velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, NextFloat());

            particle.Color = Color.Lerp(settings.MinColor, settings.MaxColor, NextFloat());
            particle.StartSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, NextFloat());
            particle.EndSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, NextFloat());
            particle.RotateSpeed = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, NextFloat());

            particle.BirthTime = currentTime;
            // A randomness of 1 lets the life range from 1 to 2 times Duration.
            particle.Duration = (float)settings.Duration.TotalSeconds * (1f + settings.DurationRandomness * NextFloat());

            particles[(firstActiveParticle + activeParticleCount) % particles.Length] = particle;
            activeParticleCount++;
        }

        /// <summary>
        /// Moves the system to the given simulation time and retires the particles that have
        /// lived out their duration. They are retired from the oldest end, so one with a shorter
        /// random life waits behind older ones (Draw already skips it). A particle born later than
        /// now belongs to a world that has since been replaced and is retired too.
        /// </summary>
        public void Update(float totalSimulationTime)
        {
            currentTime = totalSimulationTime;

            while (activeParticleCount > 0)
            {
                Particle oldest = particles[firstActiveParticle];
                float age = currentTime - oldest.BirthTime;

                if (age >= 0 && age < oldest.Duration)
                    break;

                firstActiveParticle = (firstActiveParticle + 1) % particles.Length;
                activeParticleCount--;
            }
        }

        /// <summary>
        /// Draws the live particles as point sprites. Each vertex carries the particle's current
        /// position and colour, with its size and rotation in the texture coordinate.
        /// </summary>
        public void Draw(GraphicsDevice device, Matrix view, Matrix projection)
        {
            int vertexCount = 0;

            for (int i = 0; i < activeParticleCount; i++)
            {
                Particle particle = particles[(firstActiveParticle + i) % particles.Length];
                float age = currentTime - particle.BirthTime;

                if (age < 0 || age >= particle.Duration)
                    continue;

                float normalizedAge = age / particle.Duration;

                // The velocity scales linearly from 1 to EndVelocity over the life, so the distance
                // travelled is its integral; gravity adds half g t squared on top.
                float velocityIntegral = normalizedAge + (settings.EndVelocity - 1f) * normalizedAge * normalizedAge * 0.5f;
                Vector3 position = particle.Position + particle.Velocity * velocityIntegral * particle.Duration +
                                   settings.Gravity * (age * age * 0.5f);

                float size = MathHelper.Lerp(particle.StartSize, particle.EndSize, normalizedAge);

                // Fades in over the first tenth of the life, then out to nothing at the end.
                float alpha = MathHelper.Min(normalizedAge * 10f, 1f) * (1f - normalizedAge);
                Vector4 colour = particle.Color.ToVector4();
                colour.W *= alpha;

                vertices[vertexCount].Position = position;
                vertices[vertexCount].Color = new Color(colour);
                vertices[vertexCount].TextureCoordinate = new Vector2(size, particle.RotateSpeed * age);
                vertexCount++;
            }

            if (vertexCount == 0)
                return;

            RenderState renderState = device.RenderState;
            renderState.PointSpriteEnable = true;
            renderState.PointSizeMax = 256;
            renderState.AlphaBlendEnable = true;
            renderState.AlphaBlendOperation = BlendFunction.Add;
            renderState.SourceBlend = settings.SourceBlend;
            renderState.DestinationBlend = settings.DestinationBlend;
            renderState.AlphaTestEnable = true;
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.ReferenceAlpha = 0;
            renderState.DepthBufferEnable = true;
            // Particles are depth tested but do not write depth, so they blend over each other.
            renderState.DepthBufferWriteEnable = false;

            particleEffect.CurrentTechnique = particleEffect.Techniques[0];
            particleEffect.Parameters["View"].SetValue(view);
            particleEffect.Parameters["Projection"].SetValue(projection);
            particleEffect.Parameters["ViewportHeight"].SetValue(device.Viewport.Height);
            particleEffect.Parameters["Texture"].SetValue(texture);

            particleEffect.Begin();
            foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.VertexDeclaration = vertexDeclaration;
                device.DrawUserPrimitives(PrimitiveType.PointList, vertices, 0, vertexCount);
                pass.End();
            }
            particleEffect.End();

            // Restores the states other draws expect.
            renderState.PointSpriteEnable = false;
            renderState.AlphaBlendEnable = false;
            renderState.AlphaTestEnable = false;
            renderState.DepthBufferWriteEnable = true;
        }

        private float NextFloat()
        {
            return (float)random.NextDouble();
        }
    }
}
