/*
 * Sorts a supplied list of tree objects in place by distance from the parent creature, failing on
 * an empty list and succeeding otherwise. Squared distances are compared, which gives the same
 * order as true distances without taking a square root.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.BehaviorTree
{
    using SpeciesALRE.World;
    using SpeciesALRE.World.Creatures;
    using SpeciesALRE.World.Ecosystem;

    public class SortTreeList : Leaf
    {
        Creature parent;

        /// <summary>
        /// Kept as a function rather than a list, so each act sorts whatever list it returns at
        /// that moment; On_Act calls it twice, so both calls must return the same list object for
        /// the sort to stay.
        /// </summary>
        Func<List<TreeObject>> treeList;
        public Func<List<TreeObject>> TreeList
        {
            get { return treeList; }
            set { treeList = value; }
        }

        public SortTreeList(Creature parent, Func<List<TreeObject>> TreeList)
        {
            this.parent = parent;
            this.TreeList = TreeList;
        }

        protected override void On_Act(Entity entity, World world, ref List<Routine> routineTree)
        {
            Creature C = entity as Creature;

            if (TreeList().Count == 0)
            {
                Fail();
                return;
            }

            TreeList().Sort(SimpleDistanceComparer);

            Succeed();
        }

        //Sorts by distance to the parent
        int SimpleDistanceComparer(Entity X, Entity Y)
        {
            float xDistance = Vector3.DistanceSquared(X._position, parent._position);
            float yDistance = Vector3.DistanceSquared(Y._position, parent._position);
            return xDistance.CompareTo(yDistance);
        }
    }
}
