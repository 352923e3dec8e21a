using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE;
using Xunit;

namespace SpeciesALRE.Tests
{
    // World saves are written with Extensions.WriteAttribute and read back with ValueTo...
    public class SaveFormatTests
    {
        static XmlElement RoundTrip(System.Action<XmlWriter> write)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("e");
                write(writer);
                writer.WriteEndElement();
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text.ToString());
            return doc.DocumentElement;
        }

        [Fact]
        public void AttributesReadBackWhatWasWritten()
        {
            Matrix m = Matrix.CreateRotationY(0.5f) * Matrix.CreateTranslation(1.5f, -2.25f, 3f);
            XmlElement e = RoundTrip(w =>
            {
                w.WriteAttribute("v2", new Vector2(1.5f, -2f));
                w.WriteAttribute("v3", new Vector3(1.5f, -2f, 0.25f));
                w.WriteAttribute("v4", new Vector4(1f, 2f, -3.5f, 4f));
                w.WriteAttribute("c", new Color(255, 128, 0, 7));
                w.WriteAttribute("m", m);
                w.WriteAttribute("b", true);
            });
            Assert.Equal(new Vector2(1.5f, -2f), e.Attributes["v2"].ValueToVector2());
            Assert.Equal(new Vector3(1.5f, -2f, 0.25f), e.Attributes["v3"].ValueToVector3());
            Assert.Equal(new Vector4(1f, 2f, -3.5f, 4f), e.Attributes["v4"].ValueToVector4());
            Assert.Equal(new Color(255, 128, 0, 7), e.Attributes["c"].ValueToColor());
            Matrix back = e.Attributes["m"].ValueToMatrix();
            Assert.Equal(m.Translation, back.Translation);
            Assert.True(System.Math.Abs(m.M13 - back.M13) < 1e-6f && System.Math.Abs(m.M31 - back.M31) < 1e-6f);
            Assert.True(e.Attributes["b"].ValueToBool());
        }
    }
}
