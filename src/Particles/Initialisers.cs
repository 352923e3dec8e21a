/*
 * Two particle system types that do nothing but fill in the ParticleSettings handed to
 * InitializeSettings. One is a long-lived smoke plume that swells from small to very large puffs
 * in shades between black and white. The other is a short ping sprite with fixed sizes. Both
 * constructors pass the game and content manager straight to ParticleSystem.
 */
using System;
using Particles;
using Microsoft.Xna.Framework.Audio;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World;

namespace Particles
{
    #region SMOKEPLUMEBLACKPARTICLESYSTEM
    class SmokePlumeBlackParticleSystem : ParticleSystem
    {
        public SmokePlumeBlackParticleSystem(Microsoft.Xna.Framework.Game game, Microsoft.Xna.Framework.Content.ContentManager content) : base(game, content)
        {


        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\smoke";

            // The smoke allows far more live particles than the ping (5000 against 240), since
            // each puff lasts 8 seconds rather than half a second.
            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(8);

            settings.MinHorizontalVelocity = 0f;
            settings.MaxHorizontalVelocity = 15f;

            settings.MinVerticalVelocity = 60f;
            settings.MaxVerticalVelocity = 100f;


            // Gravity has a negative x part as well as a small downward part, so the plume also
            // drifts sideways as it rises.
            settings.Gravity = new Microsoft.Xna.Framework.Vector3(-20f, -5f, 0f);

            settings.EndVelocity = 0.75f;


            settings.MinRotateSpeed = -0.1f;
            settings.MaxRotateSpeed = 0.1f;


            settings.MinStartSize = 15;
            settings.MaxStartSize = 30;

            settings.MinEndSize = 100;
            settings.MaxEndSize = 400;


            // The colour range runs from black to white, so puffs fall anywhere between those two.
            settings.MinColor = Microsoft.Xna.Framework.Graphics.Color.Black;
            settings.MaxColor = Microsoft.Xna.Framework.Graphics.Color.White;
        }
    }
    #endregion

    #region PINGPARTICLESYSTEM
    class PingParticleSystem : ParticleSystem
    {
        public PingParticleSystem(Microsoft.Xna.Framework.Game game, Microsoft.Xna.Framework.Content.ContentManager content) : base(game, content)
        {


        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\pingSprite";

            settings.MaxParticles = 240;

            settings.Duration = TimeSpan.FromSeconds(0.5);

            // Randomness is set to zero here, so no spread is wanted on the half-second duration.
            settings.DurationRandomness = 0;
            
            settings.MinHorizontalVelocity = 0f;
            settings.MaxHorizontalVelocity = 0.5f;
            
            settings.MinVerticalVelocity = 0f;
            settings.MaxVerticalVelocity = 0.5f;


            settings.Gravity = new Microsoft.Xna.Framework.Vector3(0f, 1.5f, 0f);


            // Each start and end size pair has equal bounds, so every ping is drawn the same way,
            // from 4 up to 100.
            settings.MinStartSize = 4;
            settings.MaxStartSize = 4;

            settings.MinEndSize = 100;
            settings.MaxEndSize = 100;


            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;
            
            
            
        }
    }
    #endregion
}
