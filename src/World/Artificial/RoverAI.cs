using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// Picks targets for a rover and queues tasks for it, like NurseBotAI does for a nurse bot. The
    /// rover panel chooses one of the four prioritisers below as Prioritiser: a creature statistic,
    /// a tree statistic, the genetic distance to a target genome, or population control (act while
    /// the number of live creatures is higher than, in High mode, or lower than, in Low mode,
    /// TargetPopulation). Creatures in the nursery are left to its nurse bots.
    /// </summary>
    public class RoverAI
    {
        /// <summary>
        /// Squared distance, as RoverTaskQueue compares it: a task is carried out within about 122
        /// units of its target.
        /// </summary>
        private const float InteractionRange = 15000;

        Rover rover;

        CreaturePrioritiser prioritiser;
        RoverTaskType artificialSelectionMode = RoverTaskType.Feed;
        RoverTaskQueue taskQueue = new RoverTaskQueue();
        List<Creature> candidates = new List<Creature>();

        public CreaturePrioritiser Prioritiser { get { return prioritiser; } set { prioritiser = value; } }
        public RoverTaskType ArtificialSelectionMode { get { return artificialSelectionMode; } set { artificialSelectionMode = value; } }

        public CreaturePrioritiser_Stat StatPrioritiser { get; private set; }
        public TreePrioritiser_Stat TreeStatPrioritiser { get; private set; }
        public CreaturePrioritiser_ByTarget TargetPrioritiser { get; private set; }
        public CreaturePrioritiser_PopulationControl PopulationControlPrioritiser { get; private set; }

        /// <summary>
        /// Starts in population control, which does nothing until a population is set. The
        /// statistic and target prioritisers rank by value alone; the tree and population ones
        /// prefer nearer targets.
        /// </summary>
        public RoverAI(Rover rover)
        {
            this.rover = rover;

            StatPrioritiser = new CreaturePrioritiser_Stat();
            StatPrioritiser.SetModifier(PriorityModifier.None);
            TreeStatPrioritiser = new TreePrioritiser_Stat();
            TreeStatPrioritiser.SetModifier(PriorityModifier.Closer);
            TargetPrioritiser = new CreaturePrioritiser_ByTarget();
            TargetPrioritiser.SetModifier(PriorityModifier.None);
            PopulationControlPrioritiser = new CreaturePrioritiser_PopulationControl();
            PopulationControlPrioritiser.SetModifier(PriorityModifier.Closer);

            prioritiser = PopulationControlPrioritiser;
        }

        /// <summary>
        /// Steers the rover towards the head task's target, choosing a new target once the queue
        /// is empty; with nothing to do the rover stops.
        /// </summary>
        internal void Update(World world, CreatureList creatureList)
        {
            if (taskQueue.Count == 0)
                if (!Reprioritise(world, creatureList))
                {
                    rover.StopMoving();
                    return;
                }

            if (taskQueue.Update(rover.Chassis.position, InteractionRange))
                rover.MoveToEntity(taskQueue.Peek().Target);
        }

        /// <summary>
        /// Queues a task on the best target, with detour waypoints round any fence in the way.
        /// Returns false when there is nothing to do: no statistic or target genome chosen yet, the
        /// population condition not met, or no target found.
        /// </summary>
        public bool Reprioritise(World world, CreatureList creatureList)
        {
            if (prioritiser == StatPrioritiser && string.IsNullOrEmpty(StatPrioritiser.TargetStatistic))
                return false;
            if (prioritiser == TargetPrioritiser && TargetPrioritiser.TargetGenome == null)
                return false;

            Entity target;
            if (prioritiser is TreePrioritiser_Stat)
            {
                target = prioritiser.DeterminePriorityTarget(world.vegeGrid, rover.Chassis.position, null);
            }
            else
            {
                if (prioritiser == PopulationControlPrioritiser)
                {
                    if (prioritiser.HighLowTargetMode == TargetMode.High && creatureList.liveCreatures <= PopulationControlPrioritiser.TargetPopulation)
                        return false;
                    if (prioritiser.HighLowTargetMode == TargetMode.Low && creatureList.liveCreatures >= PopulationControlPrioritiser.TargetPopulation)
                        return false;
                }

                candidates.Clear();
                foreach (Creature creature in creatureList)
                    if (!creature.inNursery)
                        candidates.Add(creature);
                target = prioritiser.DeterminePriorityTarget(candidates, rover.Chassis.position, null);
            }

            if (target == null)
                return false;

            taskQueue.AddTask(new RoverTask(target, artificialSelectionMode), world.fenceList, rover.Chassis.position);

            // Detour waypoints take their height from the fence line; they are put on the ground
            // so the rover can come within range of them.
            foreach (RoverTask task in taskQueue)
                if (task.Target is Waypoint)
                    task.Target._position = new Vector3(task.Target._position.X, world.terrain.getHeight(task.Target._position.X, task.Target._position.Z), task.Target._position.Z);

            return true;
        }
    }
}
