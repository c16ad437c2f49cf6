using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;

namespace Dalnolia.MapaZas.NarzedziaZewnetrzne
{
    /// <summary>
    /// Klasa zawierajšca metody sprawdzajšce poprawnoľę pliku GML
    /// </summary>
    [ProgId("MapaZas.WalidatorGML")]
    [ComVisible(true)]
    public class WalidatorGML
    {
        /// <summary>
        /// Parallel lists. Index i in identyfikatory belongs to index i in opisy, so both must
        /// always be added to together, through DodajBlad.
        /// </summary>
        private List<String> identyfikatory = new List<String>();
        private List<String> opisy = new List<String>();

        /// <summary>
        /// Sprawdza plik GML sprawdzajšc poprawnoľę zapisu w formacie XML oraz zgodnoľę zwalidacji ze znajdujšcym siź w pliku schematem
        /// </summary>
        /// <param name="sciezkaDoPlikuGML">Pełna úcieľka do pliku GML</param>
        /// <returns>TRUE w przypadku gdy nie stwierdzono błćdów, w przeciwnym wypadku - FALSE</returns>
        public bool SprawdzPlik(String sciezkaDoPlikuGML)
        {
            XmlReader xmlReader = null;

            try 
            {
                // Clearing both lists at the start means the getters only report the most recent
                // file checked.
                identyfikatory.Clear();
                opisy.Clear();

                // A full parse is done first, without resolving external entities or DTDs, so that
                // a malformed file yields one error entry instead of a partial run of schema
                // errors.
                if (CzyPlikToXML(sciezkaDoPlikuGML) == false)
                {
                    DodajBlad(null, "Plik nie jest poprawnym plikiem XML.");
                    return false;
                }

                //Pobieram úcieľkź do katalogu Ľródłowego, ponieważ plik schematu znajduje siź w tym samym katalogu co plik do sprawdzenia
                String sciezkaSchematStart = Path.GetDirectoryName(sciezkaDoPlikuGML);

                XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
                // The schema is always read from mapazas.xsd in the folder of the checked file. A
                // missing or invalid schema throws at Add or Compile. Only an XmlException or
                // XmlSchemaException is turned into an entry, and anything else, such as a missing
                // file, reaches the caller.
                xmlSchemaSet.Add("http://www.intergraph.com/geomedia/gml", sciezkaSchematStart + "\\mapazas.xsd");
                xmlSchemaSet.Compile();

                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                xmlReaderSettings.ValidationType = ValidationType.Schema;
                // Warnings raise the handler too, so they count as errors and make the result
                // false.
                xmlReaderSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                xmlReaderSettings.CloseInput = true;
                xmlReaderSettings.ConformanceLevel = ConformanceLevel.Auto;
                xmlReaderSettings.Schemas = xmlSchemaSet;
                //do zmiennej tmpGmlId zapisuje siź wartoľę identyfikatora, który jest przypisany do wystšpienia
                //elementu gml:featureMemberW przypadku wystšpienia bledu walidacji mogę pobrac odpowiedni identyfikator
                xmlReaderSettings.ValidationEventHandler += new ValidationEventHandler(ValidationEventHandler);

                xmlReader = XmlReader.Create(sciezkaDoPlikuGML, xmlReaderSettings);
                
                //sprawdzam wystšpienie atrybutu gml:id w wezłach (elementach)
                while (xmlReader.Read())
                {
                    if (xmlReader.HasAttributes)
                    {
                        // This looks the attribute up by its qualified name, so it only matches
                        // when the prefix in the file is exactly "gml".
                        String gmlId = xmlReader.GetAttribute("gml:id");
                        if (string.IsNullOrEmpty(gmlId) == false)
                        {
                            // An error is tagged with the most recent non-empty gml:id read so
                            // far, not necessarily the element that failed. An error raised before
                            // any gml:id is seen gets null, and the value carries over into the
                            // next call of SprawdzPlik on the same instance.
                            tmpGmlId = gmlId;
                        }
                    }
                }
            }
            catch (XmlException xmle)
            {
                // Exceptions thrown while reading are stored with a null identifier, so the result
                // becomes false instead of the exception propagating.
                DodajBlad(null, xmle.Message);
            }
            catch (XmlSchemaException xmls)
            {
                DodajBlad(null, xmls.Message);
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
            // Validity is decided only by whether any descriptions were collected.
            return opisy.Count == 0;
        }

        private void DodajBlad(String gmlId, String opis)
        {
            identyfikatory.Add(gmlId);
            opisy.Add(opis);
        }

        private Boolean CzyPlikToXML(String sciezkaDoPliku)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try
            {
                doc.Load(sciezkaDoPliku);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
            finally
            {
                doc = null;
            }
        }

        /// <summary>
        /// zmienna zawierajšca bieŋšcy identyfikator atrybutu gml:id elementu z bledem w pliku GML
        /// </summary>
        private String tmpGmlId;

        private void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            DodajBlad(tmpGmlId, e.Message);
        }

        /// <summary>
        /// Pobiera wszystkie błćdy walidacji pliku GML
        /// </summary>
        /// <returns>Tablica zawierajšca wszystkie błćdy walidacji</returns>
        public string[] PodajOpisyBledow()
        {
            return opisy.ToArray();
        }

        /// <summary>
        /// Pobiera wszystkie identyfikatory błćdów walidacji pliku GML
        /// </summary>
        /// <returns>Tablica zawierajša wszystkie identyfikaory błćdów walidacji</returns>
        public string[] PodajIdentyfikatory()
        {
            return identyfikatory.ToArray();
        }

        /// <summary>
        /// Pobiera treľę wybranego bleu
        /// </summary>
        /// <param name="idx">Indeks wybranego wystšpienia bledu walidacji pliku GML</param>
        /// <returns>Treľę wybranego błćdu</returns>
        public string PodajOpisBledu(int idx)
        {
            // An idx outside 0..PodajLiczbeBledow()-1 throws ArgumentOutOfRangeException.
            return opisy[idx];
        }

        /// <summary>
        /// Pobiera treľę wybranego idnetyfikatora bledu
        /// </summary>
        /// <param name="idx">Indeks wybranego wystšpienia bledu walidacji pliku GML</param>
        /// <returns>Treľę wybranego idnetyfikatora błćdu</returns>
        public string PodajIdentyfikator(int idx)
        {
            return identyfikatory[idx];
        }

        /// <summary>
        /// Metoda pobierajšca liczbę znalezionych błćdów walidacji pliku GML
        /// </summary>
        /// <returns>Liczba błćdów</returns>
        public int PodajLiczbeBledow()
        {
            return opisy.Count;
        }
    }
}
