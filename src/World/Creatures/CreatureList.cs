/*
 * Manages the simulation's creatures: a fixed pool of pre-built creatures sized to the profile's
 * total cap, from which creatures are taken, plus a list and an ID dictionary of the ones in play.
 * InitialiseQueue must run before Update, and LoadContent must run before sprite drawing. Each
 * Update counts live and dead creatures, posts one-time extinction messages, tunes the global food
 * efficiencies against population pressure, updates every creature, removes deleted ones and fills
 * a point-sprite array. PrepareDraw decides each creature's level of detail and whether it becomes
 * a sprite, which the next Update reads. Draw_CreatureLODSprites then renders the collected
 * sprites.
 */
using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using SpeciesALRE.BehaviorTree;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Speciation;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.UI;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A data structure to store and manage multiple creatures.
    /// </summary>
    public class CreatureList : IEnumerable<Creature>
    {
        /// <summary>
        /// The number of live and dead creatures in the list.
        /// </summary>
        public int liveCreatures;
        /// <summary>
        /// Both counts are rebuilt from scratch at the start of each Update. A creature counts as
        /// dead while its state machine is Dead and it is still in the list.
        /// </summary>
        public int deadCreatures;

        /// <summary>
        /// The list of active creatures.
        /// </summary>
        public List<Creature> creatureList;
        /// <summary>
        /// Mirrors creatureList, keyed by creature ID. Add and the deletion step in Update keep the
        /// two in step, and Add throws if an ID is already present.
        /// </summary>
        public Dictionary<int, Creature> creatureDictionary;
        /// <summary>
        /// Round-robin cursor into creatureList that wraps back to zero when it reaches the list
        /// count.
        /// </summary>
        private int creatureLoopOverCount = 0;

        /// <summary>
        /// Reset by PrepareDraw each call. It counts the visible creatures given geometry, and is
        /// compared against creatureDrawCap.
        /// </summary>
        private int creaturesDrawn = 0;

        /// <summary>
        /// Sum of drawCost over the creatures drawn so far in PrepareDraw. Full detail stops once
        /// it reaches creatureLODDetailCap.
        /// </summary>
        private int creatureDetailDrawn = 0;

        /// <summary>
        /// Starting at -240 means that at simulation time 0 the first adjustment already sees 120
        /// seconds elapsed, computed as 0 + 240 - 120.
        /// </summary>
        private float LastFoodEfficiencyAdjustmentTime = -240f;

        /// <summary>
        /// An array of creatures that can only be a certain length, that are then inserted into the list.
        /// </summary>
        public Creature[] creatureQueue;

        /// <summary>
        /// Gets an inactive creature from the queue for use.
        /// </summary>
        /// <returns></returns>
        public Creature GetCreatureFromQueue()
        {
            // First pass returns the first inactive creature already marked inQueue, and marks
            // each unmarked inactive one it passes. For example, [active, inactive unmarked,
            // inactive marked] marks index 1 and returns index 2.
            int index = 0;
            while (index < creatureQueue.Length)
            {
                if (!creatureQueue[index].isActive)
                {
                    if (creatureQueue[index].inQueue)
                    {
                        return creatureQueue[index];
                    }
                    else
                        creatureQueue[index].inQueue = true;
                }
                index++;
            }
            // Runs only when no inactive creature was marked before this call, and returns the
            // first inactive one, which the first pass has just marked.
            index = 0;
            while (index < creatureQueue.Length)
            {
                if (!creatureQueue[index].isActive)
                {
                    if (!creatureQueue[index].isActive)
                    {
                        return creatureQueue[index];
                    }
                }
                index++;
            }
            // Reached only when every pooled creature is active.
            throw new Exception("All creature spots in CreatureQueue (Length: " + creatureQueue.Length + ") already taken. Is your Starting Creature count larger than your creature cap? (if not, try deleting Profile.txt)");
        }


        #region Accessors

        public int Count
        {
            get { return creatureList.Count; }
        }

        public Creature this[int index]
        {
            get
            {
                return creatureList[index];
            }
            set
            {
                creatureList[index] = value;
            }
        }

        /// <summary>
        /// The creature's ID must be new, since Dictionary.Add throws on a repeat. Nothing here
        /// marks the creature active or checks the cap.
        /// </summary>
        public void Add(Creature creature, Species species)
        {
            creatureList.Add(creature);
            creatureDictionary.Add(creature.ID, creature);
            species.AddCreature(creature);
        }

        /// <summary>
        /// Empties only the list and the dictionary. Pooled creatures keep their isActive and
        /// inQueue flags, and species keep their members.
        /// </summary>
        internal void Clear()
        {
            creatureList.Clear();
            creatureDictionary.Clear();
        }

        #endregion

        #region Sorting
        /// <summary>
        /// Sorts in ascending order, so creatures with lower lodActual come first in PrepareDraw
        /// and take the draw and detail budgets first.
        /// </summary>
        private int compareCreaturesByLODActual(Creature x, Creature y)
        {
            return (x.LOD.lodActual.CompareTo(y.LOD.lodActual));
        }
        #endregion


        /// <summary>
        /// Update fills the sprite array and uploads it to the dynamic buffer.
        /// Draw_CreatureLODSprites draws from the array itself, using the effect loaded in
        /// LoadContent.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.VertexDeclaration creatureSpriteVertexDeclaration;
        private VertexPositionColorTexture[] creatureSpriteArray;
        DynamicVertexBuffer creatureSpriteBuffer;

        Effect creatureSpriteEffect;

        SpeciesList speciesList;

        public void LoadContent(Microsoft.Xna.Framework.Graphics.GraphicsDevice GraphicsDevice, ContentManager Content, SpeciesList speciesList)
        {
            this.speciesList = speciesList;
            creatureSpriteEffect = Content.Load<Effect>("CreatureSpriteEffect");
            creatureSpriteEffect.Parameters["Texture"].SetValue(Content.Load<Texture2D>(@"Body Parts\CreatureSprite"));
            creatureSpriteVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColorTexture.VertexElements);
            // Re-arms both one-time messages whenever content is loaded.
            displacedLocalWildlife = false;
            allExtinct = false;
        }

        /// <summary>
        /// Latches so each congratulation message is posted once. The all-extinct message also sets
        /// displacedLocalWildlife, which suppresses the displacement message.
        /// </summary>
        bool displacedLocalWildlife = false;
        bool allExtinct = false;

        /// <summary>
        /// Running sum of the per-update changes in live count, decayed every update. It stays
        /// positive while the population grows.
        /// </summary>
        public float populationAccelleration = 0f;

        /// <summary>
        /// Updates everything related to each creature.
        /// </summary>
        public void Update(GameTime gameTime, World world, ref Entity selectedEntity, ref Species selectedSpecies,
            ref Species semiSelectedSpecies,SelectionMode selectionMode, HighlightFilter highlightFilter, bool ultraTime, ref bool hittingCreatureCap, EntityGrid vegeGrid, QuadTerrain terrain,
            SpeciesList speciesList, float totalSimulationTime)
        {
            // The live count starts from the whole list and drops by one for each dead creature
            // still held.
            int oldliveCreatures = liveCreatures;
            liveCreatures = creatureList.Count;
            deadCreatures = 0;
            bool wildlife = false;
            foreach (Creature creature in creatureList)
            {
                if (creature.FiniteStateMachine == CreatureFSM.Dead)
                {
                    liveCreatures--;
                    deadCreatures++;
                }
                else
                {
                    if (creature.Owner == Ownership.Wild)
                    {
                        wildlife = true;
                    }
                }
            }

            // Compares counts only: it fires once the number of live creatures equals the
            // nursery's creature count.
            if (liveCreatures == world.Nursery.Creatures.Count && !allExtinct)
            {
                UIManager.CurrentInstance.MessagingHandler.AddMessage("Every creature outside the nursery is now dead. Every one of them. Congratulations!", true, new Vector3(1, 1, 0));
                displacedLocalWildlife = true;
                allExtinct = true;
            }
            else
                if (!wildlife && !displacedLocalWildlife)
            {
                // Reached when no living creature is wild and neither message has fired yet.
                UIManager.CurrentInstance.MessagingHandler.AddMessage("Your horribly invasive species has completely displaced the native wildlife. Congratulations!", true, new Vector3(1, 1, 0));
                displacedLocalWildlife = true;
            }
            // Track the accelleration of the creature population.
            if (oldliveCreatures != 0)
                populationAccelleration += (liveCreatures - oldliveCreatures);

            // At a given speed, the acceleration decays.
            int sim = 0;
            // Decay is applied once per speed multiple, so at speed 4 the factor is 0.9995^4,
            // about 0.998 per update.
            for (; sim < world.gameSpeedMultiplier; sim++)
                populationAccelleration *= 0.9995f;

            if (WorldOptions.DynamicFoodEfficiency)
            {
                // Time since the last change, minus a 120-second grace, clamped between a
                // speed-scaled minimum and 240 seconds. For example, 300 seconds after a change
                // gives 180.
                float timeSinceLastAdjust = MathHelper.Clamp(world.totalSimulationTime - LastFoodEfficiencyAdjustmentTime - 120f, 0.01f * world.gameSpeedMultiplier, 4 * 60f);
                // Projects the creature count outside the nursery ahead by eight times the
                // acceleration. If that exceeds three quarters of the cap, food is cut; a cap of
                // 1000 trips at 750.
                if (creatureList.Count - world.Nursery.Creatures.Count + (populationAccelleration * 8f) > ProfileOptions.creatureTotalCap * 0.75f)
                {
                    // Each efficiency shrinks by timeSinceLastAdjust/1200 of itself: 180 seconds
                    // removes 15%, and the 240-second ceiling removes 20%.
                    WorldOptions.MeatEfficiency -= ( (timeSinceLastAdjust / (20 * 60)) * (WorldOptions.MeatEfficiency));
                    WorldOptions.VegetationEfficiency -= ( (timeSinceLastAdjust / (20 * 60)) * (WorldOptions.VegetationEfficiency));
                    WorldOptions.GrazingEfficiency -= ( (timeSinceLastAdjust / (20 * 60)) * (WorldOptions.GrazingEfficiency));
                    // After a change, any further change within two minutes uses only the small
                    // minimum interval.
                    LastFoodEfficiencyAdjustmentTime = world.totalSimulationTime;
                }
                else if (creatureList.Count + (populationAccelleration * 8f) < 0f)
                {
                    // Raises the efficiencies by the same proportion. This branch needs the list
                    // count plus eight times the acceleration to be negative, which only a
                    // strongly negative acceleration produces.
                    WorldOptions.MeatEfficiency += ( (timeSinceLastAdjust / (20 * 60)) * (WorldOptions.MeatEfficiency));
                    WorldOptions.VegetationEfficiency += ( (timeSinceLastAdjust / (20 * 60)) * (WorldOptions.VegetationEfficiency));
                    WorldOptions.GrazingEfficiency += ( (timeSinceLastAdjust / (20 * 60)) * (WorldOptions.GrazingEfficiency));
                    LastFoodEfficiencyAdjustmentTime = world.totalSimulationTime;
                }
            }

            // Tracks the list length as deleted creatures are removed inside the loop.
            int count = creatureList.Count;
            creatureSpriteCount = 0;
            highlightFilter.Reset();
            for (int i = 0; i < creatureList.Count; i++)
            {
                Creature creature = creatureList[i];
                #region Species Selection
                // The flag is rewritten every update, so only the current selectedEntity is
                // marked.
                if (creature == selectedEntity)
                    creature.isSelected = true;
                else
                    creature.isSelected = false;

                #endregion

                #region Update Creature Consumption Totals
                // Per-frame intakes are folded into the running totals and zeroed, so feeding
                // during the next update starts from nothing.
                creature.meatEnergyConsumed += creature.meatEnergyConsumedThisFrame;
                creature.grassEnergyConsumed += creature.grassEnergyConsumedThisFrame;
                creature.treeEnergyConsumed += creature.treeEnergyConsumedThisFrame;


                creature.meatEnergyConsumedThisFrame = 0f;
                creature.grassEnergyConsumedThisFrame = 0f;
                creature.treeEnergyConsumedThisFrame = 0f;
                #endregion


                // Creatures without genetic values skip behaviour, drawing, deletion and sprite
                // handling.
                if (creature.GeneticValues.Count == 0)
                    continue;

                creature.UpdateBehaviorals(gameTime, world, ref hittingCreatureCap);

                creature.UpdateDrawables(selectedSpecies, semiSelectedSpecies, selectionMode, highlightFilter);


                // Clearing isActive returns the creature to the pool for GetCreatureFromQueue. Its
                // genetic distances are cleared, and it leaves both the dictionary and the list.
                if (creature.needsDeletion)
                {
                    creature.needsDeletion = false;
                    creature.isActive = false;
                    creature.Genome.GeneticDistances.Clear();
                    creatureDictionary.Remove(creature.ID);
                    creatureList.RemoveAt(i);
                    count--;

                    // RemoveAt shifts later creatures down one place. When the removed creature
                    // was the last one, the loop stops here.
                    if (i == count) break;
                }


                // Create the creature sprite.
                if (!ultraTime)
                {
                    // drawnAsSprite comes from the latest PrepareDraw, and dead creatures get no
                    // sprite.
                    if (creature.LOD.drawnAsSprite)
                    {
                        if (!(creature.FiniteStateMachine == CreatureFSM.Dead))
                        {
                            // Places the sprite 0.6 of the torso's offset height below the
                            // creature's raised position. The colour includes the current
                            // highlight tint, and the creature's size goes into both texture
                            // coordinates.
                            creatureSpriteArray[creatureSpriteCount].Position = creature._positionWithHeight + Vector3.Down*creature.BodyPlan.Torso.OffsetHeight*0.6f;
                            creatureSpriteArray[creatureSpriteCount].Color = new Microsoft.Xna.Framework.Graphics.Color(creature.PrimaryColour + creature.highlightTint.FinalTint);
                            creatureSpriteArray[creatureSpriteCount].TextureCoordinate = new Vector2(creature.Specimen.actualSize, creature.Specimen.actualSize);
                            creatureSpriteCount++;
                        }
                    }
                }
            }

            // Uploads the whole array, including entries past creatureSpriteCount left from
            // earlier updates.
            creatureSpriteBuffer.SetData<VertexPositionColorTexture>(creatureSpriteArray);
        }

        private void UpdateAllCreaturesPeriodicStimuli(float gameSpeedMultiplier, EntityGrid VegeGrid, QuadTerrain terrain, MapBoundaries mapBoundaries, FenceList fenceList)
        {
            int stimuliCount = (int)(creatureList.Count * 0.003f * gameSpeedMultiplier);
            for (int ii = 0; ii <= stimuliCount; ii++)
            {
                creatureLoopOverCount++;
                if (creatureLoopOverCount >= creatureList.Count) creatureLoopOverCount = 0;
            }
        }

        /// <summary>
        /// Works out each creature's level of detail and prepares it for drawing.
        /// </summary>
        public void PrepareDraw(GameCamera cCamera, QuadTerrain terrain, float totalSimulationTime, Creature selectedCreature, SelectionMode SelectionMode, ref int cCount, ref float maximumMutationHighlight, float gameSpeedMultiplier)
        {
            creaturesDrawn = 0;
            creatureDetailDrawn = 0;
            // The sort uses lodActual values from the previous call, because they are recalculated
            // inside the loop.
            creatureList.Sort(new Comparison<Creature>(compareCreaturesByLODActual));
            foreach (Creature creature in creatureList)
            {

                creature.highlightLevel = 0;

                // Mutation highlight decays by 3.5% per call, and the caller's maximum is only
                // ever raised.
                creature.mutationHightlightLevel *= 0.965f;
                if (creature.mutationHightlightLevel > maximumMutationHighlight)
                    maximumMutationHighlight = creature.mutationHightlightLevel;

                // Visible creatures get geometry until creatureDrawCap are drawn. Full detail
                // lasts while the summed drawCost is below creatureLODDetailCap: with a cap of 10
                // and costs of 4, the first three are full (sums 0, 4 and 8) and later ones are
                // reduced.
                if (cCamera.boundingFrustum.Intersects(creature.Specimen.boundingSphere))
                {
                    creature.LOD.CalculateLODActual(creature, cCamera);
                    if (creaturesDrawn < ProfileOptions.creatureDrawCap)
                    {
                        if (creatureDetailDrawn < ProfileOptions.creatureLODDetailCap)
                        {
                            creature.LOD.LODLevel = LODLevel.FullyRendered;
                        }
                        else
                        {
                            creature.LOD.LODLevel = LODLevel.ReducedDetail;
                        }

                        creature.PrepareDraw(cCamera._position, terrain.getHeight(creature._position.X, creature._position.Z), totalSimulationTime, gameSpeedMultiplier, true);
                        cCount += 1;
                        creaturesDrawn++;
                        creatureDetailDrawn += creature.drawCost;
                        creature.LOD.drawnAsSprite = false;
                    }
                    else
                    {
                        // Visible creatures past the draw cap become point sprites, and their
                        // world matrix is still computed.
                        creature.LOD.LODLevel = LODLevel.NotRendered;
                        creature.BodyPlan.CalculateCreatureWorldMatrix(creature, true);
                        creature.LOD.drawnAsSprite = true;
                    }
                }
                else
                {
                    // Off-screen creatures keep a current world matrix but are neither drawn nor
                    // turned into sprites.
                    creature.BodyPlan.CalculateCreatureWorldMatrix(creature, true);
                    creature.LOD.drawnAsSprite = false;
                    creature.LOD.LODLevel = LODLevel.NotRendered;
                }
                
            }
            
        }

        /// <summary>
        /// Enables point sprites up to 256 pixels, with alpha blending using the Add operation. The
        /// alpha test discards pixels of zero alpha, and depth is tested without writing, so
        /// sprites do not hide one another.
        /// </summary>
        private void SetParticleRenderStates(RenderState renderState)
        {
            renderState.PointSpriteEnable = true;
            renderState.PointSizeMax = 256;
            renderState.AlphaBlendEnable = true;
            renderState.AlphaBlendOperation = BlendFunction.Add;
            renderState.AlphaTestEnable = true;
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.ReferenceAlpha = 0;
            renderState.DepthBufferEnable = true;
            renderState.DepthBufferWriteEnable = false;
        }

        private int creatureSpriteCount = 0;

        public void Draw_CreatureLODSprites(GraphicsDevice GraphicsDevice, CameraMatrices CameraMatrices)
        {
            //prepare renderstates
            SetParticleRenderStates(GraphicsDevice.RenderState);

            creatureSpriteEffect.CurrentTechnique = creatureSpriteEffect.Techniques[0];
            creatureSpriteEffect.Parameters["View"].SetValue(CameraMatrices.viewMatrix);
            creatureSpriteEffect.Parameters["Projection"].SetValue(CameraMatrices.projectionMatrix);
            creatureSpriteEffect.Parameters["ViewportHeight"].SetValue(Game1.screenHeight);
            // Draws straight from the client array, using the sprite count gathered in the last
            // Update.
            if (creatureSpriteCount > 0)
            {
                creatureSpriteEffect.Begin();
                foreach (EffectPass pass in creatureSpriteEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    GraphicsDevice.VertexDeclaration = creatureSpriteVertexDeclaration;
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, creatureSpriteArray, 0, creatureSpriteCount);
                    pass.End();
                }
                creatureSpriteEffect.End();
            }

            // Only point sprites and depth writes are restored, so the blending and alpha-test
            // states stay as set.
            GraphicsDevice.RenderState.PointSpriteEnable = false;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }
        

        /// <summary>
        /// Initialises the creature queue with newborn creatures.
        /// </summary>
        internal void InitialiseQueue(Microsoft.Xna.Framework.Graphics.GraphicsDevice GraphicsDevice, CreatureData cData, StatData sData)
        {
            // The pool, sprite array and vertex buffer are all sized to creatureTotalCap. Because
            // this also replaces the list and dictionary, it must run before Update and discards
            // any earlier creatures.
            creatureQueue = new Creature[ProfileOptions.creatureTotalCap];
            for (int i = 0; i < ProfileOptions.creatureTotalCap; i++)
            {
                creatureQueue[i] = new Creature(cData, sData);
            }

            creatureList = new List<Creature>();
            creatureDictionary = new Dictionary<int, Creature>();
            creatureSpriteArray = new VertexPositionColorTexture[ProfileOptions.creatureTotalCap];
            for(int i = 0; i < ProfileOptions.creatureTotalCap; i++)
                creatureSpriteArray[i] = new VertexPositionColorTexture();
            creatureSpriteBuffer = new DynamicVertexBuffer(GraphicsDevice, VertexPositionColorTexture.SizeInBytes * ProfileOptions.creatureTotalCap, BufferUsage.Points);
        }
        /// <summary>
        /// Enumerates the list directly, so adding or removing creatures during a foreach throws.
        /// </summary>
        public IEnumerator<Creature> GetEnumerator()
        {
            return creatureList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return creatureList.GetEnumerator();
        }

    }
}
