using System;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// One queued job for a rover or nurse bot: what to do to Target once it is reached, and when
    /// the job has lapsed. Built either from a RoverTaskType, which works on a Creature or a
    /// TreeObject, or from the two callbacks directly.
    /// </summary>
    public class RoverTask
    {
        Entity target;
        public Entity Target { get { return target; } }

        RoverAction action;
        public RoverAction Action { get { return action; } }

        RoverInvalidate invalid;
        public RoverInvalidate isInvalid { get { return invalid; } }

        public RoverTask(Entity target, RoverAction action, RoverInvalidate isInvalid)
        {
            this.target = target;
            this.action = action;
            this.invalid = isInvalid;
        }

        /// <summary>
        /// Feed tops up energy, Kill deals a deadly blow (the creature dies on its next update),
        /// FeedAndHeal and FeedHealAndGrow also restore health and bring a child to adult age, and
        /// Irradiate raises the mutation rate by the background rate. On a tree, Kill empties it
        /// and every other type fills it to its full energy. A creature task lapses once the
        /// creature is dead or gone, a tree task once the tree is inactive, and a task with no
        /// target at once.
        /// </summary>
        public RoverTask(Entity target, RoverTaskType taskType)
            : this(target, null, null)
        {
            this.action = (Entity entity) => Perform(entity, taskType);
            this.invalid = HasLapsed;
        }

        private static bool HasLapsed(Entity entity)
        {
            Creature creature = entity as Creature;
            if (creature != null)
                return creature.FiniteStateMachine == CreatureFSM.Dead || !creature.isActive;

            TreeObject tree = entity as TreeObject;
            if (tree != null)
                return !tree.isActive;

            return entity == null;
        }

        private static void Perform(Entity entity, RoverTaskType taskType)
        {
            TreeObject tree = entity as TreeObject;
            if (tree != null)
            {
                if (taskType == RoverTaskType.Kill)
                    tree.updateEnergy(0);
                else
                    tree.updateEnergy(Math.Max(tree.energy, tree.maxEnergy));
                return;
            }

            Creature creature = entity as Creature;
            if (creature == null)
                return;

            switch (taskType)
            {
                case RoverTaskType.Kill:
                    // More than the whole health, so the healing queued on the creature's next
                    // update cannot keep it alive. The damage beyond its health would pass on to
                    // its biomass; it is given back there, as the Kill tool does, so the body
                    // stays as a corpse.
                    creature.Health.QueueChange(HealthDeltaType.Damage, -(creature.Health.Value + creature.MaximumHealth));
                    creature.Biomass.QueueChange(BiomassDeltaType.Damage, creature.Health.Value + creature.MaximumHealth);
                    creature.CurrentAction = ActionType.OW;
                    creature.highlightTint.ApplyHighlight(HighlightCause.TakingDamage, true);
                    break;
                case RoverTaskType.Irradiate:
                    creature.MutationRate += WorldOptions.globalMutationRate;
                    creature.CurrentAction = ActionType.BEING_IRRADIATED;
                    creature.highlightTint.ApplyHighlight(HighlightCause.BeingIrradiated, true);
                    creature.highlightTint.AddCumulative(0.05f);
                    break;
                default:
                    creature.Energy.QueueChange(EnergyDeltaType.BeingFed, Math.Max(creature.MaximumEnergy - creature.Energy.Value, 0));
                    if (taskType == RoverTaskType.FeedAndHeal || taskType == RoverTaskType.FeedHealAndGrow)
                        creature.Health.QueueChange(HealthDeltaType.Healing, Math.Max(creature.MaximumHealth - creature.Health.Value, 0));
                    if (taskType == RoverTaskType.FeedHealAndGrow && creature.Specimen.isChild)
                        creature.Specimen.age.SetValue(Math.Max(creature.Specimen.age.Value, creature.Phenotype.childhoodLength.Value));
                    creature.CurrentAction = ActionType.BEING_FED;
                    creature.highlightTint.ApplyHighlight(HighlightCause.BeingFed, true);
                    break;
            }
        }
    }
}
