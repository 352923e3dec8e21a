/*
 * Drives a creature's urge to sleep from two parts: a baseline that climbs steeply as health
 * falls, and a floating part raised by sudden health loss and fading over time. Its child routine
 * is a reportable sleep behaviour, and audible and visual pings are ignored.
 */
namespace SpeciesALRE.World.Creatures.AI
{
    public class Fatigue : Emotion
    {
        public Fatigue(Creature parent, float urgency)
            : base(parent, urgency)
        {
            Child = new BehaviorTree.Sleep().Reportable();
            Description = @"Fatigue. 

Exhausted creatures will fall unconsious in order to speed up digestion and healing.";
            Adjective = "Tired"; EmphaticAdjective = "Exhausted";
            name = GetType().Name;
        }

        protected override void GetBase(Creature creature)
        {
            float m = 1 - creature.Health.Value / creature.Health.Maximum;
            // At half health m = 0.5, so the baseline is 0.5^5 * 3 = 0.09375 times Sloth; at zero
            // health it is 3 times Sloth, and at full health it is 0.
            this.baselineValue = m * m * m * m * m * 3.0f * creature.Personality.Sloth;
        }

        protected override void DetectEvents(Creature creature, float gameSpeedMultiplier)
        {
            // Only a single-frame loss larger than gameSpeedMultiplier counts; the loss is divided
            // by body surface area, so a larger body gains less fatigue from the same damage.
            if (creature.Health.LastFrameDeltaTotal < -gameSpeedMultiplier)
                this.floatingValue += -(creature.Health.LastFrameDeltaTotal / creature.BodyPlan.SurfaceArea);

            if (creature.Energy.Value > 0)
                EmphaticAdjective = "Exhausted";
            else
                EmphaticAdjective = "Dying";
        }

        public override void InterpretAudiblePing(PingMessage ping, Creature creature) { }
        public override void InterpretVisualPing(PingMessage ping, Creature creature) { }

        protected override void Fade(Creature creature, float gameSpeedMultiplier)
        {
            // Decays by a factor of 0.995 per unit of game speed, so a multiplier of 2 keeps
            // 0.995^2, about 0.990, of the value on each call.
            floatingValue *= (float)System.Math.Pow(0.995f, gameSpeedMultiplier);
        }
    }
}
