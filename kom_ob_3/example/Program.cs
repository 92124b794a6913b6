/*
 * Runs a round trip from the command line: the message file goes to citron1.vytvor_obalku_3, which
 * produces obalka_3.xml in the working directory, and that file then goes to zpracuj_obalku_3,
 * which writes zprava_z_obalky.xml. Both calls report failure as a non-empty returned string. The
 * second call also needs the certificate file exported between the two calls. The exit code is 2
 * for a wrong argument count, 1 for any reported error and 0 otherwise.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace kom_ob_3_example
{
    /// <summary>
    /// Vytvoří obálku 3 ze souboru zprávy a hned ji znovu otevře.
    /// Argumenty: zpráva.xml podpis.pfx heslo_podpisu celni.cer celni.pfx heslo_celni pracovní_adresář
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 7)
            {
                Console.WriteLine("použití: kom_ob_3_example zpráva.xml podpis.pfx heslo_podpisu celni.cer celni.pfx heslo_celni pracovní_adresář");
                return 2;
            }
            // The trailing separator is needed because the file paths below are built by plain
            // concatenation; a relative argument is resolved against the current directory.
            string prac_adr = Path.GetFullPath(args[6]) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(prac_adr);
            string obalka = prac_adr + "obalka_3.xml";
            string zprava = prac_adr + "zprava_z_obalky.xml";
            string guid_obalky = "", guid_scenare = "", rppzso = "";
            bool valid_sign = false;

            kom_ob_3.citron1 ko = new kom_ob_3.citron1();
            string chyba = ko.vytvor_obalku_3(ref prac_adr, args[0], obalka, args[1], args[2], args[3],
                ref guid_obalky, ref guid_scenare, true, "EC0000000001", 2, "ICS", "kom_ob_3_example", "1.0", "");
            if (chyba.Length > 0)
            {
                Console.WriteLine(chyba);
                return 1;
            }
            Console.WriteLine("obálka: " + obalka);

            // The envelope is signed with the user's key, so its signature is checked against the user's certificate.
            string podpis_cer = prac_adr + "podpis.cer";
            // X509ContentType.Cert exports only the public certificate, so the private key from
            // the .pfx is not written into the working directory.
            File.WriteAllBytes(podpis_cer, new X509Certificate2(args[1], args[2]).Export(X509ContentType.Cert));
            chyba = ko.zpracuj_obalku_3(ref prac_adr, obalka, zprava, args[4], args[5], podpis_cer, ref valid_sign, true, ref rppzso);
            if (chyba.Length > 0)
            {
                Console.WriteLine(chyba);
                return 1;
            }
            Console.WriteLine("zpráva: " + zprava);
            Console.WriteLine("valid_sign: " + valid_sign);
            return 0;
        }
    }
}
