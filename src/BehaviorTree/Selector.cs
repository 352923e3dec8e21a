namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Tries its children in order until one succeeds. It succeeds at the first child that
    /// succeeds and fails once the last child has failed; it runs as a Sequence does.
    /// </summary>
    public class Selector : Sequence
    {
        public Selector(params Routine[] routines)
            : base(true, routines)
        {
        }
    }
}
