/*
 * Gives world objects a position and keeps track of which cells of a square entity grid lie around
 * them. When an entity's grid cell changes, or a refresh is forced, it rebuilds the 3×3 list of
 * nearby nodes. It also moves creatures and edibles from the old centre node's lists into the new
 * one's and then calls a virtual hook for subclasses. Camera entities also keep a 2×2 block of
 * nodes, offset by half a cell.
 */
using System;
using System.Collections.Generic;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Creatures;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World
{
    /// <summary>
    /// The base type whose position the grid bookkeeping and subclasses read.
    /// </summary>
    public class Entity
    {
        #region Fields

        Vector3 poos;
        public Vector3 _position
        {
            get { return poos; }
            // Only the X component is checked for NaN; an assignment with a NaN X throws, and the
            // stored position stays unchanged.
            set {
                if (float.IsNaN(value.X))
                    throw new Exception("I cannot begin to describe how much I loathe NaN errors. I burn with the firey hatred of a thousand cthonic suns.");
                poos = value; 
            }
        }
        public float _rotation = 0f;
        /// <summary>
        /// Returns the plain position here; subclasses can override it to add height.
        /// </summary>
        public virtual Vector3 _positionWithHeight
        {
            get
            {
                return _position;
            }
        }

        #region Nested Nodes

        public bool isActive = false;

        public EntityGridNode oldNode; //this is set when a different node becomes the nearest to the entity.

        public List<EntityGridNode> closest9Nodes = new List<EntityGridNode>(); //the node closest to this entity and the 8 around it
        public List<EntityGridNode> closest4Nodes = new List<EntityGridNode>(); //the 4 nodes around this entity, offset by half a node
        int currentNodeX;
        int currentNodeY;
        int oldNodeX;
        int oldNodeY;
        #endregion
        #region Nested Half-Nodes
        //used for expensive editor-fields checks of drawable objects.
        int currentHalfNodeX; //for finding the correct vegetation node
        int currentHalfNodeY; //for finding the correct vegetation node
        int oldHalfNodeX; //for moving between vegetation nodes
        int oldHalfNodeY; //for moving between vegetation nodes
        #endregion

        #endregion

        //This is a bit slow, so it should only be executed when the entity actually changes nodes
        public void UpdateLocalVegeNodes(EntityGrid VegeGrid, float totalTerrainWidth, bool forceUpdate)
        {
            // World X and Z are scaled to grid cells; for example, with a terrain width of 1000
            // and 50 nodes per side, X = 510 gives 25.5, which truncates to cell 25.
            currentNodeX = (int)(_position.X / totalTerrainWidth * VegeGrid.nodesPerSide);
            currentNodeY = (int)(_position.Z / totalTerrainWidth * VegeGrid.nodesPerSide);

            while (currentNodeX <= 0) currentNodeX++;
            while (currentNodeY <= 0) currentNodeY++;
            while (currentNodeX >= VegeGrid.grid.GetLength(0) - 1) currentNodeX--;
            while (currentNodeY >= VegeGrid.grid.GetLength(1) - 1) currentNodeY--;

            // After the clamping loops above, the cell lies between 1 and the grid length minus 2,
            // so every neighbour index below is in range. The list is rebuilt only on a cell
            // change, on first use while it is empty, or when forced.
            if (oldNodeX != currentNodeX || oldNodeY != currentNodeY || closest9Nodes.Count == 0 || forceUpdate)
            {
                closest9Nodes.Clear();

                // The centre node must stay at index 0, because registration and oldNode both read
                // it from there.
                closest9Nodes.Add(VegeGrid.grid[currentNodeX, currentNodeY]);

                closest9Nodes.Add(VegeGrid.grid[currentNodeX, currentNodeY + 1]);
                closest9Nodes.Add(VegeGrid.grid[currentNodeX, currentNodeY - 1]);

                closest9Nodes.Add(VegeGrid.grid[currentNodeX + 1, currentNodeY]);
                closest9Nodes.Add(VegeGrid.grid[currentNodeX + 1, currentNodeY + 1]);
                closest9Nodes.Add(VegeGrid.grid[currentNodeX + 1, currentNodeY - 1]);

                closest9Nodes.Add(VegeGrid.grid[currentNodeX - 1, currentNodeY]);
                closest9Nodes.Add(VegeGrid.grid[currentNodeX - 1, currentNodeY + 1]);
                closest9Nodes.Add(VegeGrid.grid[currentNodeX - 1, currentNodeY - 1]);

                // The creature is added to the new centre node before being removed from the old
                // one; oldNode is null on the first call, so there is nothing to remove.
                Creature thisAsCreature = this as Creature;
                if (thisAsCreature != null)
                {
                    closest9Nodes[0].creaturesInNode.Add(thisAsCreature);
                    if (oldNode != null)
                        oldNode.creaturesInNode.Remove(thisAsCreature);
                }

                // An entity can be both a creature and an edible, in which case it is registered
                // in both lists.
                IEdible thisAsEdible = this as IEdible;
                if (thisAsEdible != null)
                {
                    closest9Nodes[0].localEdibles.Add(thisAsEdible);
                    if (oldNode != null)
                        oldNode.localEdibles.Remove(thisAsEdible);
                }

                // Recording the cell here is what stops the rebuild from running again until the
                // entity crosses into another cell.
                oldNodeX = currentNodeX;
                oldNodeY = currentNodeY;

                oldNode = closest9Nodes[0];

                // Runs after the lists and registrations are updated, so overrides see the new
                // neighbourhood.
                On_CurrentVegeNodeChanged();
            }

            //these half nodes are for checking lagging drawables with expensive Editor Fields.
            if (this is GameCamera)
            {
                // Subtracting half a cell picks the 2×2 block around the position; for example,
                // 25.5 gives 25, which yields nodes 25 and 26 on that axis.
                currentHalfNodeX = (int)(_position.X / totalTerrainWidth * VegeGrid.nodesPerSide - 0.5f);
                currentHalfNodeY = (int)(_position.Z / totalTerrainWidth * VegeGrid.nodesPerSide - 0.5f);
                while (currentHalfNodeX <= 0) currentHalfNodeX++;
                while (currentHalfNodeY <= 0) currentHalfNodeY++;
                while (currentHalfNodeX >= VegeGrid.grid.GetLength(0) - 1) currentHalfNodeX--;
                while (currentHalfNodeY >= VegeGrid.grid.GetLength(1) - 1) currentHalfNodeY--;
                // This uses the same clamping and rebuild rule as the 3×3 list, so the +1 indices
                // below stay within the grid.
                if (oldHalfNodeX != currentHalfNodeX || oldHalfNodeY != currentHalfNodeY || closest4Nodes.Count == 0 || forceUpdate)
                {
                    closest4Nodes.Clear();

                    closest4Nodes.Add(VegeGrid.grid[currentHalfNodeX, currentHalfNodeY]);
                    closest4Nodes.Add(VegeGrid.grid[currentHalfNodeX, currentHalfNodeY + 1]);
                    closest4Nodes.Add(VegeGrid.grid[currentHalfNodeX + 1, currentHalfNodeY]);
                    closest4Nodes.Add(VegeGrid.grid[currentHalfNodeX + 1, currentHalfNodeY + 1]);
                    oldHalfNodeX = currentHalfNodeX;
                    oldHalfNodeY = currentHalfNodeY;
                }
            }
           
        }

        /// <summary>
        /// Empty hook, called after each rebuild of the centre node.
        /// </summary>
        public virtual void On_CurrentVegeNodeChanged()
        {
            
        }
    }
}
