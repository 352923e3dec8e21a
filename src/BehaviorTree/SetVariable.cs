/*
 * Behavior tree leaf that writes an entity into a creature's context through a setter passed in by
 * the caller, so one class can assign any context field, and then reports success.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using System;
using System.Collections.Generic;

namespace SpeciesALRE.BehaviorTree
{
    public class SetVariable : Leaf
    {
        private Func<Entity> Value { get; set; }

        private Action<BehaviorTreeContext, Entity> SetterAction { get; set; }

        public SetVariable(Action<BehaviorTreeContext, Entity> setterAction, Func<Entity> value)
        {
            Value = value;
            SetterAction = setterAction;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature creatre = entity as Creature;
            // A null value factory stores null, which lets the same leaf clear a field. Otherwise
            // the factory is called again on every act, so the value is read fresh each time.
            if (Value == null)
                SetterAction(creatre.Context, null);
            else
                SetterAction(creatre.Context, Value());

            Succeed();
        }
    }
}
