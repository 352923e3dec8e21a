/*
 * Rebuilds the creature's list of candidate food each time it runs, then always succeeds. It
 * gathers edibles from the nine closest nodes, skipping inactive or uneatable trees, inactive
 * creatures and the creature itself. It then repositions the creature's grazing locations in a
 * ring around it and appends all but the first to the same list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.BehaviorTree
{
    public class PopulateLocalEdibles : Routine
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            var c = entity as Creature;

            // Cleared first so entries from the previous run never remain.
            c.Context.LocalEdibles.Clear();

            foreach (var node in c.closest9Nodes)
            {
                if (node.localEdibles.Count > 0)
                {
                    foreach (var edible in node.localEdibles)
                    {
                        var treeObject = edible as TreeObject;
                        if (treeObject != null)
                        {
                            if ((treeObject.isActive == false) || (c.CanEat(treeObject, world) == false))
                            {
                                continue;
                            }
                        }

                        var creature = edible as Creature;
                        if (creature != null)
                        {
                            if ((creature.isActive == false) || (creature.ID == c.ID))
                            {
                                continue;
                            }
                        }

                        // Edibles that are neither TreeObject nor Creature are added without any
                        // check.
                        c.Context.LocalEdibles.Add(edible);
                    }
                }
            }

            // Slot 0 tracks the creature's own position and is not added to LocalEdibles. This
            // needs at least one grazing location.
            c.grazingLocations[0].UpdatePosition(c._position, world);

            for (int i = 1; i < c.grazingLocations.Count; i++)
            {
                // Each slot sits at angle i radians around the creature. Slots 1 to 9 use a radius
                // of WalkSpeed*1000 and later slots use half that. For example, with i=1 and
                // WalkSpeed 2, r is 2000, which gives an offset of about (1683, 0, 1081).
                float x = (float)Math.Sin((double)i);
                float z = (float)Math.Cos((double)i);

                float r = i > 9 ? c.Phenotype.WalkSpeed * 500f : c.Phenotype.WalkSpeed * 1000f;

                Vector3 offset = new Vector3(x * r, 0f, z * r);
                Vector3 newPosition = c._position + offset;
                // The height is snapped to the terrain so the point lies on the ground.
                newPosition.Y = world.terrain.getHeightFast(newPosition.X, newPosition.Z);

                c.grazingLocations[i].UpdatePosition(newPosition, world);

                c.Context.LocalEdibles.Add(c.grazingLocations[i]);
            }

            Succeed();
        }
    }
}
