/*
 * Holds the program's settings and runtime state in one mutable object whose properties can be
 * read and changed freely. The constructor fills in defaults: plain relative file names, starting
 * flags and counters, fixed-length string and int arrays, and empty text values. Two array groups
 * are built: eight arrays of 50 slots, and a larger set of p_ arrays sized by prppu0. There is no
 * validation and no locking, so anything that shares one instance sees every write at once, with
 * nothing to order those writes.
 */
using System;
using System.IO;

namespace trida_1
{
    public class trida_001_parameters_01
    {
        public int kod_rez_form_sluz { get; set; }
        /// <summary>
        /// A Windows carriage-return plus line-feed pair. As a public const its value is copied
        /// into calling code when that code is compiled.
        /// </summary>
        public const string CrLf = "\r\n";

        /// <summary>
        /// These eight arrays are all 50 long, so one index can address the same slot in each of
        /// them. Valid indices are 0 to 49, and index 50 throws IndexOutOfRangeException.
        /// </summary>
        public string[] GUID { get; set; }
        public string[] Domain { get; set; }
        public string[] Type { get; set; }
        public string[] MainID { get; set; }
        public string[] SecondaryID { get; set; }
        public string[] Status { get; set; }
        public string[] NextPollIn { get; set; }
        public string[] Unavailability { get; set; }

		/// <summary>
		/// These are bare names with no folder. Any code that opens them resolves them against the
		/// current working directory unless it adds root_acomport in front.
		/// </summary>
		public string cjs_parametry { get; set; }
        public string komunikacni_povoleni { get; set; }
        public string heslo_kom_povoleni { get; set; }
        public string nazev_klienta { get; set; }
        public string verze_klienta { get; set; }
        public string cjs_soub_podpisu { get; set; }
        public string heslo_soub_podpisu { get; set; }
        /// <summary>
        /// The _a pair gets a file name and password in the constructor, while the pair without the
        /// suffix starts out empty.
        /// </summary>
        public string cjs_soub_podpisu_a { get; set; }
        public string heslo_soub_podpisu_a { get; set; }
        /// <summary>
        /// Sets the length of every p_ array, so valid indices run from 0 to 19. Changing it means
        /// recompiling any code that uses the constant.
        /// </summary>
        public const int prppu0 = 20;  // počet položek v poli parametrů pro uživatele
        public int kod_typu { get; set; }
        public string provozni_url { get; set; }
        public string testovaci_url { get; set; }
        public string aresar_pro_odeslani { get; set; }
        public string aresar_pro_prijeti { get; set; }
        public string aresar_pro_archiv_send { get; set; }
        public string aresar_pro_archiv_get { get; set; }
        public int zobrazovat_cesty_souboru { get; set; }
        public int rezim_behu { get; set; }
        public string cjs_pool_param { get; set; }
        public int run_send { get; set; }
        public int run_pool { get; set; }
        public int run_get { get; set; }
        public int prvni_spusteni { get; set; }
        public int bezi_send { get; set; }
        public int bezi_stahni { get; set; }
        public int vyhybka_run_sent_get { get; set; }
        public int timer1_Tick_bezi { get; set; }
        public int timer1_Tick_bezi_pocet_tiku { get; set; }
        public string cest_log { get; set; }
        public string name_log { get; set; }
        public long akt_rok_mesic_den_tick { get; set; }
        public string cjs_uzivatele { get; set; }
        public string cjs_err { get; set; }
        /// <summary>
        /// Starts equal to prppu0. The p_ arrays are sized by the constant and not by this
        /// property, so setting this above 20 does not enlarge them. A loop bounded by a larger
        /// value would index past their end.
        /// </summary>
        public int prppu { get; set; }       // prppu jsou počty položek v polích pro paramtry uživatelů
        /// <summary>
        /// The p_ arrays are parallel and all have length prppu0, so slot i of each one belongs to
        /// the same row.
        /// </summary>
        public string[] p_kod_radku { get; set; }
        public string[] p_uzivatel_jmeno { get; set; }

        public string[] p_komunikacni_povoleni { get; set; }
        public string[] p_heslo_kom_povoleni { get; set; }
        public string[] p_nazev_klienta { get; set; }
        public string[] p_verze_klienta { get; set; }
        public string[] p_cjs_soub_podpisu { get; set; }
        public string[] p_heslo_soub_podpisu { get; set; }
        /// <summary>
        /// Int arrays such as this start filled with zeros, but elements of the string arrays start
        /// null. Code should test a string element before calling members on it.
        /// </summary>
        public int[] p_kod_typu { get; set; }
        public string[] p_provozni_url { get; set; }
        public string[] p_testovaci_url { get; set; }
        public string[] p_aresar_pro_odeslani { get; set; }
        public string[] p_aresar_pro_prijeti { get; set; }
        public string[] p_aresar_pro_archiv_send { get; set; }
        public string[] p_aresar_pro_archiv_get { get; set; }
        public int[] p_zobrazovat_cesty_souboru { get; set; }
        public int[] p_rezim_behu { get; set; }
        public string[] p_dt_konani_pool { get; set; }
        public string[] p_NePoIn { get; set; }
        public string[] p_Description { get; set; }
        public string[] p_From { get; set; }
        public string[] p_Type { get; set; }
        public string[] p_Until { get; set; }
        public string[] p_adresar_pred_send { get; set; }
        public string[] p_adresar_pred_send_arch { get; set; }
        public string[] p_adresar_po_get { get; set; }
        public string[] p_adresar_po_get_arch { get; set; }
        public string[] p_cjs_celni_verejny_podpis { get; set; }
        public string[] p_cjs_uzivatelsky_podpis { get; set; }
        public string[] p_heslo_uzivatelsky_podpis { get; set; }
        public string[] p_cjs_uzivatelsky_sifrovaci { get; set; }
        public string[] p_heslo_uzivatelsky_sifrovaci { get; set; }
        public int[] p_pred_send_vlozit_do_obalky { get; set; }
        public int[] p_po_get_vyjmout_z_obalky { get; set; }
        public string[] p_zkratka_deklaranta { get; set; }
        public int acrp { get; set; }
        public int seznam_pp_uzivatelu { get; set; }
        
        /// <summary>
        /// A public field, not a property, set by its initializer before the constructor body runs.
        /// </summary>
        public string aaaaaaa="";
        /// <summary>
        /// Typed as object, so a caller must cast it before using any of its members. It stays null
        /// until something assigns it.
        /// </summary>
        public object Form_t2 { get; set; }
        public string popis_001 { get; set; }
        public string root_acomport { get; set; }
        /// <summary>
        /// These text values start empty and the progress value starts at 0. They hold plain data
        /// and are not bound to anything in this class.
        /// </summary>
        public string form1_label5_text { get; set; }
        public string form1_label6_text { get; set; }
        public string form1_label12_text { get; set; }
        public string form1_label19_text { get; set; }
        public string form1_textBox1_text { get; set; }
        public string form1_textBox2_text { get; set; }
        public string form1_textBox5_text { get; set; }
        public string form1_textBox6_text { get; set; }
        public string form1_textBox7_text { get; set; }
        public string form1_textBox8_text { get; set; }
        public int form1_progressBar1_Value { get; set; }
        public string jmeno_souboru_sluzba_bezi { get; set; }
        public int rezim_sluzba { get; set; }
        public string jmeno_souboru_sluzby_exe { get; set; }
        public string jmeno_sluzby { get; set; }
        public string cjs_domeny { get; set; }
        public int mes_1 { get; set; }
        public string p_adresar_temp { get; set; }
        public string win_uziv_jmeno { get; set; }
        public string win_uziv_heslo { get; set; }

        /// <summary>
        /// Takes no arguments and cannot fail except through Directory.GetCurrentDirectory.
        /// </summary>
        public trida_001_parameters_01()
        {
            kod_rez_form_sluz = 0;
            // The length 50 is written out here and not tied to prppu0, so the two groups of
            // arrays can differ in size.
            GUID = new string[50];
            Domain = new string[50];
            Type = new string[50];
            MainID = new string[50];
            SecondaryID = new string[50];
            Status = new string[50];
            NextPollIn = new string[50];
            Unavailability = new string[50];
            cjs_parametry = @"parametry.txt";
            komunikacni_povoleni = "";
            heslo_kom_povoleni = "";
            nazev_klienta = @"ACOMMPORT";
            verze_klienta = @"6.3.8";
            cjs_soub_podpisu = "";
            heslo_soub_podpisu = "";
            cjs_soub_podpisu_a = @"AcoMM_sys.pfx";
            heslo_soub_podpisu_a = "<signing-certificate-password>";
            // kod_typu and rezim_behu both start at 1, while the per-row copies in p_kod_typu and
            // p_rezim_behu start at 0.
            kod_typu = 1;
            provozni_url = @"https://comin.celnisprava.cz/COMIN/Proxy.svc";
            testovaci_url = @"https://comin.celnisprava.cz/COMINTest/Proxy.svc";
            aresar_pro_odeslani = "";
            aresar_pro_prijeti = "";
            aresar_pro_archiv_send = "";
            aresar_pro_archiv_get = "";
            zobrazovat_cesty_souboru = 0;
            rezim_behu = 1;
            cjs_pool_param = @"PollInfo.txt";
            run_send = 0;
            run_pool = 0;
            run_get = 0;
            // prvni_spusteni starts at 1, while the run_ and bezi_ values around it start at 0. A
            // newly built instance therefore begins with the first flag set and the others
            // cleared.
            prvni_spusteni = 1;
            bezi_send = 0;
            bezi_stahni = 0;
            vyhybka_run_sent_get = 1;
            timer1_Tick_bezi = 0;
            timer1_Tick_bezi_pocet_tiku = 0;
            // The trailing backslash lets a file name be appended directly, as in cjs_err, which
            // points into the same log folder.
            cest_log = @"log\";
            name_log = "";
            // The L suffix makes the literal a long, matching the property's type.
            akt_rok_mesic_den_tick = 0L;
            cjs_uzivatele = @"uzivatele.uzi";
            cjs_err = @"log\error.txt";
            // Makes prppu start at 20, the same as the array lengths below.
            prppu = prppu0;
            p_kod_radku = new string[prppu0];
            p_uzivatel_jmeno = new string[prppu0];
            p_komunikacni_povoleni = new string[prppu0];
            p_heslo_kom_povoleni = new string[prppu0];
            p_nazev_klienta = new string[prppu0];
            p_verze_klienta = new string[prppu0];
            p_cjs_soub_podpisu = new string[prppu0];
            p_heslo_soub_podpisu = new string[prppu0];
            // Allocating with the constant keeps every p_ array the same length even if prppu has
            // been changed by the time a row is read.
            p_kod_typu = new int[prppu0];
            p_provozni_url = new string[prppu0];
            p_testovaci_url = new string[prppu0];
            p_aresar_pro_odeslani = new string[prppu0];
            p_aresar_pro_prijeti = new string[prppu0];
            p_aresar_pro_archiv_send = new string[prppu0];
            p_aresar_pro_archiv_get = new string[prppu0];
            p_zobrazovat_cesty_souboru = new int[prppu0];
            p_rezim_behu = new int[prppu0];
            p_dt_konani_pool = new string[prppu0];
            p_NePoIn = new string[prppu0];
            p_Description = new string[prppu0];
            p_From = new string[prppu0];
            p_Type = new string[prppu0];
            p_Until = new string[prppu0];
            p_adresar_pred_send = new string[prppu0];
            p_adresar_pred_send_arch = new string[prppu0];
            p_adresar_po_get = new string[prppu0];
            p_adresar_po_get_arch = new string[prppu0];
            p_cjs_celni_verejny_podpis = new string[prppu0];
            p_cjs_uzivatelsky_podpis = new string[prppu0];
            p_heslo_uzivatelsky_podpis = new string[prppu0];
            p_cjs_uzivatelsky_sifrovaci = new string[prppu0];
            p_heslo_uzivatelsky_sifrovaci = new string[prppu0];
            p_pred_send_vlozit_do_obalky = new int[prppu0];
            p_po_get_vyjmout_z_obalky = new int[prppu0];
            p_zkratka_deklaranta = new string[prppu0];
            acrp = 0;
            seznam_pp_uzivatelu = 0;
            // Repeats the null default explicitly, so a reused instance could be reset the same
            // way.
            Form_t2 = null;
            popis_001 = "";
            // Captured once at construction, with a closing backslash so that names such as log\
            // can be appended. If the working directory changes later, this value keeps the
            // startup folder while relative names follow the new directory.
            root_acomport = Directory.GetCurrentDirectory() + "\\";
            form1_label5_text = "";
            form1_label6_text = "";
            form1_label12_text = "";
            form1_label19_text = "";
            form1_textBox1_text = "";
            form1_textBox2_text = "";
            form1_textBox5_text = "";
            form1_textBox6_text = "";
            form1_textBox7_text = "";
            form1_textBox8_text = "";
            form1_progressBar1_Value = 0;
            // These three names are bare strings with no folder, in the same form as the other
            // relative names above.
            jmeno_souboru_sluzba_bezi = "sluzba_prave_bezi.spb";
            rezim_sluzba = 1;
            jmeno_souboru_sluzby_exe = "acommport_s_3.exe";
            jmeno_sluzby = "acommport_s_3";
            cjs_domeny = "";
            // mes_1 starts at 0, like the other int counters.
            mes_1 = 0;
            p_adresar_temp = "";
            win_uziv_jmeno = "";
            // Both Windows account values start empty. No constructor path fills them in.
            win_uziv_heslo = "";
        }
    }
}
