using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles
{
    /// <summary>
    /// Holds one particle system for each effect in the world (held by the World as
    /// particleManager). The systems exist once Initialise has run; creatures, rovers and climate
    /// devices add particles to them, and the game updates them on simulation time and draws
    /// them after the world.
    /// </summary>
    public class ParticleManager
    {
        public ParticleSystem attackParticles;
        public ParticleSystem bloodParticles;
        public ParticleSystem fireParticles;
        public ParticleSystem emberParticles;
        public ParticleSystem mistParticles;
        public ParticleSystem sleepZParticles;
        public ParticleSystem splashParticles;
        public ParticleSystem largeSplashParticles;
        public ParticleSystem wheelDustParticles;
        public ParticleSystem largeWheelDustParticles;
        public ParticleSystem wheelIceDustParticles;
        public ParticleSystem redSmokePlumeParticles;
        public ParticleSystem blueSmokePlumeParticles;
        public ParticleSystem greenSmokePlumeParticles;
        public ParticleSystem blackSmokePlumeParticles;

        /// <summary>
        /// Every system above, in drawing order.
        /// </summary>
        private List<ParticleSystem> systems = new List<ParticleSystem>();

        /// <summary>
        /// Builds every system and loads its effect and texture.
        /// </summary>
        public void Initialise(Game game, ContentManager content)
        {
            systems.Clear();

            attackParticles = AddSystem(new AttackParticleSystem(game, content));
            bloodParticles = AddSystem(new BloodParticleSystem(game, content));
            fireParticles = AddSystem(new FireParticleSystem(game, content));
            emberParticles = AddSystem(new EmberParticleSystem(game, content));
            mistParticles = AddSystem(new MistParticleSystem(game, content));
            sleepZParticles = AddSystem(new SleepZParticleSystem(game, content));
            splashParticles = AddSystem(new SplashParticleSystem(game, content));
            largeSplashParticles = AddSystem(new LargeSplashParticleSystem(game, content));
            wheelDustParticles = AddSystem(new WheelDustParticleSystem(game, content));
            largeWheelDustParticles = AddSystem(new LargeWheelDustParticleSystem(game, content));
            wheelIceDustParticles = AddSystem(new WheelIceDustParticleSystem(game, content));
            redSmokePlumeParticles = AddSystem(new SmokePlumeRedParticleSystem(game, content));
            blueSmokePlumeParticles = AddSystem(new SmokePlumeBlueParticleSystem(game, content));
            greenSmokePlumeParticles = AddSystem(new SmokePlumeGreenParticleSystem(game, content));
            blackSmokePlumeParticles = AddSystem(new SmokePlumeBlackParticleSystem(game, content));

            foreach (ParticleSystem system in systems)
                system.LoadContent();
        }

        private ParticleSystem AddSystem(ParticleSystem system)
        {
            systems.Add(system);
            return system;
        }

        /// <summary>
        /// Moves every system to the current simulation time.
        /// </summary>
        public void Update(float totalSimulationTime)
        {
            foreach (ParticleSystem system in systems)
                system.Update(totalSimulationTime);
        }

        public void Draw(GraphicsDevice device, Matrix view, Matrix projection)
        {
            foreach (ParticleSystem system in systems)
                system.Draw(device, view, projection);
        }
    }
}
