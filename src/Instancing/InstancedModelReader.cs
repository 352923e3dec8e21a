/*
 * Content reader that builds an InstancedModel directly from the content stream and ignores any
 * existing instance passed in.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace SpeciesALRE.Instancing {
  public class InstancedModelReader : Microsoft.Xna.Framework.Content.ContentTypeReader<InstancedModel> {
    protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance) {
      return new InstancedModel(input);
    }
  }
}
