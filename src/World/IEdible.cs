/*
 * A food source reports whether it is edible, its energy and its efficiency. It accepts Consume
 * amounts, holds a settable count of creatures trying to eat it, and computes its optimality for a
 * given Creature.
 */
using Microsoft.Xna.Framework;

using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World
{
    public interface IEdible
    {
        bool IsEdible { get;  }

        float EdibleEnergy { get; }
        float Efficiency { get; }

        void Consume(float amount);

        int NumberOfCreaturesTryingToEatMe { get; set; }
        Vector3 _position { get; }
        Vector3 _positionWithHeight { get; }
        float FoodSourceOptimality { get; }
        void CalculateOptimality(Creature creature);
    }
}
