/*
 * Behavior-tree leaf that clears the emotion controller given at construction, rather than one
 * taken from the acting entity, and then succeeds on its first act.
 */
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    public class ClearEmotions : Leaf
    {
        private EmotionController controller;

        public ClearEmotions(EmotionController controller)
        {
            this.controller = controller;
        }
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            controller.Clear();
            Succeed();
        }
    }
}
