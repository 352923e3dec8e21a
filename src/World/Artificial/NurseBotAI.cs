/*
 * Decides what a nurse bot works on next. When its task queue is empty, it asks a prioritiser to
 * pick a creature and queues a task of the current mode for it; then it advances the queue from
 * the bot's position. No target is picked while disabled, while no target genome is set, or when
 * the population size rules out the current mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using SpeciesALRE.World.Creatures;
using SpeciesALRE;
using SpeciesALRE.World.Creatures.AI;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Artificial
{
    public class NurseBotAI
    {
        private const float InteractionRange = 15000;

        NurseBot bot;

        CreaturePrioritiser prioritiser;

        public CreaturePrioritiser_ByTarget TargetPrioritiser { get; set; }
        public CreaturePrioritiser Prioritiser { get => prioritiser; set => prioritiser = value; }
        /// <summary>
        /// Assumes the current prioritiser is a CreaturePrioritiser_ByTarget. If Prioritiser is set
        /// to another type, this cast throws.
        /// </summary>
        public bool[] ActiveGenePressures { get => ((CreaturePrioritiser_ByTarget)prioritiser).ActiveGenePressures; set => ((CreaturePrioritiser_ByTarget)prioritiser).ActiveGenePressures = value; }
        public RoverTaskType ArtificialSelectionMode { get => artificialSelectionMode; set => artificialSelectionMode = value; }
        public Entity Target { get => taskQueue.Peek().Target; }

        RoverTaskQueue taskQueue = new RoverTaskQueue();
        RoverTaskType artificialSelectionMode = RoverTaskType.Feed;

        public NurseBotAI(NurseBot bot)
        {
            this.bot = bot;

            TargetPrioritiser = new CreaturePrioritiser_ByTarget();
            prioritiser = TargetPrioritiser;

            prioritiser.SetModifier(PriorityModifier.None);

            // stops from 'finding all the mushrooms in one corner' etc.
            prioritiser.HighLowTargetMode = TargetMode.Low;
        }

        public bool enabled = true;
        public bool Update(List<Creature> creatureList)
        {
            // An existing task is kept. A new target is chosen only when the queue is empty, and a
            // failed choice returns false without touching the queue.
            if (taskQueue.Count == 0)
                if (!Reprioritise(creatureList, artificialSelectionMode))
                    return false;

            return taskQueue.Update(bot._position, InteractionRange);
        }

        public bool Reprioritise(List<Creature> creatureList, RoverTaskType newTask)
        {
            if (!enabled)
                return false;

            if ((object)prioritiser == (object)TargetPrioritiser && TargetPrioritiser.TargetGenome == null)
                return false;

            // These checks read ArtificialSelectionMode, not newTask. Feeding runs only with 12 or
            // fewer creatures, and killing only with 10 or more.
            if (creatureList.Count > 12 && ArtificialSelectionMode == RoverTaskType.Feed)
                return false;

            if (creatureList.Count < 10 && ArtificialSelectionMode == RoverTaskType.Kill)
                return false;

            if (prioritiser.DeterminePriorityTarget(creatureList, bot._position, null) == null)
                return false;

            taskQueue.AddTask(new RoverTask(prioritiser.Target, newTask), null, bot._position);

            return true;
        }

        internal void AddTask(RoverTask roverTask, FenceList fenceList)
        {
        }
    }
}
