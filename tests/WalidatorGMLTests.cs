/*
 * Each test gets a fresh temporary directory holding the mapazas.xsd schema and a two-object GML
 * file, plus its own WalidatorGML, and checks a valid file, a type error traced to its object, and
 * a file that is not well-formed XML.
 */
using System;
using System.IO;
using Dalnolia.MapaZas.NarzedziaZewnetrzne;
using Xunit;

namespace Tests
{
    public class WalidatorGMLTests : IDisposable
    {
        /// <summary>
        /// Mapa holds one or more Obiekt elements, each with one xs:int Wysokosc. The anyAttribute
        /// with ##other and skip lets the undeclared gml:id through unchecked.
        /// </summary>
        private const string Schemat = @"<?xml version=""1.0""?>
<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"" targetNamespace=""http://www.intergraph.com/geomedia/gml"" elementFormDefault=""qualified"">
  <xs:element name=""Mapa"">
    <xs:complexType>
      <xs:sequence>
        <xs:element name=""Obiekt"" maxOccurs=""unbounded"">
          <xs:complexType>
            <xs:sequence>
              <xs:element name=""Wysokosc"" type=""xs:int""/>
            </xs:sequence>
            <xs:anyAttribute namespace=""##other"" processContents=""skip""/>
          </xs:complexType>
        </xs:element>
      </xs:sequence>
    </xs:complexType>
  </xs:element>
</xs:schema>";

        private readonly string katalog = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly WalidatorGML walidator = new WalidatorGML();

        public WalidatorGMLTests()
        {
            Directory.CreateDirectory(katalog);
            File.WriteAllText(Path.Combine(katalog, "mapazas.xsd"), Schemat);
        }

        public void Dispose()
        {
            Directory.Delete(katalog, true);
        }

        /// <summary>
        /// The text goes unescaped into the second object, o2, while the first object always has id
        /// o1 and height 5.
        /// </summary>
        private string Plik(string wysokosc2)
        {
            string sciezka = Path.Combine(katalog, "mapa.gml");
            File.WriteAllText(sciezka, "<Mapa xmlns=\"http://www.intergraph.com/geomedia/gml\" xmlns:gml=\"http://www.opengis.net/gml\">"
                + "<Obiekt gml:id=\"o1\"><Wysokosc>5</Wysokosc></Obiekt>"
                + "<Obiekt gml:id=\"o2\"><Wysokosc>" + wysokosc2 + "</Wysokosc></Obiekt></Mapa>");
            return sciezka;
        }

        [Fact]
        public void PoprawnyPlikNieMaBledow()
        {
            Assert.True(walidator.SprawdzPlik(Plik("7")));
            Assert.Equal(0, walidator.PodajLiczbeBledow());
        }

        [Fact]
        public void BladSchematuMaIdentyfikatorObiektu()
        {
            // "abc" is not an xs:int, so the identifier list holds just o2 and the description
            // quotes the value.
            Assert.False(walidator.SprawdzPlik(Plik("abc")));
            Assert.Equal(new[] { "o2" }, walidator.PodajIdentyfikatory());
            Assert.Contains("abc", walidator.PodajOpisBledu(0));
        }

        [Fact]
        public void PlikNiebedacyXmlDajeJedenBlad()
        {
            // "7</Obiekt>" closes Obiekt early and leaves the file ill-formed, giving one error
            // with no object identifier.
            Assert.False(walidator.SprawdzPlik(Plik("7</Obiekt>")));
            Assert.Equal(new[] { "Plik nie jest poprawnym plikiem XML." }, walidator.PodajOpisyBledow());
            Assert.Null(walidator.PodajIdentyfikator(0));
        }
    }
}
