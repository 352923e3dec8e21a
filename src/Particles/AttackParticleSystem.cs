using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// A short bright burst where a blow lands (creature attacks and the kill tool).
    /// </summary>
    class AttackParticleSystem : ParticleSystem
    {
        public AttackParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\attackSprite";

            settings.MaxParticles = 600;

            // Each burst lasts under half a second.
            settings.Duration = TimeSpan.FromSeconds(0.4);
            settings.DurationRandomness = 0.5f;

            settings.MinHorizontalVelocity = 20;
            settings.MaxHorizontalVelocity = 60;

            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 40;

            // Slows to a fifth of its launch speed, so the burst spreads then hangs.
            settings.EndVelocity = 0.2f;

            settings.MinStartSize = 20;
            settings.MaxStartSize = 30;

            // Grows to two or three times its start size as it fades.
            settings.MinEndSize = 50;
            settings.MaxEndSize = 70;

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.Yellow;

            // Additive, so the flash brightens whatever is behind it.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
