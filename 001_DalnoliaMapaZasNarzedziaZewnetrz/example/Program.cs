/*
 * Runs WalidatorGML on the single GML path given on the command line. It prints the verdict and
 * each error with its object identifier, then turns the result into an exit code.
 */
using System;
using Dalnolia.MapaZas.NarzedziaZewnetrzne;

namespace Dalnolia.MapaZas.Przyklad
{
    /// <summary>
    /// Przykład użycia klasy WalidatorGML tak, jak wywołuje ją program zewnętrzny
    /// </summary>
    internal static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Użycie: Przyklad.exe ścieżka_do_pliku_GML");
                // A wrong argument count returns 2, which keeps it apart from the 0 and 1 below.
                return 2;
            }

            WalidatorGML walidator = new WalidatorGML();
            bool poprawny = walidator.SprawdzPlik(args[0]);
            Console.WriteLine(poprawny ? "Plik jest poprawny." : "Plik zawiera błędy: " + walidator.PodajLiczbeBledow());
            for (int i = 0; i < walidator.PodajLiczbeBledow(); i++)
            {
                // An error with a null identifier is printed with a dash.
                Console.WriteLine("[{0}] {1}", walidator.PodajIdentyfikator(i) ?? "-", walidator.PodajOpisBledu(i));
            }
            return poprawny ? 0 : 1;
        }
    }
}
