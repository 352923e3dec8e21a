namespace SpeciesALRE.World.Creatures
{
    // Adding new FSM types requires BehaviorTreeController and CreatureFSM to be updated for any new activity.

    /// <summary>
    /// A list of the main forms of activity a creature can have at any time.
    /// </summary>
    public enum CreatureFSM
    {
        /// <summary>
        /// Idle is 0 and Moving is forced to 2, so 1 is unused and Attacking continues from 3.
        /// </summary>
        Idle, Moving = 2, Attacking, Eating, Mating, Dead, Sleeping, Scanning
    }
}
