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

        public void Dispose()
        {
            Directory.SetCurrentDirectory(puvodni);
            try { Directory.Delete(Adr, true); } catch (IOException) { }
        }

        /// <summary>
        /// Runs akce while a timer on this thread closes every window the code opens (its
        /// MessageBox calls block until closed), and returns how many were closed.
        /// </summary>
        public static int ZavirejOkna(Action akce)
        {
            int zavreno = 0;
            var casovac = new Timer { Interval = 300 };
            casovac.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    zavreno++;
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
