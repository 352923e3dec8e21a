using SpeciesALRE.Drawables;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A body part drawn with its own skinned model (limb pair, tail, neck): a chain of bones off
    /// the torso. Hub is its sibling, a body part without a model of its own.
    /// </summary>
    public class Link : BodyPart
    {
        /// <summary>
        /// Null for a part that is not expressed (a limb of type 0).
        /// </summary>
        protected SkinnedBodyModel model;
        internal BodyCovering bodyCovering;

        public Link()
        {
        }

        public void Initialise(SkinnedBodyModel model)
        {
            this.model = model;
        }
    }
}
