namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// This enum limits the number of options for LOD to 3.
    /// Current definitions are: 
    /// 1: Render skin and bones
    /// 2: Render bones
    /// 3: Render nothing
    /// </summary>
    public enum LODLevel { FullyRendered = 1, ReducedDetail, NotRendered }
}
