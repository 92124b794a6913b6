/*
 * Drives trida_001_metody through its shared parameter object TPP, which every method takes by
 * ref. The tests cover wrapping files into envelopes, unwrapping after download and the timer pass
 * that runs the send, poll and get steps. They also cover the run flags derived from the stored
 * poll record, saving and loading parameters and the profile table, and the log files. Each test
 * fills only the TPP fields it needs and checks the resulting files and the form text fields that
 * TPP carries.
 */
using System;
using System.IO;
using System.Text;
using trida_1;
using Xunit;

namespace tests
{
    /// <summary>
    /// Each test works in its own Prostredi folder with a log subfolder, which the logging methods
    /// write into.
    /// </summary>
    public class Trida1Tests : IDisposable
    {
        private readonly Prostredi pr = new Prostredi();
        private readonly trida_001_metody tm = new trida_001_metody();
        private trida_001_parameters_01 TPP;

        public Trida1Tests()
        {
            Directory.CreateDirectory(pr.Adr + "log");
            TPP = new trida_001_parameters_01 { kod_rez_form_sluz = 1 };
        }

        public void Dispose() { pr.Dispose(); }

        /// <summary>
        /// Creates a subfolder of the working folder and returns its path with a trailing
        /// separator, the form in which the TPP folder fields are joined with file names.
        /// </summary>
        private string Slozka(string jmeno)
        {
            Directory.CreateDirectory(pr.Adr + jmeno);
            return pr.Adr + jmeno + Path.DirectorySeparatorChar;
        }

        /// <summary>Profile 0 wraps the files from pred_send whose names start with "abc".</summary>
        private void Zabalovani(string pred_send)
        {
            TPP.p_adresar_pred_send[0] = pred_send;
            TPP.p_adresar_pred_send_arch[0] = Slozka("pred_send_arch");
            TPP.p_aresar_pro_odeslani[0] = Slozka("send");
            TPP.p_zkratka_deklaranta[0] = "abc";
            TPP.p_komunikacni_povoleni[0] = "EC01";
            TPP.p_cjs_uzivatelsky_podpis[0] = Prostredi.Data + "uzivatel.pfx";
            TPP.p_heslo_uzivatelsky_podpis[0] = "podpis";
            TPP.p_cjs_celni_verejny_podpis[0] = Prostredi.Data + "celni.cer";
            // The domain table lists message type and domain separated by ÷; the CZ515A line
            // yields the ICS domain seen in the envelope header.
            TPP.cjs_domeny = pr.Soubor("domeny.txt", "CZ529A÷ECS÷\nCZ515A÷ICS÷\n");
        }

        /// <summary>
        /// The lowercase prefix abc also matches ABC_001.xml, which is wrapped into send while its
        /// original moves to the archive. xyz_002.xml stays where it is, and the label reports 1 of
        /// 2 files.
        /// </summary>
        [Fact]
        public void Zabaleni_pred_odeslanim()
        {
            Zabalovani(Slozka("pred_send"));
            File.WriteAllText(TPP.p_adresar_pred_send[0] + "ABC_001.xml", KomOb3Tests.Zprava);
            File.WriteAllText(TPP.p_adresar_pred_send[0] + "xyz_002.xml", KomOb3Tests.Zprava);

            tm.vloz_soubory_adresare_do_obalky("*.xml", ref TPP);

            string obalka = File.ReadAllText(TPP.p_aresar_pro_odeslani[0] + "ABC_001.xml");
            Assert.Contains("<Header EnvelopeGuid=", obalka);
            Assert.Contains("Domain=\"ICS\"", obalka);
            Assert.Contains("Identification=\"EC01\"", obalka);
            Assert.Contains("<MessageMetadata Type=\"CZ515A\" PrimaryID=\"MRN123\" SecondaryID=\"LRN456\" />", obalka);
            Assert.Equal(KomOb3Tests.Zprava, File.ReadAllText(TPP.p_adresar_pred_send_arch[0] + "ABC_001.xml"));
            Assert.Equal(new[] { TPP.p_adresar_pred_send[0] + "xyz_002.xml" }, Directory.GetFiles(TPP.p_adresar_pred_send[0]));
            Assert.Single(Directory.GetFiles(TPP.p_aresar_pro_odeslani[0]));
            Assert.Equal("Bylo vloženo do obálky 1 souborů z 2", TPP.form1_label5_text);
        }

        [Fact]
        public void Po_chybe_v_pruchodu_bezi_dalsi_pruchody()
        {
            Zabalovani(pr.Adr + "pred_send");
            TPP.p_pred_send_vlozit_do_obalky[0] = 2;
            TPP.aresar_pro_odeslani = Slozka("k_odeslani");
            // The poll record holds the current time and an interval of 3600 with all outage
            // fields empty.
            File.WriteAllText(TPP.cjs_pool_param, Cas(DateTime.Now) + "÷3600÷÷÷÷÷");

            // The send pass fails: the pre-send folder is missing.
            tm.timer1_Tick_akce(ref TPP);
            Assert.Contains("timer1_Tick_akce() došlo k chybě", File.ReadAllText(pr.Adr + "log/error.txt"));

            tm.timer1_Tick_akce(ref TPP);
            Assert.Equal(">>>>>", TPP.form1_label12_text);

            File.WriteAllText(Slozka("pred_send") + "ABC_001.xml", KomOb3Tests.Zprava);
            tm.timer1_Tick_akce(ref TPP);
            Assert.Single(Directory.GetFiles(TPP.p_aresar_pro_odeslani[0]));
        }

        /// <summary>
        /// Unwraps a v3 envelope with celni.pfx and the password from the encryption fields. The
        /// envelope is deleted, the message lands in po_get, and a byte-identical copy goes to
        /// po_get_arch, which the call creates because the test does not. No error file is written.
        /// </summary>
        [Fact]
        public void Vyjmuti_po_stazeni_heslem_sifrovaciho_certifikatu()
        {
            string obalka = pr.Obalka(3, "EC01", Slozka("prijem") + "zprava.xml");
            TPP.p_po_get_vyjmout_z_obalky[0] = 2;
            TPP.p_adresar_po_get[0] = Slozka("po_get");
            TPP.p_adresar_po_get_arch[0] = pr.Adr + "po_get_arch";
            TPP.p_cjs_uzivatelsky_sifrovaci[0] = Prostredi.Data + "celni.pfx";
            TPP.p_heslo_uzivatelsky_sifrovaci[0] = "sifra";
            TPP.p_heslo_uzivatelsky_podpis[0] = "podpis";

            tm.vyjmi_soubor_z_obalky(ref TPP, obalka);

            Assert.False(File.Exists(obalka));
            Assert.Contains(KomOb3Tests.Zprava, File.ReadAllText(TPP.p_adresar_po_get[0] + "zprava.xml", Encoding.GetEncoding(1250)));
            Assert.Equal(File.ReadAllBytes(TPP.p_adresar_po_get[0] + "zprava.xml"), File.ReadAllBytes(pr.Adr + "po_get_arch/zprava.xml"));
            Assert.False(File.Exists(TPP.cjs_err));
        }

        /// <summary>
        /// Formats times as yyyyMMdd HHmmss, the form used in the poll record and in
        /// p_dt_konani_pool.
        /// </summary>
        private static string Cas(DateTime dt) { return dt.ToString("yyyyMMdd HHmmss"); }

        /// <summary>
        /// Writes one poll record, fields separated by ÷: last poll time, interval, description,
        /// outage start, outage type, outage end. aktualizace_klicu_spusteni then sets run_send,
        /// run_pool and run_get from it.
        /// </summary>
        private void Vyhodnot(string zaznam)
        {
            File.WriteAllText(TPP.cjs_pool_param, zaznam);
            tm.aktualizace_klicu_spusteni(0, 0, ref TPP);
        }

        /// <summary>
        /// The records trace the run flags. Type 1 during an outage stops all three flags, and type
        /// 0 stops only poll and get. An ended outage with the poll just done leaves only poll off.
        /// A poll two hours old with interval 3600 turns all three on and clears the outage fields,
        /// which is consistent with an interval in seconds.
        /// </summary>
        [Fact]
        public void Nedostupnost_a_interval_z_ulozeneho_pollu()
        {
            DateTime ted = DateTime.Now;
            Vyhodnot(Cas(ted) + "÷60÷Údržba÷" + Cas(ted.AddHours(-1)) + "÷1÷" + Cas(ted.AddHours(1)) + "÷");
            Assert.Equal(new[] { 0, 0, 0 }, new[] { TPP.run_send, TPP.run_pool, TPP.run_get });
            Assert.Equal("úplná", TPP.form1_textBox7_text);
            Assert.Equal("Údržba", TPP.form1_textBox6_text);
            Assert.Equal(ted.AddHours(-1).ToString().Substring(0, 10), TPP.form1_textBox2_text.Substring(0, 10));
            Assert.Equal("60", TPP.form1_textBox8_text);
            Assert.Equal("Nedostupnost úplná", TPP.form1_label6_text);
            string log = File.ReadAllText(pr.Adr + "log/nedostupnost.log");
            Assert.Contains("Nedostupnost - úplná\r\nOd - " + TPP.form1_textBox2_text + "\r\nDo - " + TPP.form1_textBox5_text + "\r\nPopis - Údržba", log);

            Vyhodnot(Cas(ted) + "÷60÷Částečná÷" + Cas(ted.AddHours(-1)) + "÷0÷" + Cas(ted.AddHours(1)) + "÷");
            Assert.Equal(new[] { 1, 0, 0 }, new[] { TPP.run_send, TPP.run_pool, TPP.run_get });
            Assert.Equal("částečná", TPP.form1_textBox7_text);

            // An outage that has ended; the last poll was just now and NextPollIn has not passed.
            Vyhodnot(Cas(ted) + "÷3600÷÷" + Cas(ted.AddHours(-3)) + "÷1÷" + Cas(ted.AddHours(-2)) + "÷");
            Assert.Equal(new[] { 1, 0, 1 }, new[] { TPP.run_send, TPP.run_pool, TPP.run_get });

            Vyhodnot(Cas(ted.AddHours(-2)) + "÷3600÷÷÷÷÷");
            Assert.Equal(new[] { 1, 1, 1 }, new[] { TPP.run_send, TPP.run_pool, TPP.run_get });
            Assert.Equal("", TPP.form1_textBox2_text + TPP.form1_textBox5_text + TPP.form1_textBox7_text);

            // Profile mode takes the same record from the profile's columns.
            TPP.seznam_pp_uzivatelu = 1;
            tm.cisteni_pole_parametru(ref TPP);
            TPP.p_dt_konani_pool[0] = Cas(ted);
            TPP.p_NePoIn[0] = "60";
            TPP.p_From[0] = Cas(ted.AddMinutes(-5));
            TPP.p_Until[0] = Cas(ted.AddMinutes(5));
            TPP.p_Type[0] = "1";
            tm.aktualizace_klicu_spusteni(0, 0, ref TPP);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { TPP.run_send, TPP.run_pool, TPP.run_get });
        }

        /// <summary>
        /// uloz_parametry writes the global settings as 18 lines, and nacti_parametry reads them
        /// into a fresh object. pole_do_souboru then writes three profile rows, and soubor_do_pole
        /// skips the row whose p_provozni_url was set, so row 2 moves up to index 1 and index 2
        /// stays empty.
        /// </summary>
        [Fact]
        public void Parametry_a_tabulka_profilu_se_ulozi_a_nactou()
        {
            TPP.komunikacni_povoleni = "EC01";
            TPP.heslo_kom_povoleni = "heslo";
            TPP.cjs_soub_podpisu = "podpis.pfx";
            TPP.kod_typu = 2;
            TPP.testovaci_url = "https://127.0.0.1:8443/hub";
            TPP.aresar_pro_odeslani = "send";
            TPP.rezim_behu = 2;
            TPP.win_uziv_jmeno = "jan";
            TPP.acrp = 2;
            tm.uloz_parametry(ref TPP);
            Assert.Equal(18, File.ReadAllLines(TPP.cjs_parametry).Length);

            var nove = new trida_001_parameters_01();
            Assert.Equal("", tm.nacti_parametry(ref nove));
            Assert.Equal(new object[] { "EC01", "heslo", "podpis.pfx", 2, "https://127.0.0.1:8443/hub", "send", 2, 2, "jan" },
                new object[] { nove.komunikacni_povoleni, nove.heslo_kom_povoleni, nove.cjs_soub_podpisu, nove.kod_typu, nove.testovaci_url, nove.aresar_pro_odeslani, nove.rezim_behu, nove.acrp, nove.win_uziv_jmeno });

            tm.cisteni_pole_parametru(ref TPP);
            for (int i = 0; i < 3; i++)
            {
                TPP.p_uzivatel_jmeno[i] = "uživatel " + i;
                TPP.p_komunikacni_povoleni[i] = "EC0" + i;
                TPP.p_kod_typu[i] = 1;
                TPP.p_dt_konani_pool[i] = "20261214 101010";
                TPP.p_Type[i] = "0";
                TPP.p_po_get_vyjmout_z_obalky[i] = 2;
                TPP.p_zkratka_deklaranta[i] = "Z" + i;
            }
            TPP.p_provozni_url[1] = "radek_je_urcen_k_vymazu";
            tm.pole_do_souboru(ref TPP, TPP.cjs_uzivatele);

            Assert.Equal("", tm.soubor_do_pole(ref nove));
            Assert.Equal(new[] { "uživatel 0", "uživatel 2", "" }, new[] { nove.p_uzivatel_jmeno[0], nove.p_uzivatel_jmeno[1], nove.p_uzivatel_jmeno[2] });
            Assert.Equal("EC02", nove.p_komunikacni_povoleni[1]);
            Assert.Equal(1, nove.p_kod_typu[1]);
            Assert.Equal("20261214 101010", nove.p_dt_konani_pool[1]);
            Assert.Equal("0", nove.p_Type[1]);
            Assert.Equal(2, nove.p_po_get_vyjmout_z_obalky[1]);
            Assert.Equal("Z2", nove.p_zkratka_deklaranta[1]);
        }

        /// <summary>
        /// Each entry starts with CRLF and a 19-character timestamp. zapis_do_logu appends "služba"
        /// and the text to the daily file named by yyyyMMdd, and zapis_error writes only the text,
        /// after a wider gap, to error.txt.
        /// </summary>
        [Fact]
        public void Denni_log_a_soubor_chyb()
        {
            tm.zapis_do_logu(ref TPP, "první");
            tm.zapis_do_logu(ref TPP, "druhá");
            tm.zapis_error(ref TPP, "chyba", 0);
            string log = File.ReadAllText(pr.Adr + "log/log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Assert.Matches(@"^\r\n\d\d\.\d\d\.\d{4} \d\d:\d\d:\d\d   služba   první\r\n.{19}   služba   druhá$", log);
            Assert.Matches(@"^\r\n.{19}         chyba$", File.ReadAllText(pr.Adr + "log/error.txt"));
        }
    }
}
