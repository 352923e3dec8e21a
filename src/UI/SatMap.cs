/*
 * Draws a minimap inside a zoomable, pannable control: active trees, creatures and rovers are
 * projected from world X/Z onto the control, and only those whose projected point falls strictly
 * inside its bounds are drawn. Update stores the mouse position and button state that Draw then
 * uses for two things: hover selection of the live creature nearest the cursor, and dragging the
 * world camera's RTS target to the pointed spot. Draw therefore changes selection state in
 * UIManager and the game, and moves the camera.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Artificial;

namespace SpeciesALRE.UI
{
    public class SatMap : ZoomPannableControl
    {
        #region Variables
        /// <summary>
        /// nodeTexture marks live creatures and sets their hover box size; the small texture marks
        /// trees and dead creatures.
        /// </summary>
        private Texture2D nodeTexture;
        private Texture2D smallNodeTexture;
        private Texture2D cameraFOV;

        private Texture2D roverTexture;

        private Vector2 mousePosition;
        private bool isMouseDown;
        /// <summary>
        /// Squared pixel distance of the nearest hovered creature so far; reset to float.MaxValue
        /// at the start of each Draw.
        /// </summary>
        private float distanceToCreature = 0;
        #endregion

        public SatMap(Game1 game, Texture2D nodeTexture, Texture2D smallNodeTexture, Texture2D cameraFOV, Texture2D roverTexture)
        {
            this.game = game;
            this.nodeTexture = nodeTexture;
            this.cameraFOV = cameraFOV;
            this.roverTexture = roverTexture;
            this.smallNodeTexture = smallNodeTexture;
        }
        /// <summary>
        /// Inputs are cached before the base update so Draw sees this update's mouse; the style is
        /// forced to None on every update.
        /// </summary>
        public void Update(Vector2 mousePosition, bool isMouseDown)
        {
            this.mousePosition = mousePosition;
            this.isMouseDown = isMouseDown;
            base.Update(mousePosition, isMouseDown);
            Style = GroupBoxStyle.None;
        }
        public override void Draw()
        {
            // ZoomPan size over screen size: a 960x540 ZoomPan on a 1920x1080 screen gives 0.5,
            // and dividing by it doubles distances, a 2x zoom.
            Vector2 zoomPanRatio = new Vector2((float)ZoomPan.Width / (float)Game1.screenWidth, (float)ZoomPan.Height / (float)Game1.screenHeight);

            distanceToCreature = float.MaxValue;

            Vector2 nodePos;
            foreach (TreeObject tree in world.vegeGrid.allTrees)
            {
                if (tree.isActive)
                {
                    // Example: world width 10000, tree at X 5000, Size.Y 0.5, screen height 1080
                    // gives 0.5 * 0.5 * 1080 = 270 pixels from the map origin before the pan and
                    // zoom terms.
                    nodePos = ((new Vector2(tree._position.X, tree._position.Z) / (world.terrain.TerrainWidth * world.terrainScale) * Size.Y * Game1.screenHeight) //the part that converts world position to node position
                            + ToScreenPosition //add sat map offset
                            - new Vector2(ZoomPan.Left,ZoomPan.Top)) //zoom pan offset
                            / zoomPanRatio; //zoom pan ratio

                    // The test uses the node's top-left point, so a texture there can overhang the
                    // right or bottom edge.
                    if (nodePos.X > ToScreenPosition.X && nodePos.X < ToScreenPosition.X + sizeWidth)
                    {
                        if (nodePos.Y > ToScreenPosition.Y && nodePos.Y < ToScreenPosition.Y + sizeHeight)
                        {
                            UIManager.spriteBatch.Draw(smallNodeTexture, nodePos, Color.DarkGreen);
                        }
                    }
                }
            }



            Color currentCol;
            //set node colours
            foreach (Creature creature in world.creatureList)
            {
                nodePos = ((new Vector2(creature._position.X, creature._position.Z) / (world.terrain.TerrainWidth * world.terrainScale) * Size.Y * Game1.screenHeight) + ToScreenPosition - new Vector2(ZoomPan.Left,ZoomPan.Top)) / zoomPanRatio;

                if (nodePos.X > ToScreenPosition.X && nodePos.X < ToScreenPosition.X + sizeWidth)
                {
                    if (nodePos.Y > ToScreenPosition.Y && nodePos.Y < ToScreenPosition.Y + sizeHeight)
                    {
                        // Dead creatures get a small red mark and take no part in hover selection.
                        if (creature.FiniteStateMachine != CreatureFSM.Dead)
                        {
                            currentCol = UIManager.GetNodeColour(creature, game.highlightFilter.CurrentHighlightFilter);

                            // The hover box reaches 10 pixels beyond the texture on each side;
                            // among the hovered nodes the smallest squared distance to the node's
                            // top-left wins.
                            if (mousePosition.X > nodePos.X - 10 && mousePosition.X < nodePos.X + nodeTexture.Width + 10)
                            {
                                if (mousePosition.Y > nodePos.Y - 10 && mousePosition.Y < nodePos.Y + nodeTexture.Height + 10)
                                {
                                    float dist = Vector2.DistanceSquared(mousePosition, nodePos);

                                    if (dist < distanceToCreature)
                                    {
                                        currentCol = Color.Gold;
                                        // Hovering alone selects: the creature, entity and species
                                        // are set and the specific-creature display is turned on
                                        // without a click.
                                        UIManager.selectedCreature = creature;
                                        game.selectedEntity = creature;
                                        game.selectedSpecies = creature.species;
                                        distanceToCreature = dist;//update closest node to mouse
                                        UIManager.displaySpecificCreature = true;
                                    }
                                }
                            }
                            // Members of the selected species are tinted halfway to gold; this
                            // check runs after hover selection, so the hovered creature's species
                            // is tinted in the same frame.
                            if (creature.species == game.selectedSpecies)
                            {
                                currentCol = Color.Lerp(currentCol, Color.Gold, 0.5f);
                            }
                            UIManager.spriteBatch.Draw(nodeTexture, nodePos, currentCol);
                        }
                        else
                        {
                            UIManager.spriteBatch.Draw(smallNodeTexture, nodePos, Color.Red);
                        }
                    }
                }
            }

            //Drag Terrain on sat map to move camera
            Vector2 newTarget;
            // Reverses the node projection: the mouse is scaled by the zoom ratio, the pan origin
            // is added and the control offset removed, then the result is divided by the map pixel
            // size and multiplied by the world width.
            if (isMouseDown)
            {
                if (mousePosition.X > ToScreenPosition.X && mousePosition.X < ToScreenPosition.X + sizeWidth)
                {
                    if (mousePosition.Y > ToScreenPosition.Y && mousePosition.Y < ToScreenPosition.Y + sizeHeight)
                    {
                        //mouse relative to absolute screen position
                        //then, set it to the absolute position of the terrain not the zoompanned sat map
                        //then, set it to the relative position of the terrain
                        //then, set it to the terrain position ratio to world position

                        
                        newTarget = (mousePosition*zoomPanRatio + new Vector2(ZoomPan.Left, ZoomPan.Top) - ToScreenPosition) / Game1.screenHeight / Size.Y * (world.terrain.TerrainWidth * world.terrainScale);
                        // Y is left at 0 because the camera's RTS update snaps the target's Y to
                        // the terrain.
                        world.cCamera.rtsTarget = new Vector3(newTarget.X, 0, newTarget.Y);
                    }
                }
            }

            // Rovers are drawn after the creatures, so their sprites sit on top, each rotated by
            // its chassis heading plus π/2 about sprite pixel (32,32) at half scale.
            foreach(Rover rover in world.roverList)
            {
                nodePos = ((new Vector2(rover.Chassis.position.X, rover.Chassis.position.Z) / (world.terrain.TerrainWidth * world.terrainScale) * Size.Y * Game1.screenHeight) + ToScreenPosition - new Vector2(ZoomPan.Left, ZoomPan.Top)) / zoomPanRatio;

                if (nodePos.X > ToScreenPosition.X && nodePos.X < ToScreenPosition.X + sizeWidth)
                {
                    if (nodePos.Y > ToScreenPosition.Y && nodePos.Y < ToScreenPosition.Y + sizeHeight)
                    {
                        UIManager.spriteBatch.Draw(roverTexture, nodePos, null, Color.White, 
                            (MathHelper.PiOver2 + (float)Math.Atan2(rover.Chassis.transform.Forward.Z, rover.Chassis.transform.Forward.X)), 
                            new Vector2(32, 32), 0.5f, SpriteEffects.None, 0f);
                    }
                }
            }

            // The base control draws after the nodes.
            base.Draw();
        }
    }
}
