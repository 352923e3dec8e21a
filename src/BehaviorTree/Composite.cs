/*
 * Abstract routine that stores a parent routine and an array of child routines through plain
 * get/set properties, with no checks.
 */
namespace SpeciesALRE.BehaviorTree
{
    public abstract class Composite : Routine
    {
        Routine parent;
        public Routine Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        Routine[] children;
        public Routine[] Children
        {
            get { return this.children; }
            set { this.children = value; }
        }
    }
}
