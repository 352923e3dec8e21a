#region File Description
//-----------------------------------------------------------------------------
// ParticleEmitter.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Particles
{
    /// <summary>
    /// Helper for objects that want to leave particles behind them as they move around.
    /// This emitter implementation tracks the previous position of the object, and when
    /// it is updated, it adds particles to fill in the gap. This ensures that no matter
    /// how fast the object is moving, it will leave an unbroken stream of particles
    /// behind it.
    /// </summary>
    public class ParticleEmitter
    {
        #region Fields

        ParticleSystem particleSystem;
        float timeBetweenParticles;
        Vector3 previousPosition;
        float timeLeftOver;

        #endregion

        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        /// <param name="particleSystem">the particle system to use</param>
        /// <param name="particlesPerSecond">how quickly to add particles</param>
        /// <param name="initialPosition">the initial location of whatever object this emitter will be attached to</param>
        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            // A particlesPerSecond of zero makes this infinite, so the emit loop never runs and no
            // particles appear.
            this.timeBetweenParticles = 1 / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        /// <summary>
        /// Updates the emitter, creating new particles that stream out behind the previous position of the object being tracked.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        /// <param name="newPosition">New position of the emitter</param>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (dt > 0)
            {
                // Work out how fast we are moving.
                Vector3 velocity = (newPosition - previousPosition) / dt;

                // Time carried over from the last frame is added so the emission rate stays steady
                // across frames of different length.
                float timeLeftOver = this.timeLeftOver + dt;
                // Starts negative by the carried-over time, so the first particle lands where the
                // previous frame's spacing left off.
                float currentTime = -this.timeLeftOver;

                // Strictly greater, so a remainder exactly equal to the interval waits until the
                // next frame.
                while (timeLeftOver > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeLeftOver -= timeBetweenParticles;

                    // Fraction of this frame's movement at which the particle is born; e.g. dt
                    // 0.02, interval 0.01, no leftover gives mu 0.5 then 1.0.
                    float mu = currentTime / dt;

                    Vector3 pos = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(pos, velocity);
                }

                this.timeLeftOver = timeLeftOver;
            }

            // Updated even when dt is zero, so a paused frame does not produce a long gap to fill
            // later.
            previousPosition = newPosition;
        }
    }
}
