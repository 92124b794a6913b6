using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace tests
{
    public class ClientATests : IDisposable
    {
        private readonly Prostredi pr = new Prostredi();
        private Process hub;

        public void Dispose()
        {
            if (hub != null)
            {
                hub.Kill();
                // Waiting for the exit makes sure the process is gone before another test starts a
                // hub on the same HubTests.Port.
                hub.WaitForExit();
            }
            pr.Dispose();
        }

        [Fact]
        public void Start_ukaze_konec_zkusebni_verze_a_okno_neotevre()
        {
            // The exe is taken from the test output folder and started with pr.Adr as its working
            // directory, so files it writes by relative path land there.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "client_a.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = pr.Adr,
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // The trial message waits for OK; Form1 would have made the log folder at once.
                Assert.False(p.WaitForExit(5000));
                p.Kill();
            }
            Assert.Empty(Directory.GetFileSystemEntries(pr.Adr));
        }

        /// <summary>
        /// parametry.txt (quiet run mode 2) and uzivatele.uzi with one profile, both pointing at
        /// the hub stand-in; returns the profile's send folder.
        /// </summary>
        private string PracovniSlozka(string nextPollIn)
        {
            // The hub knows only the account EC01 heslo1, the same pair the profile below uses;
            // nextPollIn reaches the hub as its NEXTPOLLIN argument.
            hub = HubTests.SpustHub(pr.Soubor("ucty.txt", "EC01 heslo1\n"), nextPollIn);
            // The first two lines, left empty here, are expected to read EC01 and heslo1 once the
            // form has closed, as the settings test checks.
            File.WriteAllLines(pr.Adr + "parametry.txt", new[] { "", "", "ACOMMPORT", "6.3.8", "", "", "1", "", "", "", "", "", "0", "2", "0", "1", "", "" });
            // 35 columns; index 10 is the hub Url, and indexes 16 and 17, empty here, are later
            // expected to hold a time stamp and the hub's poll interval.
            string[] sloupce = { "1", "Jan Novák", "EC01", "heslo1", "ACOMMPORT", "6.3.8", Prostredi.Data + "uzivatel.pfx", "podpis", "1", "",
                HubTests.Url, pr.Adr + "send", pr.Adr + "prijem", pr.Adr + "archiv_send", "0", "1", "", "", "", "", "", "", pr.Adr + "archiv_get",
                "", "", "", "", "", "", "", "", "", "0", "0", "" };
            // Every column, the last too, is followed by ÷, so Split('÷') later gives the columns
            // at these same indexes.
            File.WriteAllText(pr.Adr + "uzivatele.uzi", string.Concat(sloupce.Select(s => s + "÷")) + "\r\n");
            Directory.CreateDirectory(pr.Adr + "send");
            Directory.CreateDirectory(pr.Adr + "archiv_send");
            return pr.Adr + "send";
        }

        private static void Cekej(Func<bool> podminka)
        {
            DateTime konec = DateTime.Now.AddSeconds(90);
            while (!podminka() && DateTime.Now < konec)
            {
                // DoEvents runs the pending window messages on this thread, and the form's timer1
                // ticks only fire through them.
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        private static string Text(Form f, string jmeno) { return f.Controls.Find(jmeno, true).Single().Text; }

        [Fact]
        public void Hlavni_okno_posle_a_stahne_zpravu_pres_hub()
        {
            string send = PracovniSlozka("0");
            pr.Obalka(3, "EC01", send + "/zprava.xml");

            using (var okno = new client_a.Form1())
            {
                okno.Show();
                Cekej(() => Text(okno, "label5").StartsWith("Bylo staženo"));

                Assert.Equal("Bylo staženo 1 souborů z 1", Text(okno, "label5"));
                Assert.Equal("Od CÚ 1 Jan Novák", Text(okno, "label12"));
                // The whole pass ran: the bar at 100, send emptied into archiv_send, and one
                // downloaded file in prijem with an identical copy in archiv_get.
                Assert.Equal(100, okno.Controls.OfType<ProgressBar>().Single().Value);
                Assert.Equal("0", Text(okno, "textBox8"));
                Assert.Equal("", Text(okno, "textBox7"));
                Assert.Empty(Directory.GetFiles(send));
                Assert.True(File.Exists(pr.Adr + "archiv_send/zprava.xml"));
                string stazena = Directory.GetFiles(pr.Adr + "prijem").Single();
                Assert.Equal(File.ReadAllText(stazena), File.ReadAllText(pr.Adr + "archiv_get/" + Path.GetFileName(stazena)));
                Assert.Contains("<MessageMetadata Type=\"CZ515A\"", File.ReadAllText(stazena));
                okno.Close();
            }
        }

        [Fact]
        public void Nastaveni_se_pri_zavreni_ulozi_a_pri_startu_nacte()
        {
            PracovniSlozka("3600");
            using (var okno = new client_a.Form1())
            {
                okno.Show();
                Application.DoEvents();
                // One DoEvents is enough: the 3600 poll interval from the hub is expected in
                // textBox8 right after Form1_Load.
                Assert.Equal("3600", Text(okno, "textBox8"));
                okno.Close();
            }
            Assert.True(Directory.Exists(pr.Adr + "log"));
            string parametry = File.ReadAllText(pr.Adr + "parametry.txt");
            string uzivatele = File.ReadAllText(pr.Adr + "uzivatele.uzi");
            string[] sloupce = uzivatele.Split('÷');
            // Column 16 now holds eight digits, a space and six digits, and column 17 the 3600
            // that the hub sent.
            Assert.Matches(@"^\d{8} \d{6}$", sloupce[16]);
            Assert.Equal("3600", sloupce[17]);
            Assert.Equal(HubTests.Url, sloupce[10]);
            Assert.StartsWith("EC01\r\nheslo1\r\nACOMMPORT\r\n6.3.8\r\n", Regex.Replace(parametry, "\r?\n", "\r\n"));

            // The next start reads the same values and, with the poll interval still running,
            // writes them back unchanged.
            using (var okno = new client_a.Form1())
            {
                okno.Show();
                Application.DoEvents();
                Assert.Equal("3600", Text(okno, "textBox8"));
                okno.Close();
            }
            Assert.Equal(parametry, File.ReadAllText(pr.Adr + "parametry.txt"));
            Assert.Equal(uzivatele, File.ReadAllText(pr.Adr + "uzivatele.uzi"));
        }

        private string MachineConfig(string slozka)
        {
            string cjs = pr.Adr + "windows/Microsoft.NET/" + slozka + "/config/machine.config";
            Directory.CreateDirectory(Path.GetDirectoryName(cjs));
            File.WriteAllText(cjs, "<configuration><appSettings /></configuration>");
            return cjs;
        }

        [Fact]
        public void Uprava_machine_config()
        {
            string v2 = MachineConfig("Framework/v2.0.50727"), v4_64 = MachineConfig("Framework64/v4.0.30319");
            Environment.SetEnvironmentVariable("windir", pr.Adr + "windows");
            var mo = new mo_cyranor.trida1();

            // An empty string is the success result; both files then start with an mscorlib
            // section after appSettings and hold three RSASHA cryptoClass entries and six
            // nameEntry entries.
            Assert.Equal("", mo.edit_machine_config());
            foreach (string cjs in new[] { v2, v4_64 })
            {
                string text = File.ReadAllText(cjs);
                Assert.StartsWith("<configuration>\r\n  <appSettings />\r\n  <mscorlib>", Regex.Replace(text, "\r?\n", "\r\n"));
                Assert.Equal(3, Regex.Matches(text, "<cryptoClass RSASHA(256|384|512)SignatureDescription=").Count);
                Assert.Equal(6, Regex.Matches(text, "<nameEntry name=").Count);
            }
            // Still only Framework and Framework64 under Microsoft.NET, so the run made no
            // framework folders of its own.
            Assert.Equal(2, Directory.GetDirectories(pr.Adr + "windows/Microsoft.NET").Length);

            string puvodni = File.ReadAllText(v2);
            // On the file already edited above the result is 1 and the text stays the same.
            Assert.Equal("1", mo.uprava_ma_configu(v2, ""));
            Assert.Equal(puvodni, File.ReadAllText(v2));

            string zdroj = MachineConfig("Framework/v4.0.30319"), kopie = pr.Adr + "kopie.config";
            // With a second path the result is 2, the source keeps its text and the copy gets the
            // same edited text as v4_64.
            Assert.Equal("2", mo.uprava_ma_configu(zdroj, kopie));
            Assert.Equal("<configuration><appSettings /></configuration>", File.ReadAllText(zdroj));
            Assert.Equal(File.ReadAllText(v4_64), File.ReadAllText(kopie));

            // A file that declares UTF-8 is written back in UTF-8.
            string utf8 = pr.Soubor("utf8.config", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration><appSettings><add key=\"popis\" value=\"Příliš žluťoučký kůň\" /></appSettings></configuration>");
            Assert.Equal("2", mo.uprava_ma_configu(utf8, ""));
            Assert.Contains("value=\"Příliš žluťoučký kůň\"", File.ReadAllText(utf8));

            string windir = "", cjs_32 = "", cjs_64 = "";
            // With empty refs the 32-bit path is expected as windir followed by
            // Microsoft.NET\Framework\v2.0.50727\config\machine.config, joined with backslashes.
            Assert.Equal("", mo.vrat_cjs_configu(ref windir, ref cjs_32, ref cjs_64));
            Assert.Equal(pr.Adr + "windows\\Microsoft.NET\\Framework\\v2.0.50727\\config\\machine.config", cjs_32);
        }
    }
}
