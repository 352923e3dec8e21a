using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particles {
    /// <summary>
    /// This class stores settings describing how the particle system should behave.
    /// </summary>
    public class ParticleSettings {
        /// <summary>
        /// Name of the particle effect shader.
        /// </summary>
        public string ShaderName = "ParticleEffect";

        /// <summary>
        /// Name of the texture used by the particle system.
        /// </summary>
        public string TextureName = null;

        /// <summary>
        /// Maximum number of particles that can be displayed at one time.
        /// </summary>
        public int MaxParticles = 100;

        /// <summary>
        /// How long these particles will last.
        /// </summary>
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        /// <summary>
        /// If durationRandomness is non-zero, each particle's duration will be
        /// randomized by up to that percentage. For instance, set durationRandomness
        /// to 1 for the durations to range from 1 to 2 times the Duration setting.
        /// </summary>
        public float DurationRandomness = 0;

        /// <summary>
        /// Controls how much particles are influenced by the velocity of the object
        /// which is creating them.
        /// </summary>
        public float EmitterVelocitySensitivity = 1;

        /// <summary>
        /// Range of values controlling the particle velocity along the X and Z axes.
        /// </summary>
        public float MinHorizontalVelocity = 0;
        /// <summary>
        /// Both ends default to 0, so particles get no X or Z velocity unless a subclass sets this
        /// range.
        /// </summary>
        public float MaxHorizontalVelocity = 0;

        /// <summary>
        /// Range of values controlling the particle velocity along the Y axis.
        /// </summary>
        public float MinVerticalVelocity = 0;
        /// <summary>
        /// Both ends default to 0, so particles get no Y velocity unless set, though Gravity still
        /// moves them.
        /// </summary>
        public float MaxVerticalVelocity = 0;

        /// <summary>
        /// Direction and strength of the gravity acting on the particles.
        /// It may point in any direction, for instance upwards to make particles rise.
        /// </summary>
        public Vector3 Gravity = Vector3.Zero;

        /// <summary>
        /// After the particle is initialized based on its velocity.
        /// This is a multiplier to scale the movement speed over the course
        /// of this particles life.
        /// </summary>
        public float EndVelocity = 1;

        /// <summary>
        /// Range of values controlling the particle color.
        /// </summary>
        public Color MinColor = Color.White;
        /// <summary>
        /// Equal minimum and maximum give every particle the same colour.
        /// </summary>
        public Color MaxColor = Color.White;

        /// <summary>
        /// Range of values controlling how much the particle
        /// rotates over the course of its lifetime.
        /// </summary>
        public float MinRotateSpeed = 0;
        /// <summary>
        /// Both default to 0, so particles do not rotate unless a subclass widens this range.
        /// </summary>
        public float MaxRotateSpeed = 0;

        /// <summary>
        /// Range of values controlling how big the particles are when launched.
        /// </summary>
        public float MinStartSize = 100;
        /// <summary>
        /// Equal start and end defaults of 100 keep particles at a constant size unless overridden.
        /// </summary>
        public float MaxStartSize = 100;

        /// <summary>
        /// Range of values controlling how big particles are when they are retired.
        /// If EndSize is greater than StartSize, they will grow over time.
        /// </summary>
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        /// <summary>
        /// Alpha blending settings.
        /// </summary>
        public Blend SourceBlend = Blend.SourceAlpha;
        /// <summary>
        /// These defaults give standard alpha blending, where the result is source times alpha plus
        /// destination times one minus alpha. Setting DestinationBlend to One instead makes the
        /// blending additive.
        /// </summary>
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
