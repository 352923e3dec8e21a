/*
 * Loads an effect and, when one exists, a fallback variant of it, then picks between them by a
 * shared static switch.
 */
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.Drawables
{
    public class BackwardsCompatibleShader
    {
        private Effect sm2Effect, sm3Effect;
        public Effect Effect
        {
            get
            {
                if (UsingShaderModel3 && sm3Effect != null)
                    return sm3Effect;
                return sm2Effect;
            }
        }

        public static bool UsingShaderModel3 = true;

        public BackwardsCompatibleShader(ContentManager Content, string name)
        {
            // A file named name + "_Fallback.fx" in the content root decides the split: if
            // present, name loads as the model 3 effect and the fallback as model 2; otherwise
            // sm3Effect stays null, so Effect returns the single effect.
            if (File.Exists(Content.RootDirectory + "\\" + name + "_Fallback.fx"))
            {
                sm3Effect = Content.Load<Effect>(name);
                sm2Effect = Content.Load<Effect>(name + "_Fallback");
            }
            else
            {
                sm3Effect = null;
                sm2Effect = Content.Load<Effect>(name);
            }
        }

    }
}
