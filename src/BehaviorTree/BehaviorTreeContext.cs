/*
 * Holds scratch state for a decision pass: cursors into nearby trees and creatures, the chosen
 * tree, creature, corpse and food targets, the strongest scary and annoying entities with their
 * scores, a move target, and a pool of 50 reusable ping messages used as a stack. Reset clears the
 * lists and targets and empties the ping stack, but LastHeardTargetLocation is kept between
 * passes.
 */
using System.Collections.Generic;
using SpeciesALRE.World;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Ecosystem;


namespace SpeciesALRE.BehaviorTree
{
    public class BehaviorTreeContext
    {
        public int GetNextCreature_Index = 0;
        public int GetNextTree_Index = 0;
        public TreeObject NextTree = null;
        public TreeObject ClosestEdibleTree = null;
        public List<TreeObject> LocalTrees = new List<TreeObject>();
        public Vector3 MoveToLocation = Vector3.Zero;


        public SpeciesALRE.World.Creatures.Creature NextCreature = null;
        public SpeciesALRE.World.Creatures.Creature ClosestCorpse = null;
        public SpeciesALRE.World.Creatures.Creature ClosestCreatureMatch = null;
        public List<SpeciesALRE.World.Creatures.Creature> LocalCreatures = new List<SpeciesALRE.World.Creatures.Creature>();

        public Vector3 LastHeardTargetLocation = Vector3.Zero;


        public IEdible OptimalFoodSource = null;
        public List<IEdible> LocalEdibles = new List<IEdible>();

        public SpeciesALRE.World.Entity ScaryThing = null;
        public float ScaryThingScariness = 0;
        public SpeciesALRE.World.Entity AnnoyingThing = null;
        public float AnnoyingThingAnnoyingness = 0;

        public int LastPingIndex = 0;
        /// <summary>
        /// Filled with 50 instances up front, so SendPing only overwrites fields in place and never
        /// allocates.
        /// </summary>
        private List<SpeciesALRE.World.Creatures.PingMessage> pings = new List<SpeciesALRE.World.Creatures.PingMessage>();

        public BehaviorTreeContext()
        {
            for (int i = 0; i < 50; i++)
            {
                pings.Add(new SpeciesALRE.World.Creatures.PingMessage());
            }
        }

        /// <summary>
        /// Pops the most recently sent ping, so pings come back newest first; after two sends the
        /// index is 2 and this returns slot 1. Callers need LastPingIndex above zero first, since
        /// the index is decremented before the lookup.
        /// </summary>
        public SpeciesALRE.World.Creatures.PingMessage GetPing()
        {
            LastPingIndex--;
            return pings[LastPingIndex];
        }

        public void SendPing(PingType Type, SpeciesALRE.World.Creatures.Creature From, SpeciesALRE.World.Creatures.Creature To)
        {
            // Once all 50 slots hold pending pings, further sends are dropped silently.
            if (LastPingIndex < 50)
            {
                pings[LastPingIndex].type = Type;
                pings[LastPingIndex].Sender = From;
                pings[LastPingIndex].Reciever = To;
                LastPingIndex++;
            }
        }

        internal void Reset()
        {
            GetNextCreature_Index = 0;
            GetNextTree_Index = 0;
            NextTree = null;
            ClosestEdibleTree = null;
            LocalTrees.Clear();
            MoveToLocation = Vector3.Zero;

            NextCreature = null;
            ClosestCorpse = null;
            ClosestCreatureMatch = null;
            LocalCreatures.Clear();

            OptimalFoodSource = null;
            LocalEdibles.Clear();

            ScaryThing = null;
            ScaryThingScariness = 0;
            AnnoyingThing = null;
            AnnoyingThingAnnoyingness = 0;

            // Zeroing the index discards pending pings; the slots keep their old contents until
            // overwritten.
            LastPingIndex = 0;
        }
    }
}
