using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using trida_1;
using trida_2_3;
using Xunit;

namespace tests
{
    /// <summary>
    /// The send, poll, download and confirm passes against the hub stand-in (stubs/hub), which
    /// .ci/run has prepared for the port through its start script.
    /// </summary>
    public class HubTests : IDisposable
    {
        public const int Port = 18443;
        public static readonly string Url = "https://127.0.0.1:" + Port + "/COMINTest/Proxy.svc";
        private readonly Prostredi pr = new Prostredi();
        private readonly trida_001_metody tm = new trida_001_metody();
        private trida_001_parameters_01 TPP;
        private Process hub;

        public HubTests()
        {
            Directory.CreateDirectory(pr.Adr + "log");
            pr.Soubor("ucty.txt", "EC01 heslo1\nEC02 heslo2\n");
            TPP = new trida_001_parameters_01 { kod_rez_form_sluz = 1 };
        }

        public void Dispose()
        {
            Zastav();
            pr.Dispose();
        }

        /// <summary>Starts the stand-in the README's way and waits until it listens.</summary>
        public static Process SpustHub(string ucty, params string[] nastaveni)
        {
            // The path climbs four folders up from the test output folder to reach
            // stubs/hub/start.sh.
            string start = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/hub/start.sh"));
            // Each argument is put in double quotes, so values with spaces, such as a yyyyMMdd
            // HHmmss time or the description Plánovaná údržba, reach the script as one argument.
            var psi = new ProcessStartInfo("bash", string.Join(" ", new[] { start, Port.ToString(), ucty }.Concat(nastaveni).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            Process p = Process.Start(psi);
            string radek;
            // Reads output until the listening line; if the process ends first, ReadLine gives
            // null and the assertion below fails instead of waiting forever.
            while ((radek = p.StandardOutput.ReadLine()) != null && !radek.StartsWith("Hub naslouchá"))
            {
            }
            Assert.NotNull(radek);
            // The rest of the output, one line per hub call, is drained in the background so a
            // full pipe never blocks the hub.
            new System.Threading.Thread(() => p.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            return p;
        }

        private void Spust(params string[] nastaveni)
        {
            // Stopping first lets a test restart the hub with other arguments on the same port, as
            // Interval_a_nedostupnost_z_hubu does.
            Zastav();
            hub = SpustHub(pr.Adr + "ucty.txt", nastaveni);
        }

        private void Zastav()
        {
            if (hub == null)
                return;
            hub.Kill();
            hub.WaitForExit();
            hub = null;
        }

        private string Slozka(string jmeno)
        {
            Directory.CreateDirectory(pr.Adr + jmeno);
            return pr.Adr + jmeno + Path.DirectorySeparatorChar;
        }

        /// <summary>How many messages wait in the permit's mailbox.</summary>
        private int Cekajici(string povoleni, string heslo)
        {
            Response response = null;
            int psks = 0;
            Assert.Equal("", tm.akce_pool(povoleni, heslo, "ACOMMPORT", "6.3.8", ref response, ref psks, pr.Adr + "poll_kontrola.txt", ref TPP));
            return psks;
        }

        private string Chyby() { return File.ReadAllText(pr.Adr + "log/error.txt"); }

        [Fact]
        public void Odesilaci_pruchod_z_parametry_txt()
        {
            Spust("0");
            string send = Slozka("send"), archiv = Slozka("archiv_send");
            // The send is expected to reach the hub named at index 8, not the .invalid host at
            // index 7.
            File.WriteAllLines(pr.Adr + "parametry.txt", new[] { "EC01", "heslo1", "ACOMMPORT", "6.3.8", "", "", "1",
                "https://nikde.invalid/", Url, send, Slozka("prijem"), archiv, "0", "1", "0", "1", "", "" });
            Assert.Equal("", tm.nacti_parametry(ref TPP));
            pr.Obalka(3, "EC01", send + "a.xml");
            pr.Obalka(3, "EC99", send + "b.xml");
            pr.Obalka(2, "EC01", send + "c.xml");

            tm.funkce_run_send(ref TPP);

            // Only a.xml, version 3 for EC01, is archived; b.xml names EC99 and c.xml is version
            // 2, so both stay in send and the label counts 1 of 3.
            Assert.Equal(new[] { "a.xml" }, Directory.GetFiles(archiv).Select(Path.GetFileName));
            Assert.Equal(new[] { "b.xml", "c.xml" }, Directory.GetFiles(send).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Contains("c.xml\r\n Nelze odeslat, je ve formátu obálky 2", Chyby());
            Assert.Equal("Bylo odesláno 1 souborů z 3", TPP.form1_label5_text);
            Assert.Equal(1, Cekajici("EC01", "heslo1"));

            // The hub itself refuses an envelope for another permit.
            int chyb = 0;
            string text = "";
            // Sent alone, b.xml brings back the hub's error 3, given when the envelope's
            // Participant Identification differs from the CommunicationID, as the result text of
            // send_1.
            Assert.Equal("Chyba  cislo 3\r\nIdentifikace účastníka obálky se neshoduje s komunikačním povolením.", tm.send_1(send + "b.xml", 0, ref chyb, ref text, ref TPP));

            // Shown in form mode (value 2), the request is written out for display, not sent again.
            pr.Obalka(3, "EC01", send + "d.xml");
            TPP.kod_rez_form_sluz = 2;
            TPP.p_zobrazovat_cesty_souboru[TPP.acrp] = 2;
            Assert.Equal(1, Prostredi.ZavirejOkna(() => tm.send_1(send + "d.xml", 0, ref chyb, ref text, ref TPP)));
            Assert.Equal(2, Cekajici("EC01", "heslo1"));
        }

        private void Profil(int i, string povoleni, string heslo)
        {
            // Fills slot i of the p_* arrays with a whole profile whose folders sit under a folder
            // named after the permit.
            TPP.p_uzivatel_jmeno[i] = "profil " + povoleni;
            TPP.p_komunikacni_povoleni[i] = povoleni;
            TPP.p_heslo_kom_povoleni[i] = heslo;
            TPP.p_nazev_klienta[i] = "ACOMMPORT";
            TPP.p_verze_klienta[i] = "6.3.8";
            TPP.p_cjs_soub_podpisu[i] = Prostredi.Data + "uzivatel.pfx";
            TPP.p_heslo_soub_podpisu[i] = "podpis";
            TPP.p_kod_typu[i] = 1;
            TPP.p_testovaci_url[i] = Url;
            TPP.p_aresar_pro_odeslani[i] = Slozka(povoleni + "/send");
            TPP.p_aresar_pro_prijeti[i] = Slozka(povoleni + "/prijem");
            TPP.p_aresar_pro_archiv_send[i] = Slozka(povoleni + "/archiv_send");
            TPP.p_aresar_pro_archiv_get[i] = pr.Adr + povoleni + "/archiv_get";
        }

        [Fact]
        public void Prijimaci_pruchod_s_profily()
        {
            Spust("0");
            tm.cisteni_pole_parametru(ref TPP);
            Profil(0, "EC01", "heslo1");
            Profil(1, "EC02", "heslo2");
            // Only profile 0 gets the pred_send and po_get settings, the signing and encryption
            // files and p_zkratka_deklaranta ABC, which starts the name of ABC_1.xml below.
            TPP.p_pred_send_vlozit_do_obalky[0] = 2;
            TPP.p_adresar_pred_send[0] = Slozka("EC01/pred_send");
            TPP.p_adresar_pred_send_arch[0] = Slozka("EC01/pred_send_arch");
            TPP.p_zkratka_deklaranta[0] = "ABC";
            TPP.p_cjs_uzivatelsky_podpis[0] = Prostredi.Data + "uzivatel.pfx";
            TPP.p_heslo_uzivatelsky_podpis[0] = "podpis";
            TPP.p_cjs_celni_verejny_podpis[0] = Prostredi.Data + "celni.cer";
            TPP.p_po_get_vyjmout_z_obalky[0] = 2;
            TPP.p_adresar_po_get[0] = Slozka("EC01/po_get");
            TPP.p_adresar_po_get_arch[0] = pr.Adr + "EC01/po_get_arch";
            TPP.p_cjs_uzivatelsky_sifrovaci[0] = Prostredi.Data + "celni.pfx";
            TPP.p_heslo_uzivatelsky_sifrovaci[0] = "sifra";
            // One domain line for CZ515A, fields ended by ÷ as in uzivatele.uzi.
            TPP.cjs_domeny = pr.Soubor("domeny.txt", "CZ515A÷ICS÷\n");
            File.WriteAllText(TPP.p_adresar_pred_send[0] + "ABC_1.xml", KomOb3Tests.Zprava);
            // Set to 1 before napln_promenne_z_pole, as Form1_Load does when soubor_do_pole gives
            // an empty array.
            TPP.seznam_pp_uzivatelu = 1;
            tm.napln_promenne_z_pole(ref TPP);

            // The first tick is expected to send ABC_1.xml, leaving one file in archiv_send and
            // one message waiting; the second to fetch and confirm it.
            tm.timer1_Tick_akce(ref TPP);
            Assert.Single(Directory.GetFiles(pr.Adr + "EC01/archiv_send"));
            Assert.Equal(1, Cekajici("EC01", "heslo1"));

            tm.timer1_Tick_akce(ref TPP);

            // The one file in archiv_get is named by the message GUID, which the log line below
            // also carries.
            string guid = Path.GetFileName(Directory.GetFiles(pr.Adr + "EC01/archiv_get").Single());
            Assert.Contains("<EcrEnvelope", File.ReadAllText(pr.Adr + "EC01/archiv_get/" + guid));
            // Nothing is expected to stay in prijem; the message text goes to po_get, read here as
            // code page 1250, with a copy in po_get_arch.
            Assert.Empty(Directory.GetFiles(TPP.p_aresar_pro_prijeti[0]));
            Assert.Contains(KomOb3Tests.Zprava, File.ReadAllText(TPP.p_adresar_po_get[0] + guid, Encoding.GetEncoding(1250)));
            Assert.True(File.Exists(pr.Adr + "EC01/po_get_arch/" + guid));
            string log = File.ReadAllText(pr.Adr + "log/log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Assert.Matches("Byl odebran z webu soubor  .*" + guid, log);
            Assert.Contains("Bylo staženo 1 souborů z 1", log);
            Assert.Equal(0, Cekajici("EC01", "heslo1"));
            Assert.Equal("Od CÚ 2 profil EC02", TPP.form1_label12_text);
            Assert.False(File.Exists(pr.Adr + "log/error.txt"));
        }

        private void JedenUcet()
        {
            TPP.komunikacni_povoleni = "EC01";
            TPP.heslo_kom_povoleni = "heslo1";
            TPP.testovaci_url = Url;
            TPP.aresar_pro_prijeti = Slozka("prijem");
        }

        [Fact]
        public void Interval_a_nedostupnost_z_hubu()
        {
            DateTime ted = DateTime.Now;
            // Polls answer NextPollIn 3600 and an unavailability of type 0 from an hour ago to an
            // hour ahead, so the present falls inside it.
            Spust("3600", ted.AddHours(-1).ToString("yyyyMMdd HHmmss"), ted.AddHours(1).ToString("yyyyMMdd HHmmss"), "0", "Plánovaná údržba");
            JedenUcet();
            tm.aktualizace_klicu_spusteni_0(ref TPP);
            // Inside that window only run_send is expected at 1, textBox7 at částečná, and the
            // window logged with the From and Until shown in textBox2 and textBox5.
            Assert.Equal(new[] { 1, 0, 0 }, new[] { TPP.run_send, TPP.run_pool, TPP.run_get });
            Assert.Equal("3600", TPP.form1_textBox8_text);
            Assert.Equal("částečná", TPP.form1_textBox7_text);
            Assert.Contains("Nedostupnost - částečná\r\nOd - " + TPP.form1_textBox2_text + "\r\nDo - " + TPP.form1_textBox5_text + "\r\nPopis - Plánovaná údržba",
                File.ReadAllText(pr.Adr + "log/nedostupnost.log"));

            // Restarted without the window; with rezim_behu 2 the two calls below are expected to
            // leave run_send and run_get at 1 and run_pool at 0.
            Spust("3600");
            TPP.rezim_behu = 2;
            tm.aktualizace_klicu_spusteni(1, 1, ref TPP);
            tm.aktualizace_klicu_spusteni(1, 0, ref TPP);
            Assert.Equal(new[] { 1, 0, 1 }, new[] { TPP.run_send, TPP.run_pool, TPP.run_get });
            Assert.Equal("", TPP.form1_textBox7_text);
            // The countdown is expected just under the 3600 of NextPollIn, somewhere from 3500 to
            // 3599 seconds.
            Assert.Matches("^Do dalšího spuštění zbývá 35\\d\\d sekund.$", TPP.form1_label6_text);
        }

        [Fact]
        public void Spatne_heslo_a_adresa_kde_nic_neposloucha()
        {
            Spust("0");
            JedenUcet();
            TPP.heslo_kom_povoleni = "spatne";
            // Set again before each tick; after a failed tick it is expected to read 1.
            TPP.vyhybka_run_sent_get = 2;
            tm.timer1_Tick_akce(ref TPP);
            Assert.Contains("akce_pool() došlo k chybě \r\nV modulu akce_pool()  Došlo k chybe č.= 1\r\nNeplatné komunikační povolení nebo heslo.", Chyby());

            TPP.heslo_kom_povoleni = "heslo1";
            // No hub is started on Port + 1, so the poll fails before any hub answer.
            TPP.testovaci_url = "https://127.0.0.1:" + (Port + 1) + "/COMINTest/Proxy.svc";
            TPP.vyhybka_run_sent_get = 2;
            tm.timer1_Tick_akce(ref TPP);
            Assert.Contains("V modulu akce_pool()  Došlo k chybe ...\r\nNejspise internetove spojeni", Chyby());
            Assert.Equal(new[] { 0, 0, 1 }, new[] { TPP.timer1_Tick_bezi, TPP.bezi_stahni, TPP.vyhybka_run_sent_get });
        }
    }
}
