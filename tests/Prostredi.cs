using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// The code under test works with the current directory and with relative file names.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// A fresh working folder that becomes the current directory for one test.
    /// </summary>
    public class Prostredi : IDisposable
    {
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data") + Path.DirectorySeparatorChar;
        private readonly string puvodni = Directory.GetCurrentDirectory();
        public readonly string Adr;

        public Prostredi()
        {
            Adr = Path.Combine(Path.GetTempPath(), "kom_test_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Adr);
            Directory.SetCurrentDirectory(Adr);
        }

        public string Soubor(string jmeno, string obsah)
        {
            File.WriteAllText(Adr + jmeno, obsah);
            return Adr + jmeno;
        }

        /// <summary>
        /// A v2 or v3 envelope at cil around KomOb3Tests.Zprava, for the participant ident,
        /// signed with the user's PFX and encrypted for the customs CER.
        /// </summary>
        public string Obalka(int verze, string ident, string cil, string celni = "celni.cer")
        {
            string prac = Adr + "prac" + Path.DirectorySeparatorChar, g1 = "", g2 = "", zdroj = Soubor("zdroj.xml", KomOb3Tests.Zprava);
            Directory.CreateDirectory(prac);
            var ko = new kom_ob_3.citron1();
            Assert.Equal("", verze == 2
                ? ko.vytvor_obalku_2(ref prac, zdroj, cil, Data + "uzivatel.pfx", "podpis", Data + celni, ref g1, ref g2, true, ident, 2, "ICS", "test", "1.0", "")
                : ko.vytvor_obalku_3(ref prac, zdroj, cil, Data + "uzivatel.pfx", "podpis", Data + celni, ref g1, ref g2, true, ident, 2, "ICS", "test", "1.0", ""));
            return cil;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(puvodni);
            try { Directory.Delete(Adr, true); } catch (IOException) { }
        }

        /// <summary>
        /// Runs akce while a timer on this thread closes every window the code opens (its
        /// MessageBox calls block until closed), and returns how many were closed. The first window
        /// is answered with odpoved when one is given.
        /// </summary>
        public static int ZavirejOkna(Action akce, DialogResult odpoved = DialogResult.None)
        {
            int zavreno = 0;
            var casovac = new Timer { Interval = 300 };
            casovac.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (zavreno++ == 0 && odpoved != DialogResult.None)
                        f.DialogResult = odpoved;
                    f.Close();
                }
            };
            casovac.Start();
            try { akce(); }
            finally { casovac.Stop(); casovac.Dispose(); }
            return zavreno;
        }
    }
}
