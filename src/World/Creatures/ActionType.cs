using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Current action being performed by a creature.
    /// PIRATE ADDITIONS
    /// 17 = dead (which triggers death anim)
    /// 18 = grazing (right click static colour)
    /// 19 = win (dance dance revolution)
    /// 20 = chase (can hunt/attack)
    /// 21 = attack (can hunt/attack)
    /// 22 = ow (triggering/running/hit)
    /// 23 = om nom nom (wait for eat animation to be over)
    /// 24 = mate (progeny generate around the partner mate)
    /// 25 = done (well... done? idle/wander)
    /// 26 = being fed (when they are feed too much)
    /// 27 = being spliced (when they are transformed by splicer)
    /// 28 = it's alliiiive (when they are fed by energy mite)
    /// 29 = irradiated
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// The numbers are fixed and matched by the list above, so never renumber members.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Plant actions take 1 to 8; 6 is left unassigned.
        /// </summary>
        Ignore_Plant = 1,
        Eat_Plant = 2,
        Attack_Plant = 3,
        Play_Plant = 4,
        Mate_Plant = 5,

        /// <summary>
        /// 6 is skipped here, so casting 6 to this enum gives an unnamed value.
        /// </summary>
        Approach_Plant = 7,
        Flee_Plant = 8,

        /// <summary>
        /// Creature actions 9 to 16 follow the plant layout, offset by 8, e.g. Eat_Plant 2 and
        /// Eat_Creature 10.
        /// </summary>
        Ignore_Creature = 9,
        Eat_Creature = 10,
        Attack_Creature = 11,
        Play_Creature = 12,
        Mate_Creature = 13,

        /// <summary>
        /// 14 is unassigned, mirroring the gap at 6.
        /// </summary>
        Approach_Creature = 15,
        Flee_Creature = 16,

        /// <summary>
        /// 17 to 29 are the extra states listed above; 17 starts the death animation.
        /// </summary>
        DED = 17, // or death
        GRAZING = 18,
        WIN = 19,
        CHASE = 20,
        ATTACK = 21,
        OW = 22,
        OM_NOM_NOM = 23,
        MATE = 24,
        DONE = 25,
        BEING_FED = 26,
        BEING_SPLICED = 27,
        ITS_ALIIIIVE = 28,
        BEING_IRRADIATED = 29,
        /// <summary>
        /// None is 30 rather than 0; Unknown holds 0, the default value.
        /// </summary>
        None = 30,
        Wander = 31,
        ZZzzz = 32

    }
}
