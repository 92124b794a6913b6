/*
 * Runs a file-exchange client that sends signed XML envelopes from a folder to a remote hub, and
 * downloads, acknowledges and archives the messages waiting there. All settings, run flags and UI
 * text live in one trida_001_parameters_01 object that is passed by ref from method to method.
 * Settings come either from a line-per-value parameter file or from a ÷-delimited profile table;
 * napln_promenne_z_pole copies the profile at index acrp into the working fields that the network
 * methods read. Each timer1_Tick_akce call alternates between a send pass and a get pass, for the
 * working settings or for every profile in turn. Before sending or downloading,
 * aktualizace_klicu_spusteni turns the stored poll time, poll interval and announced
 * unavailability into the run_send, run_pool and run_get flags, and akce_pool refreshes that
 * record from the hub. Errors go to the error file and progress to a daily log; message boxes
 * appear only when kod_rez_form_sluz is 2 and rezim_behu is 1.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Xml.Serialization;


using System.Xml;
using System.ServiceModel;






using trida_2_3;
    



namespace trida_1  
{   
    /// <summary>
    /// Holds no state of its own apart from ko2. Every method reads and writes the caller's
    /// trida_001_parameters_01, so calls made on the same TPP object see each other's changes to
    /// shared flags such as acrp, bezi_send, bezi_stahni and timer1_Tick_bezi.
    /// </summary>
    public class trida_001_metody
    {
        /// <summary>
        /// Windows line break used to join log entries, messages and profile-table lines.
        /// zapis_error and zapis_do_logu put it before each entry, so their files begin with an
        /// empty line and end without a trailing break.
        /// </summary>
        public const string CrLf = "\r\n";

         
        /// <summary>
        /// Shows a box with the fixed text and par, then returns an empty string. It blocks until
        /// the box is closed, so it only suits interactive runs.
        /// </summary>
        public string test_1( string par)
        {
            MessageBox.Show("Jsem v    trida_001_metody  test_1()  " + par);
            return "";
        }
         

        /// <summary>
        /// Returns 0 and leaves TPP unchanged.
        /// </summary>
        public int F_Form1_Load( ref  trida_001_parameters_01   TPP)
        {
            int r = 0;
            return r;
        }


        
        /// <summary>
        /// Loads the working settings from the line-per-value file at TPP.cjs_parametry, in the
        /// order that uloz_parametry writes them. It returns an empty string on success. When the
        /// file is missing it returns the error text, which is also stored in popis_001.
        /// </summary>
        public string nacti_parametry( ref  trida_001_parameters_01   TPP )
        {
            TPP.popis_001 = "";
            // popis_001 is cleared first so that a caller can tell a clean load from a failed one
            // by its value alone.
            string cjs_1 = TPP.cjs_parametry;
            string s;
            // A missing file is logged through zapis_error with kwait 0, which shows no box. The
            // box below is therefore the only prompt, and it appears only in form mode with
            // rezim_behu 1.
            if ( File.Exists(cjs_1) == false )
            {
                s = "Soubor [" + cjs_1 + "] NEexistuje " + CrLf + "Nastavte parametry aplikace.";
                zapis_error(ref  TPP, s,0);
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                   System.Windows.Forms.MessageBox.Show(s, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                TPP.popis_001 = s;
                return s;
            }
            // Everything after this point assumes the file has at least the first two lines.
            // ReadLine returns null past the end of the file, so Trim on a file that is too short
            // throws NullReferenceException. The finally block still closes the reader before the
            // exception leaves the method.
            StreamReader sr1 = new StreamReader(cjs_1);
            try
            {
            TPP.komunikacni_povoleni = sr1.ReadLine().Trim();
            TPP.heslo_kom_povoleni = sr1.ReadLine().Trim();
            TPP.nazev_klienta = sr1.ReadLine();
            // The fourth line holds verze_klienta as written by uloz_parametry. It is read and
            // dropped here, so verze_klienta keeps whatever value TPP already had.
            sr1.ReadLine();
            TPP.cjs_soub_podpisu = sr1.ReadLine();
            TPP.heslo_soub_podpisu = sr1.ReadLine();
            // Convert.ToInt32 returns 0 for a null line (past the end of the file) but throws
            // FormatException for an empty or non-numeric line.
            TPP.kod_typu = Convert.ToInt32(sr1.ReadLine());
            TPP.provozni_url = sr1.ReadLine();
            TPP.testovaci_url = sr1.ReadLine();
            TPP.aresar_pro_odeslani = sr1.ReadLine();
            TPP.aresar_pro_prijeti = sr1.ReadLine();
            TPP.aresar_pro_archiv_send = sr1.ReadLine();
            TPP.zobrazovat_cesty_souboru = Convert.ToInt32(sr1.ReadLine());
            TPP.rezim_behu = Convert.ToInt32(sr1.ReadLine());
            TPP.acrp = Convert.ToInt32(sr1.ReadLine());
            TPP.rezim_sluzba = Convert.ToInt32(sr1.ReadLine());
            TPP.win_uziv_jmeno = sr1.ReadLine();
            TPP.win_uziv_heslo = sr1.ReadLine();

            // A stored 0 counts as unset and becomes 1, so rezim_behu and rezim_sluzba never stay
            // 0 after loading. For example, a missing fourteenth line reads as null, converts to 0
            // and then becomes 1.
            if (TPP.rezim_behu == 0)
            {
                TPP.rezim_behu = 1;
            }
            if (TPP.rezim_sluzba == 0)
            {
                TPP.rezim_sluzba = 1;
            }
            // A file that ends before the two Windows user lines yields null here. These checks
            // turn it into empty strings so that later string calls on these fields do not throw.
            if (TPP.win_uziv_jmeno == null)
            {
                TPP.win_uziv_jmeno = "";
            }
            if (TPP.win_uziv_heslo == null)
            {
                TPP.win_uziv_heslo = "";
            }

            // uloz_parametry writes 18 lines, so acrp is read again only from a further line.
            if (sr1.Peek() >= 0) TPP.acrp = Convert.ToInt32(sr1.ReadLine());
            }
            finally
            {
            sr1.Close();
            }
            return "";
        }

         
        /// <summary>
        /// Appends one entry to TPP.cjs_err with the system default encoding, creating the file if
        /// needed. The entry starts on a new line with the time in layout 2. In form mode, label19
        /// is pointed at the error file. kwait 1 also shows popis in a box, but only when
        /// rezim_behu is 1. The method always returns an empty string, and File.AppendAllText
        /// throws on an unusable path.
        /// </summary>
        public string zapis_error(ref  trida_001_parameters_01   TPP, string popis,int kwait)
        {
            string cjs_1 = CrLf + new_DateTime(DateTime.Now, 2, 0) + "         " + popis;
            // The fixed run of spaces separates the timestamp from the text, so every entry starts
            // with the same width of time field.
            File.AppendAllText(TPP.cjs_err, cjs_1, Encoding.Default);
            if (TPP.kod_rez_form_sluz == 2)
            {
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                cekej();
            }

            if (kwait == 1)
            {
                if ( TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    System.Windows.Forms.MessageBox.Show(popis, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
            return "";
        }

        /// <summary>
        /// Builds the text by hand: month, day, hour, minute and second are padded to two digits,
        /// and the year is printed unpadded. typd picks one of the layouts listed below, and any
        /// other value gives an empty string. A non-zero posun_den first shifts dt by that many
        /// whole days.
        /// </summary>
        public string new_DateTime(DateTime dt, int typd, int posun_den)
        {// 1 - 2014-12-06T07:32:33
         // 2 - format datumu pro tisk     06.12.2014 07:32:33
         //  3 - 18.10.2011
         // 4 - 2011.10.18
         // 5 - 20081021 091047
         // 6 - 20081021
            int r,m,d,h,i,s;
            string m_txt, d_txt, h_txt, i_txt, s_txt;
            if (posun_den != 0)
            {
                // posun_den = -1 moves the time back exactly 24 hours and posun_den = 2 moves it
                // forward 48 hours.
                dt = new DateTime(dt.Ticks + TimeSpan.TicksPerDay * posun_den);
            }
            r = dt.Year;
            m = dt.Month;
            d = dt.Day;
            h = dt.Hour;
            i = dt.Minute;
            s = dt.Second;

            m_txt = "";
            d_txt = "";
            h_txt = "";
            i_txt = "";
            s_txt = "";
            // Each prefix is a single '0' when the value has one digit. For example, hour 7,
            // minute 5 and second 9 give 07:05:09 in layouts 1, 2 and 5.
            if (m < 10) m_txt = "0";
            if (d < 10) d_txt = "0";
            if (h < 10) h_txt = "0";
            if (i < 10) i_txt = "0";
            if (s < 10) s_txt = "0";
            string text;
            switch (typd)
            {
                case 1:
                    text = r.ToString() + "-" + m_txt + m.ToString() + "-" + d_txt + d.ToString() + "T" + h_txt + h.ToString() + ":" + i_txt + i.ToString() + ":" + s_txt + s.ToString();
                    break;
                case 2:
                    text = d_txt + d.ToString() + "." + m_txt + m.ToString() + "." + r.ToString() + " " + h_txt + h.ToString() + ":" + i_txt + i.ToString() + ":" + s_txt + s.ToString();
                    break;
                case 3:
                    text = d_txt + d.ToString() + "." + m_txt + m.ToString() + "." + r.ToString() ;
                    break;
                case 4:
                    text = r.ToString() + "." + m_txt + m.ToString() + "." + d_txt + d.ToString() ;
                    break;
                // Layout 5 is what akce_pool stores as the poll time and what akce_datum parses
                // back: eight digits, a space at index 8, then six digits.
                case 5:
                    text = r.ToString()  + m_txt + m.ToString()  + d_txt + d.ToString() + " " + 
                           h_txt + h.ToString() + i_txt + i.ToString()+ s_txt +   s.ToString(); 
                    break;
                case 6:
                    text = r.ToString() + m_txt + m.ToString() + d_txt + d.ToString();
                    break;


                default:
                    text = "";
                    break;
            }
            return (text);
        }

        /// <summary>
        /// Appends one entry to the daily log file. The file is root_acomport plus cest_log plus
        /// the name from jmeno_souboru_logu, joined without a separator, so both folder parts must
        /// end with a backslash. Each entry starts on a new line with the time, the mode word from
        /// krsf and popis. Neither write creates the folder.
        /// </summary>
        public string zapis_do_logu(ref  trida_001_parameters_01   TPP, string popis)
        {
            string jm_souboru_logu, celsa_buffer;
            // jmeno_souboru_logu may update TPP.name_log and the stored day here, so the first
            // entry after midnight opens a new file.
            jm_souboru_logu = TPP.root_acomport + TPP.cest_log + jmeno_souboru_logu(ref   TPP);
            celsa_buffer = CrLf + new_DateTime(System.DateTime.Now, 2, 0) + "   " + krsf(ref   TPP) + "   " + popis;

            if (File.Exists(jm_souboru_logu) == false)
            {
                File.WriteAllText(jm_souboru_logu, celsa_buffer, System.Text.Encoding.Default);
            }
            else
            {
                File.AppendAllText(jm_souboru_logu, celsa_buffer, System.Text.Encoding.Default);
            }
            return "";
        }

        /// <summary>
        /// Writes the latest unavailability summary to nedostupnost.log in the log folder.
        /// WriteAllText replaces the file on every call, so it only ever holds the text of the last
        /// call.
        /// </summary>
        public string zapis_info_od_cu(ref  trida_001_parameters_01   TPP, string popis)
        {
            string jm_souboru_logu, celsa_buffer;
            jm_souboru_logu = TPP.root_acomport + TPP.cest_log + "nedostupnost.log";
            celsa_buffer = CrLf + new_DateTime(System.DateTime.Now, 2, 0) + "   " + krsf(ref   TPP) + "   " + popis;
            File.WriteAllText(jm_souboru_logu, celsa_buffer, System.Text.Encoding.Default);
            return "";
        }

        /// <summary>
        /// Maps kod_rez_form_sluz to the mode word used in log lines: 1 gives the service word, 2
        /// gives the form word, and any other value gives an empty string.
        /// </summary>
        public string krsf(ref  trida_001_parameters_01   TPP)
        {
            string text = "";
            if (TPP.kod_rez_form_sluz == 1)
            {
                text = "služba";
            }
            if (TPP.kod_rez_form_sluz == 2)
            {
                text = "Formulář";
            }

            return text;
        }

        /// <summary>
        /// Returns today's log file name and caches it in TPP.name_log. The name is rebuilt only
        /// when today's midnight, in ticks, is later than the stored akt_rok_mesic_den_tick. So the
        /// first call of each new day switches to log_ plus the eight-digit date in layout 6 plus
        /// .txt, and later calls on the same day return the cached name.
        /// </summary>
        public string jmeno_souboru_logu(ref  trida_001_parameters_01   TPP)
        {
            DateTime t_dnes = System.DateTime.Now;
            // Truncating to midnight makes every call on the same calendar day produce the same
            // tick value, so the comparison below changes only once per day.
            DateTime t_li = new DateTime(t_dnes.Year, t_dnes.Month, t_dnes.Day, 0, 0, 0);
            long t_li_ticks = t_li.Ticks;
            if (t_li_ticks > TPP.akt_rok_mesic_den_tick)
            {
                TPP.akt_rok_mesic_den_tick = t_li_ticks;
                TPP.name_log = "log_" + new_DateTime(System.DateTime.Now, 6, 0) + ".txt";
            }
            return (TPP.name_log);
        }

        /// <summary>
        /// Loads the profile table from TPP.cjs_uzivatele. It clears all prppu slots first, so
        /// slots beyond the last line are left empty, and an empty user name marks a slot as unused
        /// everywhere else.
        /// </summary>
        public string soubor_do_pole(ref  trida_001_parameters_01   TPP)
        {
            // Clearing runs before the existence check, so a failed load still leaves an empty
            // table rather than the previous profiles.
            cisteni_pole_parametru(ref   TPP);
            string cjs_1 = TPP.cjs_uzivatele;
            TPP.popis_001 = "";
            string s,ss;
            // When the file is missing, the arrays stay cleared and every profile slot reads as
            // unused.
            if (File.Exists(cjs_1) == false)
            {
                s = "Soubor [" + cjs_1 + "] NEexistuje " + CrLf + "Nastavte parametry aplikace.";
                zapis_error(ref   TPP, s,0);
                TPP.popis_001 = s;
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                cekej();
                return s;
            }
            ss = "";
            // Starts at -1 so that the first line lands in slot 0. Line n of the file fills index
            // n-1, and every line is stored, including empty ones.
            int pocet_radku1 = -1;
            StreamReader sr1 = new StreamReader(cjs_1);
            while ((ss = sr1.ReadLine()) != null)
            {
                pocet_radku1 = pocet_radku1 + 1;
                // Fields are ÷-separated and numbered from 1. fu5 returns a field only when a ÷
                // follows it, which pole_do_souboru guarantees by ending every field with one.
                TPP.p_kod_radku[pocet_radku1] = fu5(ss, "÷", 1);
                TPP.p_uzivatel_jmeno[pocet_radku1] = fu5(ss, "÷", 2);
                // The communication ID and its password are trimmed here and again when copied to
                // the working fields, so stray spaces never reach the hub or the participant
                // comparison in odesli_obsah_adresare.
                TPP.p_komunikacni_povoleni[pocet_radku1] = fu5(ss, "÷", 3).Trim();
                TPP.p_heslo_kom_povoleni[pocet_radku1] = fu5(ss, "÷", 4).Trim();
                TPP.p_nazev_klienta[pocet_radku1] = fu5(ss, "÷", 5);
                // Field 6 of the line is not read. Every profile gets the working
                // TPP.verze_klienta instead.
                TPP.p_verze_klienta[pocet_radku1] = TPP.verze_klienta;
                TPP.p_cjs_soub_podpisu[pocet_radku1] = fu5(ss, "÷", 7);
                TPP.p_heslo_soub_podpisu[pocet_radku1] = fu5(ss, "÷", 8);
                // fu5_int gives 0 for an empty field and throws FormatException on non-numeric
                // text, which ends the load.
                TPP.p_kod_typu[pocet_radku1] = fu5_int(ss, "÷", 9);
                TPP.p_provozni_url[pocet_radku1] = fu5(ss, "÷", 10);
                TPP.p_testovaci_url[pocet_radku1] = fu5(ss, "÷", 11);
                TPP.p_aresar_pro_odeslani[pocet_radku1] = fu5(ss, "÷", 12);
                TPP.p_aresar_pro_prijeti[pocet_radku1] = fu5(ss, "÷", 13);
                TPP.p_aresar_pro_archiv_send[pocet_radku1] = fu5(ss, "÷", 14);
                TPP.p_zobrazovat_cesty_souboru[pocet_radku1] = fu5_int(ss, "÷", 15);
                TPP.p_rezim_behu[pocet_radku1] = fu5_int(ss, "÷", 16);
                TPP.p_dt_konani_pool[pocet_radku1] = fu5(ss, "÷", 17);
                TPP.p_NePoIn[pocet_radku1] = fu5(ss, "÷", 18);
                TPP.p_Description[pocet_radku1] = fu5(ss, "÷", 19);
                TPP.p_From[pocet_radku1] = fu5(ss, "÷", 20);
                // A stored From of "0" becomes an empty string. akce_datum reports "0" as an
                // invalid date, while an empty value simply means there is no start of
                // unavailability.
                if (String.Equals(TPP.p_From[pocet_radku1], "0"))
                {
                    TPP.p_From[pocet_radku1] = "";
                }
                TPP.p_Type[pocet_radku1] = fu5(ss, "÷", 21);
                TPP.p_Until[pocet_radku1] = fu5(ss, "÷", 22);
                TPP.p_aresar_pro_archiv_get[pocet_radku1] = fu5(ss, "÷", 23);
                TPP.p_adresar_pred_send[pocet_radku1] = fu5(ss, "÷", 24);
                TPP.p_adresar_pred_send_arch[pocet_radku1] = fu5(ss, "÷", 25);
                TPP.p_adresar_po_get[pocet_radku1] = fu5(ss, "÷", 26);
                TPP.p_adresar_po_get_arch[pocet_radku1] = fu5(ss, "÷", 27);
                TPP.p_cjs_celni_verejny_podpis[pocet_radku1] = fu5(ss, "÷", 28);
                TPP.p_cjs_uzivatelsky_podpis[pocet_radku1] = fu5(ss, "÷", 29);
                TPP.p_heslo_uzivatelsky_podpis[pocet_radku1] = fu5(ss, "÷", 30);
                TPP.p_cjs_uzivatelsky_sifrovaci[pocet_radku1] = fu5(ss, "÷", 31);
                TPP.p_heslo_uzivatelsky_sifrovaci[pocet_radku1] = fu5(ss, "÷", 32);
                TPP.p_pred_send_vlozit_do_obalky[pocet_radku1] = fu5_int(ss, "÷", 33);
                TPP.p_po_get_vyjmout_z_obalky[pocet_radku1] = fu5_int(ss, "÷", 34);
                TPP.p_zkratka_deklaranta[pocet_radku1] = fu5(ss, "÷", 35);

                
            }
            sr1.Close();
            return "";
        }
         

        /// <summary>
        /// Wraps fu5 for numeric fields. An empty or missing field gives 0; otherwise
        /// Convert.ToInt32 parses the text and throws FormatException on text such as "abc".
        /// </summary>
        public int fu5_int(string s, string d, int sloupec)
        {//fu5() vrací int
            int r = 0;
            string s1 = fu5(s, d, sloupec);
            if (s1.Length > 0)
                r = Convert.ToInt32(s1);
            return (r);
        }


        
        
            /// <summary>
            /// Resets slots 0 to prppu-1 of every profile array: strings become empty and numeric
            /// fields become 0. Each array must hold at least prppu elements, or the loop throws
            /// IndexOutOfRangeException.
            /// </summary>
            public string cisteni_pole_parametru( ref  trida_001_parameters_01   TPP)
        {
            int n;

            for (n = 0; n < TPP.prppu; n++)
            {
                TPP.p_kod_radku[n]="";
                TPP.p_uzivatel_jmeno[n]="";
                TPP.p_komunikacni_povoleni[n]="";
                TPP.p_heslo_kom_povoleni[n]="";
                TPP.p_nazev_klienta[n]="";
                TPP.p_verze_klienta[n]="";
                TPP.p_cjs_soub_podpisu[n]="";
                TPP.p_heslo_soub_podpisu[n]="";
                TPP.p_kod_typu[n]=0;
                TPP.p_provozni_url[n]="";
                TPP.p_testovaci_url[n]="";
                TPP.p_aresar_pro_odeslani[n]="";
                TPP.p_aresar_pro_prijeti[n]="";
                TPP.p_aresar_pro_archiv_send[n]="";
                TPP.p_zobrazovat_cesty_souboru[n]=0;
                TPP.p_rezim_behu[n]=0;
                TPP.p_dt_konani_pool[n]="";
                TPP.p_NePoIn[n]="";
                TPP.p_Description[n]="";
                TPP.p_From[n]="";
                TPP.p_Type[n]="";
                TPP.p_Until[n]="";
                TPP.p_aresar_pro_archiv_get[n] = "";
                TPP.p_adresar_pred_send[n] = "";
                TPP.p_adresar_pred_send_arch[n] = "";
                TPP.p_adresar_po_get[n] = "";
                TPP.p_adresar_po_get_arch[n] = "";
                TPP.p_cjs_celni_verejny_podpis[n] = "";
                TPP.p_cjs_uzivatelsky_podpis[n] = "";
                TPP.p_heslo_uzivatelsky_podpis[n] = "";
                TPP.p_cjs_uzivatelsky_sifrovaci[n] = "";
                TPP.p_heslo_uzivatelsky_sifrovaci[n] = "";
                TPP.p_pred_send_vlozit_do_obalky[n] = 0;
                TPP.p_po_get_vyjmout_z_obalky[n] = 0;
                TPP.p_zkratka_deklaranta[n] = "";

                
            }
            return "";
        }


        /// <summary>
        /// Returns field number sloupec (counting from 1) of s split on d, or an empty string when
        /// there are fewer delimiters than that. Only text followed by a delimiter counts as a
        /// field. For example, in "a÷b÷c" column 2 gives "b" but column 3 gives "", while "a÷b÷c÷"
        /// gives "c" for column 3. An empty field, as in column 2 of "a÷÷c÷", returns "".
        /// </summary>
        public string fu5(string s, string d, int sloupec)
        {//   function fu5(s,d,sloupec);
         // uvadene s na pozici ve sloupci specifikovanem ve funkci
            int a, x, y;
            string result = "";
            int go;
            go = 1;
            a = 0;
            x = 0;
            // The non-short-circuit & still runs IndexOf once after a match, and go then ends the
            // loop. x advances by one character past the delimiter just found, so d must be
            // exactly one character long.
            while (((y = s.IndexOf(d, x)) != -1) & (go == 1))
            {
                a = a + 1;
                if (sloupec == a)
                {
                    if (a == 1)
                    {
                        result = s.Substring(0, y);
                    }
                    else
                    {
                        result = s.Substring(x, y - x);
                    }

                    go = 0;
                }
                x = y + 1;
                y = y + 1;
            }

            return result;
        }

        /// <summary>
        /// Makes sure a directory path ends with a backslash, so callers can append a file name
        /// directly. "C:\in" becomes "C:\in\", and a path that already ends with a backslash comes
        /// back unchanged. Empty or whitespace-only input is returned as it is, so that value plus
        /// a file name is a bare relative name.
        /// </summary>
        public string test_adr_cesty(string cesta)
        {

            string s = cesta.Trim();
            int x;
            x = s.Length;
            if (x == 0)
            {
                return cesta;
            }

            string s1, s2;
            s1 = cesta.Substring(x - 1, 1);
            s2 = System.Convert.ToString('\\');
            if (s1 != s2)
            {
                cesta = cesta + '\\';
            }
            return (cesta);
        }




         
        /// <summary>
        /// Does one timer step: it runs either a send pass or a get pass, and flips
        /// vyhybka_run_sent_get so that the next call does the other. With seznam_pp_uzivatelu 1
        /// the pass covers every profile in the table; otherwise it covers only the working
        /// settings. The method always returns an empty string.
        /// </summary>
        public string timer1_Tick_akce( ref  trida_001_parameters_01   TPP)
        {
            string s;
            try
            {
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 10  vstup");
                // timer1_Tick_bezi stops a second call from starting while a pass is still
                // running. The catch below clears it again, so one failure does not block later
                // ticks.
                if (TPP.timer1_Tick_bezi == 1)
                {//fce timer1_Tick_akce() není děláno vicevlaknově
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 12  opusteni - timer1_Tick_akce() bezi ");
                    return "";
                }
                TPP.timer1_Tick_bezi = 1;

                TPP.form1_label12_text = "----------------";
                cekej();
                // A value of 1 selects sending and stores 2. Any other value, including 0, selects
                // downloading and stores 1, so sends and gets take turns.
                if (TPP.vyhybka_run_sent_get == 1)
                {
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, CrLf +  "timer1_Tick_akce() 20  SEND  Odeslani  ===========================================================================================" + CrLf);
                    TPP.vyhybka_run_sent_get = 2;
                    // Profile mode hands the whole pass to the loop over profiles. Single mode
                    // calls the send routine directly with the working fields as they are.
                    if (TPP.seznam_pp_uzivatelu == 1)
                    {
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 20 A   pred send");
                        funkce_run_send___stahni_soubory_z_webu_do_adresar_all(ref TPP, 1);
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 20 B   po send   ");
                    }
                    else
                    {//-----------------------------------------------------------
                        TPP.form1_label12_text = "<<<<<";
                        cekej();
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 35   pred funkce_run_send() ");
                        funkce_run_send(ref TPP);
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 40   po funkce_run_send() ");
                    }//-----------------------------------------------------------
                }
                else
                {
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, CrLf + "timer1_Tick_akce() 50  GET  stahovani =========================================================================================== " + CrLf);
                    TPP.vyhybka_run_sent_get = 1;
                    if (TPP.seznam_pp_uzivatelu == 1)
                    {
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 50 A  pred funkce_run_send___stahni_soubory_z_webu_do_adresar_all() ");
                        funkce_run_send___stahni_soubory_z_webu_do_adresar_all(ref TPP, 2);
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 50 B  po funkce_run_send___stahni_soubory_z_webu_do_adresar_all() ");
                    }
                    else
                    {//-----------------------------------------
                        TPP.form1_label12_text = ">>>>>";
                        cekej();
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 55   pred stahni_soubory_z_webu_do_adresare()");
                        stahni_soubory_z_webu_do_adresare(ref TPP);
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 60   po stahni_soubory_z_webu_do_adresare()");
                    }//-----------------------------------------
                }

                // On the normal path the flag is cleared here, after both branches, so the next
                // tick can start a new pass.
                cekej();
                TPP.timer1_Tick_bezi = 0;
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "timer1_Tick_akce() 200  konec  ");

            }//try
            catch (Exception e)
            {
                // Exceptions from either pass end up here. The full detail goes to the error file
                // and, in interactive form mode, into a box; the method still returns an empty
                // string.
                s =  "timer1_Tick_akce() došlo k chybě "  
                    +  e.Message + "\r\nHelpLink ... " + e.HelpLink + "\r\nInnerException ... " + e.InnerException + "\r\nSource ... " 
                    + e.Source + "\r\nStackTrace ... " + e.StackTrace + "\r\nTargetSite ... " + e.TargetSite.ToString();
                
                zapis_error(ref   TPP, s,0);
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                TPP.timer1_Tick_bezi = 0;
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    System.Windows.Forms.MessageBox.Show(s, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }//catch
            return "";
        }




         

        /// <summary>
        /// Runs the chosen pass for every used profile slot: k_akce 1 sends, 2 downloads, and any
        /// other value only reloads each profile. For each slot it sets TPP.acrp and copies that
        /// profile into the working fields, because funkce_run_send and
        /// stahni_soubory_z_webu_do_adresare read only the working fields and acrp. The starting
        /// acrp is saved in zz and restored at the end.
        /// </summary>
        public string funkce_run_send___stahni_soubory_z_webu_do_adresar_all( ref  trida_001_parameters_01   TPP,int k_akce)
        {
            int ip,zz;
            zz=TPP.acrp;
            string s2; 
            if(TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send___stahni_soubory_z_webu_do_adresar_all() 10");
            for (ip = 0; ip < TPP.prppu; ip++)
            {//DATAGRIDVIEW OBSAHA uljivatele - v lidove recii ciselnik uzivatelu

                // Slots with an empty user name are skipped. The on-screen number ip + 1 counts
                // slots, not used profiles.
                if (TPP.p_uzivatel_jmeno[ip].Length > 0)
                {//jsou nejake data
                    TPP.acrp = ip;
                    // This must come before the pass, or the pass would use the previous profile's
                    // credentials, folders and URLs.
                    napln_promenne_z_pole(ref   TPP);
                    if (k_akce == 1)
                    {
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send___stahni_soubory_z_webu_do_adresar_all() 40 bude  funkce_run_send()");
                        s2 = "Na CÚ " + (ip + 1).ToString() + " " + TPP.p_uzivatel_jmeno[TPP.acrp].Trim(); 
                        TPP.form1_label12_text = s2;
                        cekej();
                        funkce_run_send(ref   TPP);
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send___stahni_soubory_z_webu_do_adresar_all() 50 po  funkce_run_send()");
                    }
                    if (k_akce == 2)
                    {
                        s2 = "Od CÚ " + (ip + 1).ToString() + " " + TPP.p_uzivatel_jmeno[TPP.acrp].Trim();
                        TPP.form1_label12_text = s2;
                        cekej();
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send___stahni_soubory_z_webu_do_adresar_all() 60 bude  stahni_soubory_z_webu_do_adresare()");
                        stahni_soubory_z_webu_do_adresare(ref   TPP);
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send___stahni_soubory_z_webu_do_adresar_all() 70 po  stahni_soubory_z_webu_do_adresare()");
                    }
                }//jsou nejake data
            }
                // Reloading the saved profile leaves the working fields as they were before the
                // loop. If a pass throws, this restore is skipped and acrp stays at that profile.
                TPP.acrp = zz;
                napln_promenne_z_pole(ref   TPP);
                return "";
        }


        /// <summary>
        /// Sends every *.xml file in the working send folder. bezi_send makes repeated or nested
        /// calls return at once, and the finally block clears it even when a step throws. The run
        /// flags are refreshed first without a forced poll. Sending happens only when run_send is
        /// 1, which is the case unless a full unavailability window is active.
        /// </summary>
        public string funkce_run_send( ref  trida_001_parameters_01   TPP)
        {
            string cjs_1;
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 10  vstup");
            if (TPP.bezi_send == 1)
            {
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 20  právě beží - bude opusteni return");
                return "";
            }
            TPP.bezi_send = 1;

            try
            {
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 40  pred aktualizace_klicu_spusteni()");
            aktualizace_klicu_spusteni(0, 0, ref   TPP);
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 50  po aktualizace_klicu_spusteni()");
            if (TPP.run_send == 1)
            {
                // The send folder gets its trailing backslash here, because odesli_obsah_adresare
                // builds file paths by plain concatenation.
                cjs_1 = test_adr_cesty(TPP.aresar_pro_odeslani);
                string maska = "*.xml";
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 60   TPP.run_send == 1 ");

                // A flag value of 2 means the files in the pre-send folder are first wrapped into
                // envelopes and written to the send folder, so they go out in this same pass. acrp
                // must be a valid index into the profile arrays, even in single-profile mode.
                if (TPP.p_pred_send_vlozit_do_obalky[TPP.acrp] == 2)
                {
                    vloz_soubory_adresare_do_obalky(maska, ref   TPP);
                }

                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 80  pred odesli_obsah_adresare()  cesta = " + cjs_1);
                if (TPP.mes_1 == 1) zapis_do_logu(ref TPP, "funkce_run_send() 82  pred odesli_obsah_adresare() zapsaldo txt "  );
                odesli_obsah_adresare(cjs_1, maska, ref   TPP);
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 90  po odesli_obsah_adresare()");
            }
            else
            {
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 100  TPP.run_send <> 1 ");
                // The notice goes through zobr_prubeh. That shows a box in interactive form mode,
                // or otherwise writes label6 and pauses for one second.
                zobr_prubeh("Odesílání zpráv není povoleno ...", 0, ref   TPP, 0);
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 110 Odesílání zpráv není povoleno ...");
            }
            }
            finally
            {
            TPP.bezi_send = 0;
            }

            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "funkce_run_send() 300  konec, return  ");
            return "";
        }


        
 
        /// <summary>
        /// Downloads every message the hub lists for the working profile into the receive folder as
        /// GUID.xml. Each saved message is acknowledged with a Confirm request so that it leaves
        /// the list, and it is optionally archived and unwrapped. bezi_stahni blocks re-entry; it
        /// is set only after the receive folder check and is cleared on the later exits.
        /// </summary>
        public string stahni_soubory_z_webu_do_adresare( ref  trida_001_parameters_01   TPP)
        {
            string s;int zx;
            if (TPP.bezi_stahni == 1)
            {
                return "";
            }
            // servis_adr creates the folder when it is missing. Its error text is passed straight
            // back, and in that case bezi_stahni is never set.
            s = servis_adr(ref   TPP, TPP.aresar_pro_prijeti);
            if (s.Length > 0)
            {
                return s;
            }
            TPP.bezi_stahni = 1;
            string komunikacni_povoleni, heslo_kom_povoleni, nazev_klienta, verze_klienta;
            // The credentials are copied into local arrays once. Every Get and Confirm request in
            // this call uses the same values, even though the header array is edited for each
            // message.
            komunikacni_povoleni = TPP.komunikacni_povoleni.Trim();
            heslo_kom_povoleni = TPP.heslo_kom_povoleni.Trim();
            nazev_klienta = TPP.nazev_klienta;
            verze_klienta = TPP.verze_klienta;

            // Indexes 1 to 3 carry file data: 1 is the certificate file, 2 its password, and 3 the
            // target path, which is set for each message.
            string[] pole_1 = { "", "", "", "", "" };
            pole_1[1] = TPP.cjs_soub_podpisu;
            pole_1[2] = TPP.heslo_soub_podpisu;
            pole_1[3] = "";
            // The credentials sit at indexes 1 to 4 (communication ID, password, client name,
            // client version), as pozadavek_get_1 and pozadavek_Confirm_2 read them.
            string[] pole_kom_povoleni = { "", komunikacni_povoleni, heslo_kom_povoleni, nazev_klienta, verze_klienta };
            // Envelope header values by index, as read by vlozeni_do_obalky_1: 1 Domain, 3
            // EnvelopeGuid, 4 message Type, 5 SecondaryID, 6 participant Role, 7 Identification, 8
            // ScenarioGuid, 9 DateAndTime in layout 1, 10 application name, 11 application
            // version, 12 PrimaryID. Indexes 1, 3, 4, 5, 8, 9 and 12 are overwritten for each
            // message below, and 6 keeps its literal value.
            string[] pole_hlavicka = { "", "ICS", "3.0", "1d8ead56-4b8e-407b-9e59-891e06591eaf", "ADM001", "1578142511544H569C7Z",
                "declarant", "", "130849fc-b4e9-4530-9dba-b1e446a5c987", new_DateTime(System.DateTime.Now, 1, 0),  "", "" , ""};
            pole_hlavicka[7] = pole_kom_povoleni[1];
            pole_hlavicka[9] = new_DateTime(DateTime.Now, 1, 0);
            pole_hlavicka[10] = pole_kom_povoleni[3];
            pole_hlavicka[11] = pole_kom_povoleni[4];



            TPP.form1_label5_text = "Vyčkejte prosím, stahuji seznam ...";
            cekej();
            Response response = null;
            int psks = 0;

            int prubeh = 0;

            // Refreshes the run flags and polls the hub when polling is allowed. prubeh 0 means
            // that polling is not allowed now or that the poll failed, so the method returns
            // without touching the message table.
            akce_aktualizace_objektu_r_pool(ref response, ref psks, ref prubeh, ref   TPP);
            if (prubeh == 0)
            {
                TPP.form1_label5_text = "";
                cekej();
                TPP.bezi_stahni = 0;
                return "";
            }

            // Clears slots 0 to 49 so that values from an earlier poll cannot mix with this list.
            for (zx = 0; zx < 50; zx++)
            {//promazani tabulky poll
                TPP.GUID[zx] = "";
                TPP.Domain[zx] = "";
                TPP.Type[zx] = "";
                TPP.MainID[zx] = "";
                TPP.SecondaryID[zx] = "";
                TPP.Status[zx] = "";
                TPP.NextPollIn[zx] = "";
                TPP.Unavailability[zx] = "";
            }

            int pocet_zprav = psks;
            int pocet_odebranych = 0;
            int x = 0;
            try
            {
            // x and zx advance together, so x is the slot of the current message. NextPollIn and
            // Unavailability belong to the poll rather than to one message, so they are copied
            // into every slot.
            for (zx = 0; zx < psks; zx++)
            {
              
                    nap_ho(response.Messages[x].GUID, ref TPP.GUID[x]);
                    nap_ho(response.Messages[x].Domain, ref TPP.Domain[x]);
                    nap_ho(response.Messages[x].Type, ref TPP.Type[x]);
                    nap_ho(response.Messages[x].MainID, ref TPP.MainID[x]);
                    nap_ho(response.Messages[x].SecondaryID, ref TPP.SecondaryID[x]);
                    nap_ho(response.Messages[x].Status, ref TPP.Status[x]);
                    nap_ho(response.PollInfo.NextPollIn, ref TPP.NextPollIn[x]);
                    nap_ho(response.PollInfo.Unavailability, ref TPP.Unavailability[x]);

                    


                    // Request fields by index: 1 GUID, 2 Domain, 3 Type, 4 MainID, 5 SecondaryID,
                    // 6 Status, 7 next poll interval, 8 unavailability. Slot 9 receives the
                    // SHA-256 hash in pozadavek_Confirm_2.
                    string[] pole_message_get = { "", TPP.GUID[x], TPP.Domain[x], TPP.Type[x],
                    TPP.MainID[x], TPP.SecondaryID[x], TPP.Status[x], TPP.NextPollIn[x],
                    TPP.Unavailability[x], ""};

                    // Each request gets a fresh EnvelopeGuid and the current time. It takes Domain
                    // and SecondaryID from the message, and uses the message GUID as ScenarioGuid
                    // and MainID as PrimaryID.
                    pole_hlavicka[1] = pole_message_get[2];
                    pole_hlavicka[3] = System.Guid.NewGuid().ToString();
                    pole_hlavicka[4] = "ADM001";
                    pole_hlavicka[5] = pole_message_get[5];
                    pole_hlavicka[8] = pole_message_get[1];
                    pole_hlavicka[9] = new_DateTime(DateTime.Now, 1, 0);
                    pole_hlavicka[12] = pole_message_get[4];
                    string cil = test_adr_cesty(TPP.aresar_pro_prijeti);
                    // Naming the file after the message GUID means that downloading the same
                    // message again overwrites the earlier copy rather than adding a second file.
                    pole_1[3] = cil + TPP.GUID[x] + ".xml";
                    TPP.form1_label5_text = "Stahuji soubor ..." + pole_1[3];
                    cekej();
                    // Progress counts the current message as done. For example, the third of four
                    // messages gives (3/4)*100 = 75, and the clamp caps the value at 100.
                    int prubehx =(int)( ((x + 1d) / psks) * 100d);
                    if(prubehx > 100)
                    {
                        prubehx = 100; 
                    }
                    TPP.form1_progressBar1_Value = prubehx;
                    cekej();

                    // Downloads run unattended unless, in interactive form mode, a file named
                    // manualni_vyber_stazeni_souboru.txt exists in root_acomport. Then each
                    // message needs a Yes before it is fetched, and a No skips it without a
                    // Confirm.
                    bool moznost_stahnuti = true;
                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {//dotaz, zda skutecne mam stahnout soubor

                        if (System.IO.File.Exists(TPP.root_acomport + "manualni_vyber_stazeni_souboru.txt"))
                        {
                            moznost_stahnuti = false;
                            if (System.Windows.Forms.MessageBox.Show("Guid = " + pole_message_get[1] + "\r\n"
                                + "Domain = " + pole_message_get[2] + "\r\n"
                                + "Type = " + pole_message_get[3] + "\r\n"
                                + "MainID = " + pole_message_get[4] + "\r\n"
                                + "SecondaryID = " + pole_message_get[5]
                                + "\r\n\r\nStáhnout tento soubor?",
                              "Dotaz na potvrzení", System.Windows.Forms.MessageBoxButtons.YesNo,
                              System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                            {
                                moznost_stahnuti = true;
                            }
                        }
                    }//dotaz, zda skutecne mam stahnout soubor

                    if (moznost_stahnuti == true)
                    {
                        // kod_message 0 stops pozadavek_get_1 from showing its own success box. A
                        // non-empty return value is its error text.
                        string s01 = pozadavek_get_1(pole_1, pole_kom_povoleni, pole_message_get, pole_hlavicka, 0, ref   TPP);
                        if (s01.Length > 0)
                        {
                            string s02 = "Stažení souboru " + CrLf + pole_1[3] + CrLf + "Došlo k chybě  " + s01;
                            zapis_do_logu(ref   TPP, s02);
                            if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                            {
                                MessageBox.Show(s02);
                            }
                        }
                        else
                        {//stazeno bez chyby

                            // The archive copy is optional, and an empty archive folder setting
                            // skips it. The folder is created when missing, and an archive file of
                            // the same name is overwritten.
                            if (TPP.aresar_pro_archiv_get.Length > 0)
                            {
                                bool cil_exists = Directory.Exists(TPP.aresar_pro_archiv_get);
                                if (!cil_exists)
                                {
                                    System.IO.Directory.CreateDirectory(TPP.aresar_pro_archiv_get);
                                }
                                string jm_zdrojoveho = pole_1[3];
                                string jm_cileveho = TPP.aresar_pro_archiv_get + "\\" + Path.GetFileName(jm_zdrojoveho);
                                try
                                {
                                    // File.Copy throws when the source and target are the same
                                    // path, so that case is reported instead of copied.
                                    if (jm_zdrojoveho.Equals(jm_cileveho))
                                    {
                                        string err10 = "stahni_soubory_z_webu_do_adresare() Uložení souboru od CÚ do archívu, došlo k chybě - zdroj a cíl jsou stejné ";
                                        zapis_error(ref   TPP, err10,0);
                                        TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                                        cekej();
                                        if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                                        {
                                            MessageBox.Show(err10, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                        }
                                    }
                                    else
                                    {
                                        System.IO.File.Copy(jm_zdrojoveho, jm_cileveho, true);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    Console.WriteLine(e);
                                    string err10 = "stahni_soubory_z_webu_do_adresare() Uložení souboru od CÚ do archívu, k chybě " + e.Message;
                                    zapis_error(ref   TPP, err10,0);
                                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                                    {
                                        MessageBox.Show(err10, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                    }
                                }
                            }


                            // This entry is written whether or not the archive copy worked,
                            // because the copy failure has its own entry.
                            zapis_do_logu(ref   TPP, "Byl stazen z webu soubor " + pole_1[3]);

                            TPP.form1_label5_text = "Odebírám soubor " + pole_1[3] + " ze web seznamu ...";
                            cekej();
                            // Slot 4 becomes the acknowledgement message type. The Confirm request
                            // reuses the other header values of this message.
                            pole_hlavicka[4] = "ADM002";
                            string s03 = pozadavek_Confirm_2(pole_1, pole_kom_povoleni, pole_message_get, pole_hlavicka, 0, 0, ref   TPP);
                            if (s03.Length > 0)
                            {
                                string s02 = "Odebráni souboru " + CrLf + pole_1[3] + CrLf + "Došlo k chybě  " + s03;
                                zapis_do_logu(ref   TPP, s02);
                                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                                {
                                    MessageBox.Show(s02);
                                }
                            }
                            else
                            {
                                // pocet_odebranych counts only acknowledged messages. It is the
                                // first number in the final summary.
                                pocet_odebranych = pocet_odebranych + 1;
                                zapis_do_logu(ref   TPP, "Byl odebran z webu soubor  " + pole_1[3]);
                            }

                            // Unwrapping runs after the acknowledgement, whatever its result, and
                            // only when the profile flag is 2.
                            if (TPP.p_po_get_vyjmout_z_obalky[TPP.acrp] == 2)
                            {
                                vyjmi_soubor_z_obalky(ref   TPP, pole_1[3]);
                            }

                        }//stazeno bez chyby
                    }//moznost stahnuti

                x = x + 1;
            }//for


            }//try get_funkce_begin
            catch (Exception e)
            {
                string s02 = "V průběhu stahovani (stahni_soubory_z_webu_do_adresare()) došlo k chybě  : " + e.Message;
                zapis_do_logu(ref   TPP, s02);
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    MessageBox.Show(s02, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }//catch get_funkce


           // psks 0 covers both an empty list and a poll skipped because of neaktualizuj_pool.txt.
           // Otherwise the summary reports acknowledged messages against listed ones, for example
           // 3 of 4.
           if (psks == 0)
            {
                 
                zobr_prubeh("Seznam zpráv je prázdný ...", 0, ref   TPP, 0);
                TPP.form1_progressBar1_Value = 0;
                TPP.form1_label5_text = "";
                cekej();
            }
            else
            {
                TPP.form1_label5_text = "Bylo staženo " + pocet_odebranych.ToString().Trim() + " souborů z " + pocet_zprav.ToString().Trim();
                cekej();
                zapis_do_logu(ref   TPP, TPP.form1_label5_text);
            }

            TPP.bezi_stahni = 0;


            return "";
        }


        /// <summary>
        /// Copies the profile at TPP.acrp into the working fields that the send, poll and download
        /// code reads. The communication ID and password are trimmed. When a signature file exists
        /// at cjs_soub_podpisu_a, it and heslo_soub_podpisu_a take priority over the profile's own
        /// signature file and password, for every profile.
        /// </summary>
        public string napln_promenne_z_pole(ref  trida_001_parameters_01   TPP)
        {
            int zz3;
            zz3 = TPP.acrp;
            TPP.komunikacni_povoleni = TPP.p_komunikacni_povoleni[zz3].Trim();
            TPP.heslo_kom_povoleni = TPP.p_heslo_kom_povoleni[zz3].Trim();
            TPP.nazev_klienta = TPP.p_nazev_klienta[zz3];
            TPP.verze_klienta = TPP.p_verze_klienta[zz3];

            if (System.IO.File.Exists(TPP.cjs_soub_podpisu_a))
            {
                TPP.cjs_soub_podpisu = TPP.cjs_soub_podpisu_a;
                TPP.heslo_soub_podpisu = TPP.heslo_soub_podpisu_a;
            }
            else
            {
                TPP.cjs_soub_podpisu = TPP.p_cjs_soub_podpisu[zz3];
                TPP.heslo_soub_podpisu = TPP.p_heslo_soub_podpisu[zz3];
            }

            TPP.kod_typu = TPP.p_kod_typu[zz3];
            TPP.provozni_url = TPP.p_provozni_url[zz3];
            TPP.testovaci_url = TPP.p_testovaci_url[zz3];
            TPP.aresar_pro_odeslani = TPP.p_aresar_pro_odeslani[zz3];
            TPP.aresar_pro_prijeti = TPP.p_aresar_pro_prijeti[zz3];
            TPP.aresar_pro_archiv_send = TPP.p_aresar_pro_archiv_send[zz3];
            TPP.aresar_pro_archiv_get = TPP.p_aresar_pro_archiv_get[zz3];
            return "";
        }
        
        /// <summary>
        /// Runs only on the first start. The flags are refreshed twice because of a problem with
        /// establishing the connection. A forced poll follows if the flags allow it.
        /// </summary>
        public string aktualizace_klicu_spusteni_0( ref  trida_001_parameters_01   TPP)
        {
            // prvni_spusteni is cleared before any refresh, so later calls do nothing even if a
            // refresh throws.
            if (TPP.prvni_spusteni == 1)
            {
                TPP.prvni_spusteni = 0;
                aktualizace_klicu_spusteni(0, 0, ref   TPP);
                //dvakrat kvuli problemu s navazovanim spojeni                
                aktualizace_klicu_spusteni(0, 0, ref   TPP);
                if (TPP.run_pool == 1)
                {
                    // hlas_1 1 with volat_pool 1 forces a new poll whatever the stored poll time
                    // says.
                    aktualizace_klicu_spusteni(1, 1, ref   TPP);
                }
            }
            return "";
        }

        /// <summary>
        /// Decides from the last poll record whether sending, polling and downloading may run, and
        /// sets run_send, run_pool, run_get and the form text fields to match. A new poll runs
        /// first when volat_pool is 1 or no record exists. The record is the file cjs_pool_param
        /// when seznam_pp_uzivatelu is 0, and otherwise the p_ arrays at acrp. hlas_1 1 lets the
        /// method show the remaining wait time, and a poll made here resets it to 0.
        /// </summary>
        public string aktualizace_klicu_spusteni(int hlas_1, int volat_pool, ref  trida_001_parameters_01   TPP)
        {
            int f_akce = 0;
            // Single-profile mode keeps the poll record in a file; profile mode keeps it in the
            // arrays, where pole_do_souboru can save it together with the profile.
            if (TPP.seznam_pp_uzivatelu == 0)
            {
                // A file named neaktualizuj_pool.txt in the current directory blocks the poll. The
                // method then returns only when no record exists; otherwise it evaluates the old
                // record.
                if (!File.Exists(TPP.cjs_pool_param) || volat_pool == 1)
                {
                    f_akce = 1;
                    if (File.Exists("neaktualizuj_pool.txt"))
                    {
                        string s999 = "aktualizace_klicu_spusteni  soubor " + TPP.cjs_pool_param + " ma vypnutou aktualizacit";
                        zapis_error(ref   TPP, s999,0);
                        if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                        {
                            System.Windows.Forms.MessageBox.Show(s999, "Informace", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        }
                        if (File.Exists(TPP.cjs_pool_param) == false)
                        {
                            return ("");
                        }
                    }
                    else
                    {
                        Response response = null;
                        int psks = 0;
                        akce_pool(TPP.komunikacni_povoleni.Trim(),
                        TPP.heslo_kom_povoleni.Trim(),
                        TPP.nazev_klienta,
                        TPP.verze_klienta, ref response, ref psks, TPP.cjs_pool_param, ref   TPP);
                        hlas_1 = 0;
                    }
                }
            }
            else
            {
                //provoz s ruznymi uzivateli z DATAGRID - pool akce pro uzivatele, ktery je aktualni


                if (TPP.p_dt_konani_pool[TPP.acrp].Length == 0 || volat_pool == 1)
                {
                    // In profile mode an empty poll time means this profile has never been polled,
                    // which forces a poll just as a missing file does in single mode.
                    f_akce = 1;
                    Response response = null;
                    int psks = 0;
                    akce_pool(TPP.p_komunikacni_povoleni[TPP.acrp].Trim(),
                    TPP.p_heslo_kom_povoleni[TPP.acrp].Trim(),
                    TPP.p_nazev_klienta[TPP.acrp],
                    TPP.p_verze_klienta[TPP.acrp], ref response, ref psks, "", ref   TPP);
                    hlas_1 = 0;
                }
            }
             
            // After a poll, all three flags start at 1 and the text fields are cleared. The record
            // evaluation below then narrows the flags.
            if (f_akce == 1)
            {
                TPP.run_send = 1;
                TPP.run_pool = 1;
                TPP.run_get = 1;

                TPP.form1_textBox1_text = "";
                TPP.form1_textBox2_text = "";
                TPP.form1_textBox5_text = "";
                TPP.form1_textBox6_text = "";
                TPP.form1_textBox7_text = "";
                TPP.form1_textBox8_text = "";
                cekej();
            }


            // The file holds six fields, each followed by ÷, in the order akce_pool writes them:
            // poll time in layout 5, interval in seconds, description, unavailability start, type,
            // and unavailability end.
            string c = "÷";
            int x = 0;
            int y = 0;
            string dt_konani_pool = "";
            long NePoIn = 0;
            string Description = "";
            string From = "";
            string Until = "";
            int Type = 0;

            string s1 = "";
            if (TPP.seznam_pp_uzivatelu == 0)
            {
                if (System.IO.File.Exists( TPP.cjs_pool_param))
                {
                    s1 = System.IO.File.ReadAllText( TPP.cjs_pool_param, Encoding.Default);
                    int zz = 0;
                    // y is the start of the current field and zz the position of its ÷. Fields
                    // after the sixth are ignored, and text after the last ÷ is never read.
                    while ((zz = s1.IndexOf(c, zz)) != -1)
                    {
                        x = x + 1;

                        switch (x)
                        {
                            case 1:
                                dt_konani_pool = s1.Substring(0, zz);
                                break;

                            case 2:
                                // The interval must be numeric; an empty field throws
                                // FormatException here.
                                NePoIn = Convert.ToInt64(s1.Substring(y, zz - y));
                                break;

                            case 3:
                                Description = s1.Substring(y, zz - y);
                                break;

                            case 4:
                                From = s1.Substring(y, zz - y);
                                break;

                            case 5:
                                string ab;
                                ab = s1.Substring(y, zz - y);
                                if (ab.Length > 0)
                                {
                                    // An empty type is stored as -1. Below, that counts as full
                                    // unavailability for the flags and shows no type text.
                                    Type = Convert.ToInt16(ab);
                                }
                                else
                                {
                                    Type = -1;
                                }

                                break;

                            case 6:
                                Until = s1.Substring(y, zz - y);
                                break;
                        }

                        // Both indexes move one past the ÷ so that the next IndexOf search and the
                        // next Substring start at the following field.
                        y = zz + 1;
                        zz = zz + 1;
                    }//while
                }
            }
            else
            {
                // Profile mode reads the same six values from the arrays. An empty interval
                // becomes 0 here instead of throwing.
                dt_konani_pool = TPP.p_dt_konani_pool[TPP.acrp];
                NePoIn = 0;
                if (TPP.p_NePoIn[TPP.acrp].Length > 0)
                {
                    NePoIn = Convert.ToInt64(TPP.p_NePoIn[TPP.acrp]);
                }

                Description = TPP.p_Description[TPP.acrp];
                From = TPP.p_From[TPP.acrp];
                Until = TPP.p_Until[TPP.acrp];
                if (TPP.p_Type[TPP.acrp].Length > 0)
                {
                    Type = Convert.ToInt16(TPP.p_Type[TPP.acrp]);
                }
                else
                {
                    Type = -1;
                }
            }



            // default(DateTime) is the earliest possible DateTime and stays in place when a string
            // is empty. So with no poll time, the next allowed poll lies in the past and polling
            // is allowed.
            DateTime datum_konani_pool = default(DateTime);
            DateTime datum_nedost_od = default(DateTime);
            DateTime datum_nedost_do = default(DateTime);
            DateTime dt_dnes = System.DateTime.Now;
            long ticks = 0;
            long ticks_od = 0;
            long ticks_do = 0;

            akce_datum(dt_konani_pool, ref datum_konani_pool, ref ticks, ref   TPP);
            if (From.Length > 0)
            {
                akce_datum(From, ref datum_nedost_od, ref ticks_od, ref   TPP);
            }

            if (Until.Length > 0)
            {
                akce_datum(Until, ref datum_nedost_do, ref ticks_do, ref   TPP);
            }

            int y_n = 0;
            int v_n = 0;

            // An unavailability window counts only when both ends parsed to non-zero ticks. v_n
            // records that, so the start and end appear in the form fields; y_n records that the
            // current time lies inside the window, ends included.
            if (ticks_od > 0 & ticks_do > 0)
            {
                v_n = 1;
                if (dt_dnes >= datum_nedost_od & dt_dnes <= datum_nedost_do)
                {
                    y_n = 1;
                    // Type 0 keeps sending allowed and stops polling and downloading. Any other
                    // type, including -1, stops all three. label6 1 sends the notice to label6
                    // with a one-second pause, and the zapis_do_Err argument has no effect on that
                    // path.
                    if (Type == 0)
                    {//částečná nedostupnost - nikam se neodesila, ani nevola pool
                        TPP.run_send = 1;
                        TPP.run_pool = 0;
                        TPP.run_get = 0;
                        zobr_prubeh("Nedostupnost částečná", 1, ref   TPP, 1);
                    }
                    else
                    {//neodesíla, nevola pool
                        TPP.run_send = 0;
                        TPP.run_pool = 0;
                        TPP.run_get = 0;
                        zobr_prubeh("Nedostupnost úplná", 1, ref   TPP, 1);
                    }
                }
            }

            // Outside a window, polling waits until NePoIn seconds after the last poll. With a
            // poll at 10:00:00 and NePoIn 300, a check at 10:02:30 gives run_pool 0 and 150
            // seconds left, while a check after 10:05:00 sets all three flags to 1. Sending and
            // downloading stay allowed either way.
            if (y_n == 0)
            {//je to po nedostupnosti? - Interval for pool request (in seconds): <NePoIn>
                DateTime datum_dnes;
                DateTime datum_konani_pool_nove;
                datum_dnes = System.DateTime.Now;
                datum_konani_pool_nove = datum_konani_pool.AddSeconds(NePoIn);
                if (datum_dnes > datum_konani_pool_nove)
                {
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "aktualizace_klicu_spusteni() 100   aktualni čas je větší než konečný čas blokace volání pool - volání pool je povoleno");
                    //control na TRUE, pro periodu mereni poll nemazat
                    TPP.run_send = 1;
                    TPP.run_pool = 1;
                    TPP.run_get = 1;
                }
                else
                {//control na TRUE, pro periodu mereni poll nemazat
                    TPP.run_send = 1;
                    TPP.run_pool = 0;
                    TPP.run_get = 1;
                    // Whole seconds, truncated. Example: 2.5 s gives 2.
                    long k_rozd = (datum_konani_pool_nove.Ticks -datum_dnes.Ticks ) / TimeSpan.TicksPerSecond;
                    string s = "Do dalšího spuštění zbývá " + k_rozd + " sekund.";
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "aktualizace_klicu_spusteni() 150  interval cekani mezi cykly pool = " + NePoIn.ToString() + "   datetime provedení pool = " + datum_konani_pool.ToString() + " Do dalšího spuštění zbývá " + k_rozd + " sekund.");
                    // The remaining time is shown only when the caller asked for it and no poll
                    // ran in this call.
                    if (hlas_1 == 1) zobr_prubeh(s, 0, ref   TPP, 0);
                }
            }

            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "aktualizace_klicu_spusteni() 160  ");
            // The form fields show the poll time, the window start and end (only when v_n is 1),
            // the description, the type word and the interval. The same values then go to
            // nedostupnost.log.
            TPP.form1_textBox1_text = datum_konani_pool.ToString();
            if (v_n == 0)
            {
                TPP.form1_textBox2_text = "";
            }
            else
            {
                TPP.form1_textBox2_text = datum_nedost_od.ToString();
            }

            if (v_n == 0)
            {
                TPP.form1_textBox5_text = "";
            }
            else
            {
                TPP.form1_textBox5_text = datum_nedost_do.ToString();
            }

            TPP.form1_textBox6_text = Description;
            cekej();
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "aktualizace_klicu_spusteni() 170   Type = " + Type.ToString());

            // Display text for the type: 0 gives the partial word, 1 the full word, and anything
            // else, including -1, gives an empty field.
            if (Type == 0)
            {
                TPP.form1_textBox7_text = "částečná";
            }
            else
            {
                if (Type == 1)
                {
                    TPP.form1_textBox7_text = "úplná";
                }
                else
                {
                    TPP.form1_textBox7_text = "";
                }
            }

            TPP.form1_textBox8_text = NePoIn.ToString(); ;
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "aktualizace_klicu_spusteni() 180  interval cekani mezi cykly pool = " + TPP.form1_textBox8_text);
            // Runs on every call, so nedostupnost.log always reflects the most recent evaluation,
            // even when there is no window.
            zapis_info_od_cu(ref   TPP, "\r\n------------------------------------------------------------------------\r\nNedostupnost - " + TPP.form1_textBox7_text
                + "\r\nOd - " + TPP.form1_textBox2_text + "\r\nDo - " + TPP.form1_textBox5_text + "\r\nPopis - " + TPP.form1_textBox6_text);

            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "aktualizace_klicu_spusteni() 190   ");
            cekej();
            return "";
        }

         

        /// <summary>
        /// Reports popis either in a box or on label6. With rezim_behu 1 and label6 0, it logs to
        /// the error file when zapis_do_Err is 1 and shows a box only in form mode. Any other
        /// combination writes label6 and sleeps for one second on the calling thread, which also
        /// pauses a service pass.
        /// </summary>
        public void zobr_prubeh(string popis, int label6,ref  trida_001_parameters_01   TPP,int zapis_do_Err)
        {
            if (TPP.rezim_behu == 1 && label6 == 0)
            {
                if (zapis_do_Err == 1)
                {
                    zapis_error(ref   TPP, popis,0);
                }
                if ( TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    System.Windows.Forms.MessageBox.Show(popis);
                }
            }
            else
            {
                TPP.form1_label6_text = popis;
                System.Threading.Thread.Sleep(1000);
            }
        }
 
        /// <summary>
        /// Parses a date-time in layout 5: characters 0–3 are the year, 4–5 the month, 6–7 the day,
        /// 9–10 the hour, 11–12 the minute and 13–14 the second, and index 8 is skipped. The result
        /// goes to dt_dt and its ticks to ticks_dt. Shorter or non-numeric text throws, and an
        /// impossible date throws ArgumentOutOfRangeException from the DateTime constructor.
        /// </summary>
        public string akce_datum(string str_dt, ref DateTime dt_dt, ref long ticks_dt,ref  trida_001_parameters_01   TPP)
        {
            string s;
			// An empty string or "0" sets ticks_dt to 0 and leaves dt_dt as it was. Only "0" is
			// reported, because an empty value just means the field is absent.
			if (str_dt.Length == 0) 
			{
				ticks_dt = 0;
			} 
			else if (str_dt == "0") 
			{
				ticks_dt = 0;
				s = "akce_datum() chybný parametr retezec datumu  str_dt = '" + str_dt + "'";
				zapis_error(ref   TPP,s,0);
				if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
				{
					MessageBox.Show(s, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				}
			} 
			else 
			{
            	
            Int32 rok = Convert.ToInt32(str_dt.Substring(0, 4));
            Int32 mesic = Convert.ToInt32(str_dt.Substring(4, 2));
            Int32 den = Convert.ToInt32(str_dt.Substring(6, 2));
            //čas
            Int32 hodina = Convert.ToInt32(str_dt.Substring(9, 2));
            Int32 minuta = Convert.ToInt32(str_dt.Substring(11, 2));
            Int32 sekunda = Convert.ToInt32(str_dt.Substring(13, 2));
            dt_dt = new DateTime(rok, mesic, den, hodina, minuta, sekunda);
            ticks_dt = dt_dt.Ticks;
			}
            return "";
        }

        /// <summary>
        /// Turns a possibly null value into text: null gives "", and anything else gives its
        /// ToString result. For an array such as Unavailability, ToString gives the type name
        /// rather than the items. The return value is always 0.
        /// </summary>
        public int nap_ho(object ho, ref string vrat)
        {

            int r = 0;
            vrat = "";
            if( ho != null)
            {
                vrat = ho.ToString();
            }
            return r;
        }


        /// <summary>
        /// Sends each file matching maska in cesta, provided its envelope names the working
        /// communication ID as participant, and counts the successes. Each file is checked for a
        /// lock and read for its participant identifier from the version 2 or version 3 envelope
        /// layout. It is then passed to send_1, which moves it to the send archive on success. Bad
        /// settings end the call early with an empty result.
        /// </summary>
        public string odesli_obsah_adresare(string cesta, string maska, ref  trida_001_parameters_01   TPP)
        {
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 10  vstup");
            string chyba, s;
            chyba = "";
            // The empty check runs before test_adr_cesty because that method returns an empty path
            // unchanged.
            if (cesta.Length == 0)
            {
                chyba = '\r' + "Nemáte vyplněný adresář zdroj pro odeslání ";
            }

            cesta = test_adr_cesty(cesta);

            s = servis_adr(ref   TPP, cesta);

            // Both problems are reported together in one box, shown only in interactive form mode.
            // The method returns in every case, so nothing is sent.
            if ((chyba.Length > 0) | (s.Length > 0))
            {
                if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                {
                    s = "10 odesli_obsah_adresare " + '\r' + chyba + "  " + s;
                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(s, "POZOR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                }

                return "";
            }//((chyba.Length > 0) | (s.Length > 0))

            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 30  ");

            int pocet_px = 0;
            TPP.form1_progressBar1_Value = 0;

            cekej();
            int e = 0;
            int p = 0;
           
           

            DirectoryInfo di = new DirectoryInfo(cesta);
            // GetFiles matches the mask against file names, and p counts the matches for the
            // percentage below.
            FileInfo[] info = di.GetFiles(maska);
            p = 0;
            foreach (FileInfo f in info)
            {
                p = p + 1;
            }
            if (p > 0)
            {
            foreach (FileInfo f in info)
            {
                    
                    

                e = e + 1;
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 50  c = " + e.ToString());
                
                // Progress is by count: file 2 of 8 gives 2/8*100 = 25.
                int procento = (int)(((double)e) / p * 100);
                if (procento > 0 && procento <= 100)
                {

                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 60_a   ");
                    TPP.form1_progressBar1_Value = procento;
                    cekej();
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 60_b   ");
                    TPP.form1_label5_text = "Odesílám soubor " + cesta + f.Name;
                    cekej();
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 60_c   ");
                    string cjs1 = cesta + f.Name;
                    string textBox1_text;
                    textBox1_text = "";
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 60_c_1  cjs1 = " + cjs1);
                    string hodnota3;
                    // The version 2 layout is tried first. An empty result, from a missing node or
                    // attribute, falls back to the version 3 layout.
                    hodnota3 = vrat_hodnotu_z_xml(cjs1, "EcrObalka//Ucastnici/Ucastnik", "Identifikator", ref textBox1_text, ref   TPP);
                    if (hodnota3.Length == 0)
                    {
                        hodnota3 = vrat_hodnotu_z_xml(cjs1, "EcrEnvelope//Participants/Participant", "Identification", ref textBox1_text, ref   TPP);
                    }
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 60_d   ");
                    // Sending needs no lock error and an identifier equal to the working
                    // komunikacni_povoleni. Both nacti_parametry and napln_promenne_z_pole store
                    // that value trimmed, so the identifier must match without surrounding spaces.
                    if ((textBox1_text.Length == 0) & (TPP.komunikacni_povoleni == hodnota3))
                    {

                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 62   ");

                        int pocet_chyb = 0;
                        string textBox2_text14 = "";
                        // zobr_wait 0 keeps send_1 silent on success. pocet_chyb and
                        // textBox2_text14 carry its outcome, because its return value stays empty
                        // when an exception was caught inside it.
                        send_1(cjs1, 0, ref pocet_chyb, ref textBox2_text14, ref  TPP);
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 70   ");
                        if (pocet_chyb == 0)
                        {
                            pocet_px = pocet_px + 1;
                        }

                        if (textBox2_text14.Length > 0)
                        {
                            string s2 = " Funkce odesli_obsah_adresare() Došlo k chybě " + CrLf + textBox2_text14;
                            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 80   " + s2);
                            zapis_error(ref   TPP, s2,0);
                            TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                            cekej();
                            if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                            {
                                MessageBox.Show(s2, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }
                        else
                        {
                            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 90   Byl odesán soubor " + cesta + f.Name);
                            zapis_do_logu(ref   TPP, "Byl odesán soubor " + cesta + f.Name);
                        }
                    }//((textBox1_text.Length == 0) & (p_komunikacni_povoleni == hodnota3))
                    else
                    {
                        if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 90a   Byl odesán soubor " + cesta + f.Name);
                        // A mismatch is reported only when rezim_behu is 1. It reaches the error
                        // file only when no identifier was found at all, and the file stays in the
                        // folder for the next pass.
                        if (TPP.rezim_behu == 1)
                        {
                            s = "odesli_obsah_adresare()" + CrLf + "soubor " + cjs1 + CrLf
                                    + " Identifikator = " + hodnota3 + " " + CrLf + "nespadá do komunikačního povolení "
                                    + TPP.komunikacni_povoleni;
                            if (hodnota3.Length == 0)
                            {
                                zapis_error(ref   TPP, s,0);
                                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                            }

                            if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                            {
                                MessageBox.Show(s, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }
                    }//((textBox1_text.Length == 0) & (p_komunikacni_povoleni == hodnota3))
                }
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 100   ");
                // This summary, its log entry and the one-second pause sit inside the loop. They
                // repeat after every file, so a folder of n files takes at least n seconds.
                TPP.form1_label5_text = "Bylo odesláno " + pocet_px.ToString().Trim() + " souborů z " + p.ToString().Trim();
                zapis_do_logu(ref   TPP, TPP.form1_label5_text);
                System.Threading.Thread.Sleep(1000);
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 110   ");

                }
                
            }//p>0
            else
            {
                TPP.form1_progressBar1_Value = 0;
                TPP.form1_label5_text = "";
                cekej();
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 200   Adresář [" + cesta + "]  pro odeslání je prázdný...   ");
                zobr_prubeh("Adresář [" + cesta + "]  pro odeslání je prázdný...   ", 0, ref   TPP, 0);
            }//p>0
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "odesli_obsah_adresare() 300   ");
            return "";
        }

        //————————————————————————————————————————————————

        public string vloz_soubory_adresare_do_obalky(string maska, ref  trida_001_parameters_01   TPP)
        {
            // Wraps each matching file in the profile's pre-send folder into an envelope written
            // to the profile's send folder, then moves the source into the pre-send archive. The
            // method needs the pre-send folder and the declarant abbreviation. Each failure is
            // logged and shown in interactive form mode, and the method then returns an empty
            // string.
            string cesta = TPP.p_adresar_pred_send[TPP.acrp];
            string err01;
            string zk_dekl = TPP.p_zkratka_deklaranta[TPP.acrp].Trim();
            if (cesta.Length == 0)
            {
                err01 = CrLf + "10 vloz_soubory_adresare_do_obalky " + CrLf + "Nemáte vyplněný parametr adresář zdroj souboru pro vlozeni do obalky ";
                zapis_error(ref   TPP, err01,0);
                if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                {
                    MessageBox.Show(err01, "POZOR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                return "";
            }

            if (zk_dekl.Length == 0)
            {
                err01 = CrLf + "10 vloz_soubory_adresare_do_obalky " + CrLf + "Není vyplněna zkratka deklaranta";
                zapis_error(ref   TPP, err01,0);
                if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                {
                    MessageBox.Show(err01, "POZOR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                return "";
            }

            cesta = test_adr_cesty(cesta);
            int pocet_px = 0;
            TPP.form1_progressBar1_Value = 0;

            // Files are listed once, before any wrapping. Envelopes written to the send folder
            // therefore never come back into this loop, even when both folders are the same.
            DirectoryInfo di = new DirectoryInfo(cesta);
            FileInfo[] info = di.GetFiles(maska);
            int p = 0;
            foreach (FileInfo f in info)
            {
                p = p + 1;
            }
            if (p > 0)
            {
                int e = 0;
                foreach (FileInfo f in info)
                {
                    e = e + 1;
                    int procento = (int)(((double)e) / p * 100);
                    TPP.form1_progressBar1_Value = procento;
                    TPP.form1_label5_text = "Vkládám soubor " + cesta + f.Name + " do obalky";

                    string cjs1 = cesta + f.Name;
                    string chyba01=""; 
                    string hl_element;
                    string h01;
                    string h02;
                    string poz01;
                    string aosd01;
                    string aosd02;
                    chyba01 = "";
                    hl_element = "";
                    h01 = "";
                    h02 = "";
                    poz01 = "";
                    aosd01 = "";
                    aosd02 = "";

                    // vrat_element_001 puts the root element name in hl_element and fills h01,
                    // h02, poz01, aosd01 and aosd02 from the H and AOSD children. chyba01 is
                    // non-empty only when the file is locked.
                    vrat_element_001(cjs1, ref hl_element, ref h01, ref h02, ref  poz01,
                    ref  aosd01, ref  aosd02, ref chyba01, ref   TPP);







                    // A file is wrapped only if its root element was read and its name starts with
                    // the abbreviation, ignoring case. For example, the abbreviation ab accepts
                    // AB_123.xml but not X_AB.xml.
                    if ((chyba01.Length == 0) & (f.Name.ToUpper().StartsWith(zk_dekl.ToUpper())))
                    {
                        string vst01 = System.IO.File.ReadAllText(cjs1, Encoding.Default);
                        // Adds xmlns="" after each occurrence of the root element's opening name,
                        // so the root is declared with an empty default namespace. The edited copy
                        // goes to obalka_b.xml in p_adresar_temp, which is concatenated without a
                        // separator and so must end with a backslash.
                        string vst01_b = vst01.Replace("" + "<" + hl_element, "" + "<" + hl_element + " xmlns=" + CrLf + '"' + '"' + " ");
                        string cjs_obalka_b = TPP.p_adresar_temp + "obalka_b.xml";
                        System.IO.File.WriteAllText(cjs_obalka_b, vst01_b, Encoding.Default);
                        string chyba03 = "";
                        // The envelope keeps the source file name, so it lands in the send folder
                        // under the same name as the file it wraps.
                        string vyst_adr = test_adr_cesty(TPP.p_aresar_pro_odeslani[TPP.acrp]) + f.Name;
                        string zaloha_adr = test_adr_cesty(TPP.p_adresar_pred_send_arch[TPP.acrp]) + f.Name;
                        string temp_adr = TPP.p_adresar_temp;
                        string source_path = cjs_obalka_b;
                        string vys_1 = vyst_adr;
                        string arg_claimed_crypt = TPP.p_cjs_uzivatelsky_podpis[TPP.acrp];
                        string arg_claimed_pass = TPP.p_heslo_uzivatelsky_podpis[TPP.acrp];
                        string arg_commercial_cert = TPP.p_cjs_celni_verejny_podpis[TPP.acrp];
                        string body_prvnich2prvku;
                        string body_3prvek;
                        body_prvnich2prvku = "";
                        body_3prvek = "";

                        bool body_sign = true;
                        string arg_comminication_id;
                        int arg_obalka;
                        string arg_domena;

                        arg_comminication_id = TPP.p_komunikacni_povoleni[TPP.acrp];
                        arg_obalka = 2;
                        arg_domena = "";
                        // The envelope domain comes from the domain list, looked up by root
                        // element name. When no line matches, it keeps the exclamation-mark value
                        // set by vrat_domenu_z_elementu.
                        vrat_domenu_z_elementu(ref TPP, hl_element, ref arg_domena);
                        string arg_ecl01_1 = "Celsa Win";
                        string arg_ecl01_2 = "20.1";
                        string arg_ecl01_3 = "";
                        // A non-empty return from ko2.vytvor_obalku_3 counts as failure. The
                        // temporary copy is deleted once the call returns.
                        chyba03 = ko2.vytvor_obalku_3( ref  temp_adr, source_path, vys_1,
                        arg_claimed_crypt, arg_claimed_pass, arg_commercial_cert, ref body_prvnich2prvku, ref body_3prvek,
                        body_sign, arg_comminication_id, arg_obalka, arg_domena, arg_ecl01_1, arg_ecl01_2, arg_ecl01_3);
                        System.IO.File.Delete(cjs_obalka_b);
                        if (chyba03.Length == 0)
                        {
                            string in_retxt = "";
                            // del_zdroj 1 moves the original into the pre-send archive, so it is
                            // not wrapped again on the next pass. A failed wrap leaves it in place
                            // for a retry.
                            kopiruj_soubor(cjs1, zaloha_adr, 1, ref   in_retxt);
                        }


                        if (chyba03.Length > 0)
                        {
                            string s2 = " Funkce  vloz_soubory_adresare_do_obalky() Došlo k chybě " + CrLf + chyba03;
                            zapis_error(ref   TPP, s2,0);
                            TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                            if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                            {
                                MessageBox.Show(s2, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }
                        else
                        {
                            pocet_px = pocet_px + 1;
                            zapis_do_logu(ref   TPP, "Byl vložen soubor " + cesta + f.Name + " do obálky");
                        }
                    }//if ((chyba01.Length == 0) & (f.Name.ToUpper().StartsWith(zk_dekl.ToUpper())))
                    else
                    {
                        if (TPP.rezim_behu == 1)
                        {
                            string s = "vloz_soubory_adresare_do_obalky()" + CrLf + "soubor " + cjs1 + CrLf
                                    + " H02 = " + h02 + CrLf + "Zkratka deklaranta = " + zk_dekl.ToUpper() + CrLf + "( zkratka deklaranta se nerovná z leva názvu souboru) "
                                    + " " + CrLf + "nespadá do komunikačního povolení "
                                    + TPP.komunikacni_povoleni;
                            if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                            {
                                MessageBox.Show(s, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }

                    }//
                    // As in odesli_obsah_adresare, this summary and its one-second pause repeat
                    // after every file.
                    TPP.form1_label5_text = "Bylo vloženo do obálky " + pocet_px.ToString().Trim() + " souborů z " + p.ToString().Trim();
                    zapis_do_logu(ref   TPP, TPP.form1_label5_text);
                    System.Threading.Thread.Sleep(1000);
                }
            }//p>0
            else
            {
                TPP.form1_progressBar1_Value = 0;
                TPP.form1_label5_text = "";
                cekej();
                zobr_prubeh("Adresář [" + cesta + "]  pro vložení souborů do obálky je prázdný...   ", 0, ref   TPP, 0);
            }//p>0
              
            return "";
        }

        /// <summary>
        /// Sends one envelope file through the hub's Send operation with the working credentials.
        /// It accepts only files that exist, that can be opened for writing, and whose envelope
        /// code from ko2.vrat_cislo_obalky is 3. Each rejection adds one to pocetchyb, appends its
        /// text to error_text and returns it. On success the file is copied into the send archive
        /// and deleted from its folder.
        /// </summary>
        public string send_1(string cjs_1, int zobr_wait, ref int pocetchyb,
        ref string error_text,ref  trida_001_parameters_01   TPP)
        {
            //send kouká na aktualni hodnoty v parametru - pouze pool ma vliv na mozne odeslani
            //pouze pool vyhodnonuje dobu nedostupnosti CU
            bool exs_1 = File.Exists("c:\\stop.txt");
            if (exs_1)
            {
                System.Windows.Forms.MessageBox.Show("send_1  vstup cekam na odpojeni site ");
            }
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "send_1() 10  vstup");
            string cjs_2;
            cjs_2 = "";
            string komunikacni_povoleni, heslo_kom_povoleni, nazev_klienta, verze_klienta;
            // These are the working fields, so the caller must have loaded the right profile
            // first; the profile arrays are used here only for the display flag.
            komunikacni_povoleni = TPP.komunikacni_povoleni.Trim();
            heslo_kom_povoleni = TPP.heslo_kom_povoleni.Trim();
            nazev_klienta = TPP.nazev_klienta;
            verze_klienta = TPP.verze_klienta;
            pocetchyb = 0;
            try
            {
                if (File.Exists(cjs_1) == false)
                {
                    cjs_2 = "Soubor " + cjs_1 + " k odeslání nebyl nalezen";
                    error_text = error_text + CrLf + cjs_2;
                    pocetchyb = pocetchyb + 1;
                    if (zobr_wait == 1 && TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(cjs_2);
                    }
                    return cjs_2;
                }

                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "send_1() 20  ");
                // A file that is still open in another process is skipped and counted as an error.
                // It stays in the folder and is tried again on the next pass.
                if (test_lock_file(cjs_1) == 0)
                {
                    cjs_2 = "Soubor " + cjs_1 + " byl v okamžiku pokusu odesilání send_1(), používán jiným procesem. Asi byl právě tvořen celsou";
                    error_text = error_text + CrLf + cjs_2;
                    pocetchyb = pocetchyb + 1;
                    if (zobr_wait == 1 && TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(cjs_2);
                    }
                    return cjs_2;
                }

                int kod_obalky;
                kod_obalky = ko2.vrat_cislo_obalky(cjs_1);
                if (kod_obalky != 3)
                {//odesilani je jen pro obalku 3
                    if (kod_obalky == 2)
                    {
                        cjs_2 = "Odesílalaný soubor " + CrLf + cjs_1 + CrLf + " Nelze odeslat, je ve formátu obálky 2 ";
                    }
                    else
                    {
                        cjs_2 = "Odesílalaný soubor " + CrLf + cjs_1 + CrLf + " Nelze odeslat, není ve formátu obálky 3." + CrLf + " Nejspíše chybí element <EcrEnvelope> ";
                    }
                    error_text = error_text + CrLf + cjs_2;
                    pocetchyb = pocetchyb + 1;
                    return cjs_2;
                }

                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "send_1() 30  vstup");
                // PreserveWhitespace keeps whitespace nodes, so the envelope, including any signed
                // content, is sent with its original spacing.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.Load(cjs_1);
                if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "send_1() 40  vstup");
                CominHubClient client = vytvor_clienta(ref TPP);


                // The loaded root element is sent as the envelope itself. The file on disk is not
                // touched until the response says the send worked.
                Response response = client.ProcessSend(new Send()
                {
                    Authorization = new Send_Authorization()
                    {

                        CommunicationID = komunikacni_povoleni,
                        Password = heslo_kom_povoleni
                    },
                    ClientApplication = new Send_ClientApplication()
                    {

                        Identification = nazev_klienta,
                        Version = verze_klienta,
                        Language = Send_ClientApplication_Language.CS,
                        LanguageSpecified = true
                    },
                    EcrEnvelope = xmlDoc.DocumentElement
                });

                // With the profile flag set to 2 in interactive form mode, the same request is
                // serialised to send_1_01.xml in the temp folder, shown by its path, and deleted
                // once the box is closed. This dump happens after the request has already been
                // sent.
                if (TPP.p_zobrazovat_cesty_souboru[TPP.acrp] == 2)
                {
                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        Send k2 = new Send()
                        {
                            Authorization = new Send_Authorization()
                            {

                                CommunicationID = komunikacni_povoleni,
                                Password = heslo_kom_povoleni
                            },
                            ClientApplication = new Send_ClientApplication()
                            {

                                Identification = nazev_klienta,
                                Version = verze_klienta,
                                Language = Send_ClientApplication_Language.CS,
                                LanguageSpecified = true
                            },
                            EcrEnvelope = xmlDoc.DocumentElement
                        };

                        string s999 = cesta_jmeno_souboru_2(ref   TPP, "send_1_01.xml");
                        System.Xml.Serialization.XmlSerializer writer =
                        new System.Xml.Serialization.XmlSerializer(typeof(Send));
                        StreamWriter stream_20 = new StreamWriter(s999);
                        writer.Serialize(stream_20, k2);
                        stream_20.Close();
                        string ss_20 = "send_1() " + CrLf
                            + CrLf + " XML soubor před odesláním =[" + s999 + "]"
                            + CrLf + CrLf + "Po ukončení této hlášky bude vymazán z místa uložení.";
                        zapis_do_logu(ref   TPP, ss_20);
                        MessageBox.Show(ss_20, "Informace", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        File.Delete(s999);
                    }
                }

                // Reading OperationSuccessfull is wrapped so that a null response closes the
                // client and is logged instead of escaping at this point.
                bool ok_send_1 = false;
                try
                {

                    ok_send_1 = response.OperationSuccessfull;
                }
                catch (Exception z)
                {
                    ok_send_1 = false;
                    client.Close();
                    cjs_2 = "send_1() došlo k chybě  response ..." +  z.Message 
                    + "\r\nHelpLink ... " + z.HelpLink + "\r\nInnerException ... " + z.InnerException + "\r\nSource ... " + z.Source 
                    + "\r\nStackTrace ... " + z.StackTrace + "\r\nTargetSite ... " + z.TargetSite.ToString();
                    
                    zapis_error(ref   TPP, cjs_2,0);
                    TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(cjs_2, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }

                if (ok_send_1)
                {
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "send_1() 60  ");
                    string cesta, jm, ext1, soub_bez_pripony, cjs_c;
                    ext1 = Path.GetExtension(cjs_1);
                    jm = Path.GetFileName(cjs_1);
                    soub_bez_pripony = Path.GetFileNameWithoutExtension(cjs_1);
                    cesta = System.IO.Path.GetDirectoryName(cjs_1);
                    cjs_c = test_adr_cesty(TPP.aresar_pro_archiv_send) + jm;
                    // An existing archive file of the same name is deleted first, because
                    // File.Copy without overwrite throws when the target exists. The source is
                    // removed only after the copy has succeeded.
                    if (File.Exists(cjs_c))
                    {//nelze pouzit Move
                       //uz existuje - vymaz puvodni
                        File.Delete(cjs_c);
                    }

                    File.Copy(cjs_1, cjs_c);
                    File.Delete(cjs_1);
                    if (zobr_wait == 1 && TPP.kod_rez_form_sluz == 2)
                    {
                        MessageBox.Show("Soubor   " + cjs_1 + "  byl odeslan  OK ");
                    }
                }
                else
                {
                    if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "send_1() 70  err ");
                    string err_num1, err_text1;
                    // The hub's error code and description become the error text that is appended
                    // to error_text and returned.
                    err_num1 = response.Error.Code.ToString();

                    err_text1 = response.Error.Description;
                    cjs_2 = "Chyba  cislo " + err_num1 + CrLf + err_text1;
                    error_text = error_text + CrLf + cjs_2;
                    pocetchyb = pocetchyb + 1;
                    if (zobr_wait == 1 && TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(cjs_2);
                    }
                }
            }//try
            catch (Exception e)
            {
                // An unexpected exception only adds to error_text and pocetchyb. cjs_2, the return
                // value, keeps whatever it held when the exception was thrown.
                error_text = error_text + CrLf + e.Message 
                 + "\r\nHelpLink ... " + e.HelpLink + "\r\nInnerException ... " + e.InnerException + "\r\nSource ... " 
                 + e.Source + "\r\nStackTrace ... " + e.StackTrace + "\r\nTargetSite ... " + e.TargetSite.ToString();
                 
                pocetchyb = pocetchyb + 1;
            }
            if (TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "send_1() 100  konec");
            return (cjs_2);
        }
        /// <summary>
        /// Returns 1 when the file can be opened for writing and closed again, and 0 when opening
        /// throws, for example because another process holds it open.
        /// </summary>
        public int test_lock_file(string fileName)
        {
            int r = 0;
            try
            {
                FileStream fs = File.OpenWrite(fileName);
                fs.Close();
                r = 1;
                // File exists and isn't opened by another process
            }
            catch (Exception)
            {
                // file doesn’t exists or opened by another process
                r = 0;
            }
            return (r);
        } 
        
        /// <summary>
        /// Builds a hub client. kod_typu 1 selects the configuration named Testovaci with the test
        /// URL, and any other value selects Provozni with the production URL. Each caller creates
        /// its own client for each request.
        /// </summary>
        public CominHubClient vytvor_clienta(ref trida_001_parameters_01   TPP)
        {
            string env;
            string url;
            url = TPP.provozni_url;
            env = "Provozni";
            if (TPP.kod_typu == 1)
            {
                env = "Testovaci";
                url = TPP.testovaci_url;
            }

            CominHubClient client = new CominHubClient(env, url);
            return (client);
        }

        
        /// <summary>
        /// Downloads one listed message with an ADM001 request and saves the returned envelope to
        /// POP[3]. The request is written to get_01.xml in the temp folder, signed into get_02.xml
        /// with the certificate file POP[1] and password POP[2], and wrapped into get_03.xml with
        /// the header values in PEO. The wrapped file is loaded and all three files are deleted
        /// before the Get call. Returns an empty string on success, otherwise the error text.
        /// </summary>
        public string pozadavek_get_1(string[] POP,
           string[] PIB,string[] PGZ,string[] PEO,
            int kod_message, ref  trida_001_parameters_01   TPP)
        {
            bool exs_1 = File.Exists("c:\\stop.txt");
            if (exs_1)
            {
                System.Windows.Forms.MessageBox.Show("pozadavek_get_1   vstup cekam na odpojeni site ");
            }
            string s;
            s = "";
            // cesta_jmeno_souboru_2 deletes any leftover file of each name, so a stale file from
            // an earlier failed run cannot be sent.
            string t_soubor_request = cesta_jmeno_souboru_2(ref   TPP, "get_01.xml");
            string soub_vytvoreny_podpisem = cesta_jmeno_souboru_2(ref   TPP, "get_02.xml");
            string vz_soub = cesta_jmeno_souboru_2(ref   TPP, "get_03.xml");
            // Without the certificate file, no request can be signed, so the method stops before
            // any file is written.
            if (File.Exists(POP[1]) == false)
            {
                string s2;
                s2 = "Modul pozadavek_get_1() soubor certifikátu {" + POP[1] + "] nebyl nalezen ";

                s = s2;

                zapis_error(ref   TPP, s2,0);
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    MessageBox.Show(s2, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

                return (s);
            }
            try
            {
                vytvoreni_get_zpravy_1(t_soubor_request, PGZ, 1);
                // Loading the certificate with a wrong password throws, and the outer catch turns
                // that into the returned error text.
                X509Certificate2 cert = new X509Certificate2(POP[1], POP[2]);
                int hash_alg = 2;
                string s6;
                s6=kom_ob_3.citron1.SignXmlFile_6(t_soubor_request, soub_vytvoreny_podpisem, cert, hash_alg);
                vlozeni_do_obalky_1(soub_vytvoreny_podpisem, vz_soub, PEO);
                if (TPP.p_zobrazovat_cesty_souboru[TPP.acrp] == 2)
                {
                    string s25 = "pozadavek_get_1() " + CrLf + CrLf + "Základní XML soubor =[" + t_soubor_request
                    + "]" + CrLf + CrLf + "Podepsaný XML soubor =[" + soub_vytvoreny_podpisem + "]" + CrLf + CrLf + "Vložený XML soubor do obalky =[" + vz_soub + "]";
                    zapis_do_logu(ref   TPP, s25);
                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(s25, "Informace", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.PreserveWhitespace = true;

                // The wrapped request is read into memory before the temporary files are deleted,
                // so the Get call does not depend on them.
                xmlDoc.Load(vz_soub);
                File.Delete(t_soubor_request);
                File.Delete(soub_vytvoreny_podpisem);
                File.Delete(vz_soub);

                CominHubClient client = vytvor_clienta(ref TPP);

                Get get10 = new Get()
                {
                    Authorization = new Get_Authorization()
                    {

                        CommunicationID = PIB[1],
                        Password = PIB[2]
                    },
                    ClientApplication = new Get_ClientApplication()
                    {

                        Identification = PIB[3],
                        Version = PIB[4],
                        Language = Get_ClientApplication_Language.CS,
                        LanguageSpecified = true
                    },
                    EcrEnvelope = xmlDoc.DocumentElement
                };

                Response response = client.ProcessGet(get10);

                bool ok_01 = false;
                // A response with neither envelope element counts as a hub error, and its Error
                // code and description are reported. When an envelope is present, the version 3
                // one is preferred and saved as the message file.
                if (response.EcrObalka == null && response.EcrEnvelope == null)
                {
                    string s22 = "Při komunikaci s Celní správou došlo k chybě  " + CrLf + "Modul pozadavek_get_1()" + CrLf
                        + "číslo chyby: " + response.Error.Code.ToString() + CrLf + "Popis " + response.Error.Description;
                    zapis_error(ref   TPP, s22,0);
                    TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                    cekej();
                    if (kod_message == 1 && TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(s22, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                    s = s22;
                }
                else
                {
                    try
                    {
                        XmlDocument xmlDoc_src = null;
                        if (response.EcrEnvelope != null)
                        {
                            xmlDoc_src = new XmlDocument();
                            xmlDoc_src.PreserveWhitespace = true;
                            // XmlNodeReader copies the returned element into a new document, so it
                            // can be saved to its own file with its whitespace.
                            XmlNodeReader nodeReader = new XmlNodeReader(response.EcrEnvelope);
                            xmlDoc_src.Load(nodeReader);
                        }
                        else
                        {
                            xmlDoc_src = new XmlDocument();
                            xmlDoc_src.PreserveWhitespace = true;
                            XmlNodeReader nodeReader = new XmlNodeReader(response.EcrObalka);
                            xmlDoc_src.Load(nodeReader);
                        }

                        // Save overwrites POP[3], which is the receive folder path plus the
                        // message GUID, and pozadavek_Confirm_2 hashes this file afterwards.
                        xmlDoc_src.Save(POP[3]);
                        ok_01 = true;
                    }//try
                    catch (Exception e)
                    {
                        ok_01 = false;
                        s = "pozadavek_get_1() 200 došlo k chybě  response ..." + e.Message
                        + "\r\nHelpLink ... " + e.HelpLink + "\r\nInnerException ... " + e.InnerException + "\r\nSource ... " 
                        + e.Source + "\r\nStackTrace ... " + e.StackTrace + "\r\nTargetSite ... " + e.TargetSite.ToString();
                        zapis_error(ref   TPP, s,0);
                        TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                        if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                        {
                            MessageBox.Show(s, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }//catch

                    if (ok_01)
                    {
                        if (kod_message == 1 && TPP.kod_rez_form_sluz == 2)
                        {//form
                            MessageBox.Show("OK  byl vytvořen soubor " + POP[3]);
                        }//form
                    }
                    else
                    {
                        string err_num1, er1;
                        err_num1 = response.Error.Code.ToString();
                        er1 = response.Error.Description;
                        s = err_num1 + CrLf + er1;
                        zapis_error(ref   TPP, s,0);
                        TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                        if (kod_message == 1 && TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                        {
                            MessageBox.Show("Chyba  číslo " + err_num1 + CrLf + er1, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                        }
                    }
                }
            }//try
            catch (Exception ex)
            {
                // Any failure while building, signing or sending the request ends here. The
                // temporary files may then remain until cesta_jmeno_souboru_2 clears them on the
                // next call.
                string s21 = "V průběhu stahování zprávy (pozadavek_get_1()) 300  soubor {" + vz_soub + "] došlo k chybě  : " + ex.Message;
                s = s21;
                zapis_error(ref   TPP, s21,0);
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                cekej();
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    MessageBox.Show(s21, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }//catch

            return (s);
        }


        /// <summary>
        /// Makes a unique temporary path ending in .xml. GetTempFileName creates an empty .tmp
        /// file, which is deleted so that only the name is kept. Every ".tmp" in the path is
        /// replaced, not just the extension.
        /// </summary>
        public string cesta_jmeno_souboru_old()
        {
            string main_folder = System.IO.Path.GetTempFileName();
            System.IO.File.Delete(main_folder);
            String cjs_1 = main_folder.Replace(".tmp", ".xml");
            return (cjs_1);
        }


        /// <summary>
        /// Builds the path p_adresar_temp plus jm_pr and deletes any file at that path. File.Delete
        /// does nothing when the file is missing, so the caller always starts with a free name. Two
        /// calls with the same jm_pr return the same path.
        /// </summary>
        public string cesta_jmeno_souboru_2(ref  trida_001_parameters_01   TPP,string jm_pr)
        {
            String cjs_1 = test_adr_cesty(TPP.p_adresar_temp) + jm_pr;
            System.IO.File.Delete(cjs_1);
            return (cjs_1);
        }
        /// <summary>
        /// Writes a bare admin request as text, with no XML declaration. k_akce 1 builds ADM001;
        /// k_akce 2 builds ADM002 with HashValue from PGZ[9] and HashType SHA-256. GUID and Domain
        /// are always present, while Type, MainID and SecondaryID appear only when non-empty. For
        /// example, GUID g and Domain d give &lt;ADM001
        /// xmlns=""&gt;&lt;Message&gt;&lt;GUID&gt;g&lt;/GUID&gt;&lt;Domain&gt;d&lt;/Domain&gt;&lt;/Message&gt;&lt;/ADM001&gt;.
        /// Values are inserted unescaped, so they must not contain &amp; or &lt;. Always returns 0.
        /// </summary>
        public int vytvoreni_get_zpravy_1(string cjs_1, string[] PGZ, int k_akce)
        {//akce 1 ADM001 a 2 ADM002
            string cj = "";
            string rad = "";
            string akk4 = "";
            switch (k_akce)
            {
                case 1: akk4 = "ADM001";
                    break;
                case 2: akk4 = "ADM002";
                    break;
            }
            cj = cj + '<' + akk4 + " xmlns=" + '"' + '"' + ">";
            cj = cj + '<' + "Message>";
            cj = cj + '<' + "GUID>" + PGZ[1] + "</GUID>";
            cj = cj + '<' + "Domain>" + PGZ[2] + "</Domain>";

            if (PGZ[3].Length > 0)
            {
                cj = cj + '<' + "Type>" + PGZ[3] + "</Type>";
            }
            if (PGZ[4].Length > 0)
            {
                cj = cj + '<' + "MainID>" + PGZ[4] + "</MainID>";
            }
            if (PGZ[5].Length > 0)
            {
                cj = cj + '<' + "SecondaryID>" + PGZ[5] + "</SecondaryID>";
            }
            // Only the acknowledgement carries the hash, which lets the hub tie the Confirm to the
            // exact file content that was saved.
            if (k_akce == 2)
            {
                cj = cj + '<' + "HashValue>" + PGZ[9] + "</HashValue>";
                cj = cj + '<' + "HashType>" + "SHA-256" + "</HashType>";
            }
            cj = cj + '<' + "/Message>";
            cj = cj + rad + '<' + "/" + akk4 + ">";
            File.WriteAllText(cjs_1, cj, Encoding.Default);
            return (0);
        }

        /// <summary>
        /// Signs FileName with an enveloped XML signature over the whole document and writes it to
        /// SignedFileName. hash_alg 2 selects RSA-SHA256 with a SHA-256 digest, and other values
        /// keep the SignedXml defaults. The certificate is embedded in KeyInfo. Returns an empty
        /// string on success, or the error text, which is also appended to err_a.txt in the current
        /// directory and to the error file.
        /// </summary>
        public string SignXmlFile_6(string FileName, string SignedFileName, X509Certificate2 cert, int hash_alg,ref  trida_001_parameters_01   TPP)
        {
            string s66 = "";

            try
            {
                if (null == FileName) throw new System.ArgumentNullException("FileName");
                if (null == SignedFileName) throw new System.ArgumentNullException("SignedFileName");
                if (null == cert) throw new System.ArgumentNullException("cert");

                // Create a new XML document.
                XmlDocument Doc = new XmlDocument();
                // Whitespace is dropped on load, so the signature covers the compact form that is
                // later written out.
                Doc.PreserveWhitespace = false;

                // Read the file

                XmlTextReader ctecka = new XmlTextReader(FileName);
                Doc.Load(ctecka);
                ctecka.Close();

                // Create a SignedXml object.
                SignedXml signedXml = new SignedXml(Doc);

                // Add the key to the SignedXml document.
                signedXml.SigningKey = cert.PrivateKey;


                // Set SignatureMethod
                if (hash_alg == 2)
                {
                    signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                }

                // Create a reference to be signed.
                Reference reference = new Reference();
                // An empty reference URI points at the whole document. Together with the enveloped
                // transform, the signature covers everything except the Signature element itself.
                reference.Uri = "";


                // Set Hash method
                if (hash_alg == 2)
                {
                    reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
                }

                // Add an enveloped transformation to the reference.
                XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                reference.AddTransform(env);


                // Add the reference to the SignedXml object.
                signedXml.AddReference(reference);

                // Create a new KeyInfo object.
                KeyInfo keyInfo = new KeyInfo();


                // Load the certificate into a KeyInfoX509Data object
                // and add it to the KeyInfo object.
                keyInfo.AddClause(new KeyInfoX509Data(cert));

                // Add the KeyInfo object to the SignedXml object.
                signedXml.KeyInfo = keyInfo;


                // Compute the signature.
                signedXml.ComputeSignature();

                // Get the XML representation of the signature and save
                // it to an XmlElement object.
                XmlElement xmlDigitalSignature = signedXml.GetXml();

                // Append the element to the XML document.
                Doc.DocumentElement.AppendChild(Doc.ImportNode(xmlDigitalSignature, true));

                // Removing the XML declaration lets the signed text be pasted inside another
                // element, as vlozeni_do_obalky_1 does with its input.
                if (Doc.FirstChild is XmlDeclaration)
                {
                    Doc.RemoveChild(Doc.FirstChild);
                }

                //save document with signature using UTF-8 witout BOM encoding
                XmlTextWriter xmltw = new XmlTextWriter(SignedFileName, new UTF8Encoding(false));
                Doc.WriteTo(xmltw);
                xmltw.Close();

            }
            catch (Exception e)
            {
                s66 = "V průběhu podepisování zprávy došlo k chybě  : " + e.Message;
                System.IO.File.AppendAllText("err_a.txt", s66, Encoding.Default);
                zapis_error(ref   TPP, s66,0);
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    System.Windows.Forms.MessageBox.Show(s66, "Enveloper.NET - Chyba podpisu", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
            return (s66);
        }

        /// <summary>
        /// Writes cjs_2 as a version 3 envelope whose Data element contains the text of cjs_1
        /// unchanged. The Header gets Domain from PEO[1] and EnvelopeGuid from PEO[3].
        /// MessageMetadata gets Type from 4, plus PrimaryID from 12 and SecondaryID from 5 only
        /// when they are non-empty. The single Participant gets 6 to 11. Always returns 0.
        /// </summary>
        public int vlozeni_do_obalky_1(string cjs_1, string cjs_2, string[] PEO)
        {
            int ret_1;

            ret_1 = 0;
            string cj;

            cj = "";

            cj = "<EcrEnvelope xmlns=" + '"' + "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0" + '"' + " " + ">";
            cj = cj + "<Header";
            cj = cj + " Domain=" + '"' + PEO[1] + '"' + "" + " EnvelopeGuid=" + '"' + PEO[3] + '"' + "/>";
            string s3, s5;
            s3 = "";
            s5 = "";
            if (PEO[12].Length > 0)
            {
                s3 = ' ' + "PrimaryID" + "=" + '"' + PEO[12] + '"';
            }
            if (PEO[5].Length > 0)
            {
                s5 = ' ' + "SecondaryID" + "=" + '"' + PEO[5] + '"';
            }
            cj = cj + "<MessageMetadata" + " Type=" + '"' + PEO[4] + '"' + "  " + s3 + " " + s5;
            cj = cj + " " + "/>";

            cj = cj + "<Participants>";
            cj = cj + "<Participant " + "Role=" + '"' + PEO[6] + '"' + ""
                + " " + "Identification=" + '"' + PEO[7] + '"' + ""
                + " " + "ScenarioGuid=" + '"' + PEO[8] + '"' + ""
                + " " + "DateAndTime=" + '"' + PEO[9] + '"' + ""
                + " " + "ApplicationName=" + '"' + PEO[10] + '"'
                + " " + "ApplicationVersion=" + '"' + PEO[11] + '"';
            cj = cj + "/>";
            cj = cj + "</" + "Participants>";

            // The signature context marks the Data content as the signed part, which is why the
            // signed request is placed there untouched.
            cj = cj + "<XmlMessage SignatureContext=" + '"' + "datacontent" + '"' + ">";
            cj = cj + "<" + "Data>";


            string cj2;
            //nesmi tu nic byt - namespace vadi
            cj2 = "</Data></XmlMessage></EcrEnvelope>";

            
            // cjs_1 is read with the system default encoding. Its content must be an element
            // without an XML declaration, because it lands inside Data. Attribute values are
            // inserted unescaped, so they must not contain quotes or <.
            string en1 = System.IO.File.ReadAllText(cjs_1, Encoding.Default);

            System.IO.File.WriteAllText(cjs_2, cj + en1 + cj2, Encoding.Default);

            return (ret_1);

        }





        /// <summary>
        /// Returns the value of attribute jm_atribut on the first node matching the XPath
        /// jm_element, or an empty string. The file is checked for a lock, then its known envelope
        /// and signature namespace declarations and the ns0: prefix are removed as text into a
        /// temporary copy. An XPath without a namespace manager only matches names in no namespace.
        /// A lock sets textBox1_err, while other exceptions are logged and shown but leave it
        /// empty.
        /// </summary>
        private string vrat_hodnotu_z_xml(string cjs1, string jm_element,string jm_atribut, ref string textBox1_err,ref  trida_001_parameters_01   TPP)
        {
            string cjs2;
            string s;
            s = "";
        try
		{
			if(TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "vrat_hodnotu_z_xml() 10 vstup ");
			textBox1_err = "";
			if(test_lock_file(cjs1) == 0)
			{
				  textBox1_err =  "Soubor " + cjs1 + " byl v okamžiku pokusu (vrat_hodnotu_z_xml()), používán jiným procesem. Asi byl právě tvořen celsou";
				  zapis_do_logu(ref   TPP, textBox1_err);
				  if(TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
				  {
					MessageBox.Show(textBox1_err, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				  }
				  return ("");
			}

			 
			if(TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "vrat_hodnotu_z_xml() 20 ");
			// The temporary copy is named after the source with _xx.xml appended and is deleted
			// after reading. p_adresar_temp is concatenated directly, so it must end with a
			// backslash.
			cjs2 = TPP.p_adresar_temp + System.IO.Path.GetFileNameWithoutExtension(cjs1) + "_xx.xml";

			StreamReader sr = new StreamReader(cjs1);
			string myString = sr.ReadToEnd();
			sr.Close();
			if(TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "vrat_hodnotu_z_xml() 40  cjs2 = " + cjs2);
			string s09_b = myString.Replace("xmlns=" + '"' + "http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0" + '"' + "", "");
			s09_b = s09_b.Replace("xmlns=" + '"' + "http://www.w3.org/2001/04/xmlenc#" + '"' + "", "");
			s09_b = s09_b.Replace("xmlns=" + '"' + "http://www.w3.org/2000/09/xmldsig#" + '"' + "", "");
			s09_b = s09_b.Replace("xmlns=" + '"' + "http://www.w3.org/2001/04/xmlenc#" + '"' + "", "");//V_2.0  v3.0
			s09_b = s09_b.Replace("xmlns=" + '"' + "http://www.w3.org/2000/09/xmldsig#" + '"' + "", "");
			
			s09_b = s09_b.Replace("xmlns=" + '"' + "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0" + '"' + "", "");
			
			s09_b = s09_b.Replace("xmlns:ns0=" + '"' + "http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0" + '"' + "", "");
			s09_b = s09_b.Replace("xmlns:xsig=" + '"' + "http://www.w3.org/2000/09/xmldsig#" + '"' + "", "");
			s09_b = s09_b.Replace("xmlns:xenc=" + '"' + "http://www.w3.org/2001/04/xmlenc#" + '"' + "", "");
			s09_b = s09_b.Replace("xmlns:ns0=" + '"' + "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0" + '"' + "", "");
			// Dropping the prefix after its declaration is gone turns ns0:Element into Element, so
			// prefixed and unprefixed envelopes match the same XPath.
			s09_b = s09_b.Replace("ns0:", "");
			if(TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "vrat_hodnotu_z_xml() 60 ");
			StreamWriter sw = new StreamWriter(cjs2);
			sw.WriteLine(s09_b);
			sw.Close();
			if(TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "vrat_hodnotu_z_xml() 80 ");
			XmlDocument doc3 = new XmlDocument();
			doc3.Load(cjs2);
			// SelectSingleNode returns the first match in document order. When the attribute is
			// missing on that node, the result stays empty even if a later node has it.
			XmlNode x3 = doc3.SelectSingleNode(jm_element);
			s = "";
			if (x3 != null)
			{
				foreach (XmlAttribute attr in x3.Attributes)
				{
					if (attr.Name == jm_atribut)
					{
						s = attr.Value;
					}
				}
			}
			System.IO.File.Delete(cjs2);
			if(TPP.mes_1 == 1) zapis_do_logu(ref   TPP, "vrat_hodnotu_z_xml() 90 ");
        }//try
        catch (Exception e)
        {
            string s26 = "vrat_hodnotu_z_xml()   došlo k chybě  : " + e.Message;
            zapis_do_logu(ref   TPP, s26);
            if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
            {
                MessageBox.Show(s26, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }//catch

            return (s);
        }

        /// <summary>
        /// Reads header values from an XML file. hlavni gets the root element name; h01, h02 and
        /// poz01 come from the first root/H element, and aosd01 and aosd02 from root/AOSD, with the
        /// last child of each name winning. Every output starts as "!", so a missing element keeps
        /// "!". A locked file sets text_err and returns early, a load failure throws to the caller,
        /// and the return value is always empty.
        /// </summary>
        private string vrat_element_001(string cjs1,
        ref string hlavni, ref string h01, ref string h02, ref string poz01,
        ref string aosd01, ref string aosd02, ref string text_err,ref  trida_001_parameters_01   TPP)
        {
        hlavni = "!";
        h01 = "!";
        h02 = "!";
        poz01 = "!";
        aosd01 = "!";
        aosd02 = "!";
        text_err = "";
		if(test_lock_file(cjs1) == 0)
		{
			  text_err = "Soubor " + cjs1 + " byl v okamžiku pokusu (vrat_element_001()), používán jiným procesem. Asi byl právě tvořen celsou";
			  zapis_do_logu(ref   TPP, text_err);
			  if(TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
			  {
				MessageBox.Show(text_err, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			  }
			  return ("");
		}

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(cjs1);
        XmlNode node = xmlDoc.DocumentElement;

        hlavni = node.Name;

        // The path is built from the root's own name, so the same code reads H from any document
        // type.
        node = xmlDoc.SelectSingleNode(hlavni + "/H");

        if (node != null)
        {
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == "H01")
                {
                    h01 = n.InnerText;
                }
                if (n.Name == "H02")
                {
                    h02 = n.InnerText;
                }
                if (n.Name == "POZ01")
                {
                    poz01 = n.InnerText;
                }
            }
        }

        node = xmlDoc.SelectSingleNode(hlavni + "/" + "AOSD");
        if (node != null)
        {
            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == "AOSD01")
                {
                    aosd01 = n.InnerText;
                }
                if (n.Name == "AOSD02")
                {
                    aosd02 = n.InnerText;
                }
            }
        }
        return ("");
    }


        /// <summary>
        /// Acknowledges a downloaded message with an ADM002 request carrying the SHA-256 hash of
        /// the saved file POP[3], so that the hub removes it from the list. Signing, wrapping and
        /// sending follow the same steps as pozadavek_get_1, but with the Confirm operation.
        /// Returns the hub's error code and description when it refuses the request, and an empty
        /// string otherwise, including the missing-file and hash-only exits.
        /// </summary>
        public string pozadavek_Confirm_2(string[] POP, string[] PIB, string[] PGZ, string[] PEO, int kod_message, 
               int akt_sez  ,ref  trida_001_parameters_01   TPP)
        {
            bool exs_1 = File.Exists("c:\\stop.txt");
            if (exs_1)
            {
                System.Windows.Forms.MessageBox.Show("pozadavek_Confirm_2(  vstup cekam na odpojeni site ");
            }
            string s, t_soubor_request, soub_vytvoreny_podpisem, vz_soub;
            t_soubor_request = cesta_jmeno_souboru_2(ref   TPP, "confirm_01.xml");
            soub_vytvoreny_podpisem = cesta_jmeno_souboru_2(ref   TPP, "confirm_01.xml");
            vz_soub = cesta_jmeno_souboru_2(ref   TPP, "confirm_01.xml");
            string chyba_potvrzeni = "";
            if (File.Exists(POP[3]) == false )
            {
                s = "Soubor " + POP[3] + " pro vytvořená hash nebyl nalezen";
                zapis_error(ref   TPP, s,0);
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                cekej();
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    MessageBox.Show(s, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

                return "";
            }
            // The hash goes into PGZ[9], the caller's array, so vytvoreni_get_zpravy_1 reads it as
            // HashValue.
            PGZ[9] = vrat_hash(POP[3]);

            // With nemazat_zpravu_v_seznamu.txt in the current directory, the hash is only logged
            // and shown and no Confirm is sent, so the message stays listed on the hub.
            if (File.Exists("nemazat_zpravu_v_seznamu.txt"))
            {
                s = "HASH Souboru " + POP[3] + "\r\n\r\n" + PGZ[9];
                zapis_do_logu(ref   TPP, s);
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    MessageBox.Show(s, "Informace", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }

                return "";
            }
            vytvoreni_get_zpravy_1(t_soubor_request, PGZ, 2);
            // No try surrounds this block, so exceptions from loading the certificate, signing,
            // loading or the Confirm call reach the handler in stahni_soubory_z_webu_do_adresare.
            X509Certificate2 cert = new X509Certificate2(POP[1], POP[2]); //certifikat s nulou - sifrovaci, podpisovaci
            {
                int hash_alg = 2;
                string s6;
                s6=kom_ob_3.citron1.SignXmlFile_6(t_soubor_request, soub_vytvoreny_podpisem, cert, hash_alg);
                vlozeni_do_obalky_1(soub_vytvoreny_podpisem, vz_soub, PEO);
                if (TPP.p_zobrazovat_cesty_souboru[TPP.acrp] == 2)
                {
                    string s27 = "pozadavek_Confirm_2() " + CrLf + CrLf + "Základní XML soubor =[" + t_soubor_request
                       + "]" + CrLf + CrLf + "Podepsaný XML soubor =[" + soub_vytvoreny_podpisem + "]" + CrLf + CrLf + "Vložený XML soubor do obalky =[" + vz_soub + "]";
                    zapis_do_logu(ref   TPP, s27);
                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(s27, "Informace", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.Load(vz_soub);
                File.Delete(t_soubor_request);
                File.Delete(soub_vytvoreny_podpisem);
                File.Delete(vz_soub);
                CominHubClient client = vytvor_clienta(ref TPP);


                // The request is sent with the credentials from PIB, so the caller decides which
                // profile acknowledges the message.
                Response response = client.ProcessConfirm(new Confirm()
                {
                    Authorization = new Confirm_Authorization()
                    {

                        CommunicationID = PIB[1],
                        Password = PIB[2]
                    },
                    ClientApplication = new Confirm_ClientApplication()
                    {

                        Identification = PIB[3],
                        Version = PIB[4],
                        Language = Confirm_ClientApplication_Language.CS,
                        LanguageSpecified = true
                    },
                    EcrEnvelope = xmlDoc.DocumentElement
                });


                bool ok_02 = false;
                try
                {
                    ok_02 = response.OperationSuccessfull;
                }
                catch (Exception z)
                {
                    ok_02 = false;
                    s = "pozadavek_Confirm_2() došlo k chybě  response ..." + z.Message 
                    + "\r\nHelpLink ... " + z.HelpLink + "\r\nInnerException ... " + z.InnerException + "\r\nSource ... " + z.Source 
                    + "\r\nStackTrace ... " + z.StackTrace + "\r\nTargetSite ... " + z.TargetSite.ToString();
                    
                    zapis_error(ref TPP, s, 0);
                    TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                    if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show(s, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }

                if (ok_02)
                {
                    // Success is reported only when kod_message is 1.
                    // stahni_soubory_z_webu_do_adresare passes 0 and logs the removal itself.
                    if (kod_message == 1)
                    {
                        s = "OK  zaznam byl odebran ";
                        zapis_do_logu(ref TPP, s);
                        if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                        {
                            MessageBox.Show(s, "Informace", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        }
                    }
                }
                else
                {
                    string err_num1, err_text1;
                    err_num1 = response.Error.Code.ToString();
                    err_text1 = response.Error.Description;
                    chyba_potvrzeni = err_num1 + CrLf + err_text1;
                    zapis_error(ref TPP, chyba_potvrzeni, 0);
                    TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                    cekej();
                    if (kod_message == 1 && TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                    {
                        MessageBox.Show("Chyba  cislo " + err_num1 + CrLf + err_text1, "Chyba", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }


            return (chyba_potvrzeni);
        }


        /// <summary>
        /// Computes the hash sent in ADM002. The file is loaded with whitespace kept and no
        /// external resolution, canonicalised by XmlDsigC14NTransform, and hashed with SHA-256. The
        /// result is returned as 64 uppercase hex digits with no separators.
        /// </summary>
        public string vrat_hash(string cjs_1)
	  {


        XmlDocument xmlDoc = new XmlDocument();
		        xmlDoc.PreserveWhitespace = true;
                // A null XmlResolver stops the load from fetching any external DTD or entity, so
                // the hash depends only on the file itself.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(cjs_1);
                XmlDsigC14NTransform transform1 = new XmlDsigC14NTransform();

                transform1.LoadInput(xmlDoc);
                System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create();
                string hashString;
                hashString = BitConverter.ToString(sha256.ComputeHash(transform1.GetOutput(typeof(System.IO.Stream)) as System.IO.Stream)).Replace("-", string.Empty);
                return (hashString);
        }

        
        
        
                /// <summary>
                /// Polls the hub for the message list and the poll info, using the given
                /// communication ID, password, client name and version. On success, psks receives
                /// the number of listed messages, and the poll record is written to the file
                /// cjs_pool in single-profile mode or into the p_ arrays at acrp otherwise. Returns
                /// an empty string on success, including the early exit for missing values, or an
                /// error text.
                /// </summary>
                public string akce_pool(string kpec, string hpkp, string nk, string vk, ref Response response, ref int psks, string cjs_pool,ref  trida_001_parameters_01   TPP)
        {
            string err10, s, s1, s2, s3, s4;
            bool exs_1 = File.Exists("c:\\stop.txt");
            if (exs_1)
            {
                System.Windows.Forms.MessageBox.Show("akce_pool  vstup cekam na odpojeni site ");
            }

            s = "";
            s1 = "";
            s2 = "";
            s3 = "";
            s4 = "";
            // Each missing value adds its own line, so all missing values appear together in one
            // message.
            if (kpec.Length == 0) { s = '\r' + "komunikační povolení (EC) "; }
            if (hpkp.Length == 0) { s1 = '\r' + "heslo přidělené k povolení"; }
            if (nk.Length == 0) { s2 = '\r' + "název klienta"; }
            if (vk.Length == 0) { s3 = '\r' + "verze klienta"; }
            if (s.Length + s1.Length + s2.Length + s3.Length > 0)
            {
                err10 = "akce_pool " + '\r' + "Nemáte zadané hodnoty:" + '\r' + s1 + s + s2 + s3;
                zapis_error(ref TPP, err10,0);
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                cekej();
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    MessageBox.Show(err10, "POZOR", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }

                return "";
            }
            // The client is built from the working kod_typu and URLs, not from the arguments, so
            // the right profile must already be loaded.
            CominHubClient client = vytvor_clienta(ref TPP);

            try
            {
                    Poll poll30 = new Poll()
                {
                    Authorization = new Poll_Authorization()
                    {

                        CommunicationID = kpec,
                        Password = hpkp
                    },
                    ClientApplication = new Poll_ClientApplication()
                    {

                        Identification = nk,
                        Version = vk,
                        Language = Poll_ClientApplication_Language.CS,
                        LanguageSpecified = true
                    }
                };

                    response = client.ProcessPoll(poll30);  
            }
            catch (Exception e)
            {
                err10 = "V modulu akce_pool()  Došlo k chybe ...\r\nNejspise internetove spojeni ...\r\n" + e.Message 
                    + "\r\nHelpLink ... " + e.HelpLink + "\r\nInnerException ... " + e.InnerException + "\r\nSource ... " 
                    + e.Source + "\r\nStackTrace ... " + e.StackTrace + "\r\nTargetSite ... " + e.TargetSite.ToString();
                zapis_error(ref TPP, err10,0);
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                if (TPP.kod_rez_form_sluz == 2 && TPP.rezim_behu == 1)
                {
                    MessageBox.Show(err10, "Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

                // A transport failure leaves response as it was and the stored record unchanged,
                // so the old poll time still controls the flags.
                return CrLf + err10 + CrLf;
            }


            bool ok_000 = false;
            try
            {
                ok_000 = response.OperationSuccessfull;
                if (!ok_000)
                {
                    return ("\r\nV modulu akce_pool()  Došlo k chybe č.= " + response.Error.Code.ToString() + CrLf + response.Error.Description.ToString());
                }

            }
            catch (Exception e)
            {
                ok_000 = false;
                client.Close();
                s = "V modulu akce_pool došlo k chybě  : " + e.Message;
                return (s);
            }

            psks = 0;
            try
            {
                int k2;
                k2 = 0;
                // Counts messages until the first null GUID. Running past the end of the list
                // throws, and the empty catch turns that into the end of counting.
                for (k2 = 0; response.Messages[k2].GUID != null; k2++)
                {
                    psks = psks + 1;
                }

            }
            catch (Exception) { } 

            string dt_konani_pool;
            string interval_pool;
            string popis_nedostupnosti;
            string nedostupnost_od;
            string typ_nedostupnosti;
            string nedostupnost_do;
            dt_konani_pool = "";
            interval_pool = "";
            popis_nedostupnosti = "";
            nedostupnost_od = "";
            typ_nedostupnosti = "";
            nedostupnost_do = "";
            if (response.PollInfo != null)
            {
                // Only the first unavailability entry is stored. NextPollIn is stored as text and
                // parsed as seconds by aktualizace_klicu_spusteni.
                interval_pool = response.PollInfo.NextPollIn.ToString();
                if (response.PollInfo.Unavailability != null)
                {
                    popis_nedostupnosti = response.PollInfo.Unavailability[0].Description;
                    nedostupnost_od = response.PollInfo.Unavailability[0].From;
                    typ_nedostupnosti = response.PollInfo.Unavailability[0].Type.ToString();
                    nedostupnost_do = response.PollInfo.Unavailability[0].Until;
                }
            }
            // The poll time is stored in layout 5, the format that akce_datum parses.
            dt_konani_pool = new_DateTime(System.DateTime.Now, 5, 0);
            if (TPP.seznam_pp_uzivatelu == 0)
            {
                // Each field ends with ÷ so that the parser in aktualizace_klicu_spusteni, and
                // fu5, find all six fields.
                s4 = dt_konani_pool + "÷" + interval_pool + "÷" + popis_nedostupnosti + "÷" + nedostupnost_od + "÷" + typ_nedostupnosti + "÷" + nedostupnost_do + "÷";
                System.IO.File.WriteAllText(cjs_pool, s4, Encoding.Default);
            }
            else
            {
                // In profile mode the new record stays in memory until pole_do_souboru saves the
                // table.
                TPP.p_dt_konani_pool[TPP.acrp] = dt_konani_pool;
                TPP.p_NePoIn[TPP.acrp] = interval_pool;
                TPP.p_Description[TPP.acrp] = popis_nedostupnosti;
                TPP.p_From[TPP.acrp] = nedostupnost_od;
                TPP.p_Type[TPP.acrp] = typ_nedostupnosti;
                TPP.p_Until[TPP.acrp] = nedostupnost_do;
            }

            return ("");
        }

    
    
    
    
    /// <summary>
    /// Refreshes the run flags with the wait-time notice enabled, then polls the hub if run_pool is
    /// 1 and neaktualizuj_pool.txt is absent. prubeh is 1 after a poll that was attempted or
    /// skipped because of that file, and 0 when polling was not allowed or akce_pool reported an
    /// error. The flags are refreshed again afterwards so that the new poll time and interval take
    /// effect at once.
    /// </summary>
    public string akce_aktualizace_objektu_r_pool(ref  Response response, ref int psks, ref int prubeh, ref  trida_001_parameters_01   TPP)
    {

        aktualizace_klicu_spusteni(1, 0, ref   TPP);
            prubeh = 0;
            if (TPP.run_pool == 1)
            {
                string error_text_ex11, s41;
                s41 = "";
                error_text_ex11 = "";
                if (!System.IO.File.Exists("neaktualizuj_pool.txt"))
                {
                    error_text_ex11 = akce_pool(TPP.komunikacni_povoleni.Trim(),
                       TPP.heslo_kom_povoleni.Trim(),
                       TPP.nazev_klienta,
                       TPP.verze_klienta, ref response, ref   psks, TPP.cjs_pool_param, ref   TPP);

                }
                prubeh = 1;

                if (error_text_ex11.Length > 0)
                {
                    prubeh = 0;
                    s41 = "akce_aktualizace_objektu_r_pool()  akce_pool() došlo k chybě " + error_text_ex11;
                    zapis_error(ref   TPP, s41,0);
                    TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                    cekej();
                    if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                    {
                        MessageBox.Show(s41, " Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }

                }

                aktualizace_klicu_spusteni(0, 0, ref   TPP);
            }//if tpp.run_pool==1

            return "";
        }
        
        /// <summary>
        /// Has an empty body, so every call returns at once and no UI refresh or wait happens here.
        /// </summary>
        public void cekej()
        {
        }

        /// <summary>
        /// Copies cjs_zdroj to cjs_cil, creating the target folder and overwriting an existing
        /// target. del_zdroj 1 then deletes the source, which turns the copy into a move. Empty
        /// paths, identical paths and a missing source return an error text instead. A successful
        /// call returns an empty string, and I/O failures throw.
        /// </summary>
        public string kopiruj_soubor(string cjs_zdroj, string cjs_cil, int del_zdroj, ref string ret)
        {
            ret = "";
            if (cjs_zdroj.Length == 0)
            {
                ret = "kopiruj_soubor() Zdroj kopírování je prázdný.";
                return (ret);
            }

            if (cjs_cil.Length == 0)
            {
                ret = "kopiruj_soubor() Cíl kopírování je prázdný.";
                return (ret);
            }

            // Equals is an exact, case-sensitive comparison, so two spellings of the same path are
            // not caught here.
            if (cjs_zdroj.Equals(cjs_cil))
            {
                ret = "kopiruj_soubor() Zdroj a Cíl kopírování je stejný.";
                return (ret);
            }

            if (File.Exists(cjs_zdroj) == false)
            {
                ret = "kopiruj_soubor() Nebyl nalezen soubor " + cjs_zdroj + " ke kopírování.";
                return (ret);
            }

            string s1;
            s1 = Path.GetDirectoryName(cjs_cil);
            bool cil_exists = Directory.Exists(s1);
            if ( !  cil_exists )
            {
                System.IO.Directory.CreateDirectory(s1);
            }

            System.IO.File.Copy(cjs_zdroj, cjs_cil, true);
            // The source is deleted only after the target is confirmed to exist, so a failed copy
            // never loses the file.
            if (System.IO.File.Exists(cjs_cil) && del_zdroj == 1)
            {
                System.IO.File.Delete(cjs_zdroj);
            }
            return ("");
        }

        /// <summary>
        /// Looks up the domain for an element name in the ÷-separated file cjs_domeny: the first
        /// line whose field 1 equals hl_element supplies field 2. When there is no match, or no
        /// file, domena keeps the run of exclamation marks. Only the missing file is reported and
        /// returned as text.
        /// </summary>
        public string vrat_domenu_z_elementu(ref trida_001_parameters_01 TPP, string hl_element, ref string domena)
        {
            domena = "!!!!!!!!!!!!!!!!!!";
            string cjs_1 = TPP.cjs_domeny;
            TPP.popis_001 = "";
            string s,ss;
            if (File.Exists(cjs_1) == false)
            {
                s = "Soubor [" + cjs_1 + "] NEexistuje " + CrLf+ "vrat_domenu_z_elementu().";
                zapis_error(ref   TPP, s,0);
                TPP.popis_001 = s;
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                return s;
            }

            ss = "";
            int pocet_radku1 = -1;
            StreamReader sr1 = new StreamReader(cjs_1, Encoding.Default);
            while ((ss = sr1.ReadLine()) != null)
            {
                pocet_radku1 = pocet_radku1 + 1;

                if (fu5(ss, "÷", 1) == hl_element)
                {
                    domena = fu5(ss, "÷", 2);
                    break;
                }
            }
            sr1.Close();
            return "";
        }
 
        /// <summary>
        /// Unwraps a downloaded envelope cjs_1 into the profile's post-get folder when the profile
        /// flag is 2. It uses the profile's p_cjs_uzivatelsky_sifrovaci file with its password and
        /// the p_cjs_celni_verejny_podpis file. A non-empty result from ko2.zpracuj_obalku_3 counts
        /// as an error and leaves cjs_1 in place. Otherwise the unwrapped file is copied to the
        /// post-get archive and cjs_1 is deleted.
        /// </summary>
        public string vyjmi_soubor_z_obalky(ref  trida_001_parameters_01   TPP, string cjs_1)
        {
            if (TPP.p_po_get_vyjmout_z_obalky[TPP.acrp] != 2)
            {
                return("");
            }

            string cjs_2, cjs_3;
            cjs_2 = test_adr_cesty(TPP.p_adresar_po_get[TPP.acrp]) + Path.GetFileName(cjs_1);
            string temp_adr = TPP.p_adresar_temp;
            string arg_claimed_crypt = TPP.p_cjs_uzivatelsky_sifrovaci[TPP.acrp];
            string arg_claimed_pass = TPP.p_heslo_uzivatelsky_sifrovaci[TPP.acrp];
            string arg_commercial_cert = TPP.p_cjs_celni_verejny_podpis[TPP.acrp];
            
            bool ind01_val = true;
            bool ind01 = true;

            string cjs_in3 = "";
            string chyba10;
            chyba10 = ko2.zpracuj_obalku_3(ref   temp_adr, cjs_1, cjs_2,
                arg_claimed_crypt, arg_claimed_pass, arg_commercial_cert, ref  ind01_val, ind01, ref cjs_in3);
            
            if (chyba10.Length > 0)
            {
                string err15;
                err15 = "vyjmi_soubor_z_obalky()  došlo k chybě " + chyba10;
                zapis_error(ref   TPP, err15,0);
                TPP.form1_label19_text = "Došlo k chybě. Více v " + TPP.cjs_err;
                if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                {
                    MessageBox.Show(err15, " Pozor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

            }
            else
            {
                cjs_3 = test_adr_cesty(TPP.p_adresar_po_get_arch[TPP.acrp]) + Path.GetFileName(cjs_1);
                string in_retxt = "";
                // del_zdroj 0 keeps the unwrapped file in the post-get folder as well as in its
                // archive.
                kopiruj_soubor(cjs_2, cjs_3, 0, ref   in_retxt);
                System.IO.File.Delete(cjs_1);
                string err15;
                err15 = "Byl vyjmut soubor [" + cjs_2 + "]  z obálky [" + cjs_1 + "]";
                zapis_do_logu(ref   TPP, err15);
                if (TPP.rezim_behu == 1 && TPP.kod_rez_form_sluz == 2)
                {
                    MessageBox.Show(err15, " Informace ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            return "";
        }

        /// <summary>
        /// Makes sure directory adr exists, creating it and any missing parent folders. Returns an
        /// empty string when the folder exists or was created. An empty adr or a creation error
        /// returns the text and logs it with kwait 1, which shows a box in interactive form mode.
        /// </summary>
        public string servis_adr(ref   trida_001_parameters_01 TPP, string adr)
        {
            string s = "";
            if (adr.Length > 0)
            {
                // Determine whether the directory exists.
                bool adr_exists = Directory.Exists(adr);
                if ( !adr_exists)
                {
                    try
                    {
                        // Create the directory it does not exist.
                        System.IO.Directory.CreateDirectory(adr);
                    }
                    catch (Exception e)
                    {
                        s = "Při vytváření složky [" + adr + "]  došlo k chybě  " + e.Message;
                    }
                }
            }
            else
            {
                s = "servis_adr() Pokus založení prázdného parametru adr";
            }

            if (s.Length > 0)
            {
                zapis_error(ref   TPP, s, 1);
            }
            return (s);
        }



        /// <summary>
        /// Writes the working settings as 18 lines, in the layout nacti_parametry reads: the two
        /// credentials, client name and version, signature file and password, kod_typu, both URLs,
        /// three folders, then zobrazovat_cesty_souboru, rezim_behu, acrp, rezim_sluzba and the
        /// Windows user name and password. StreamWriter replaces the file and writes UTF-8 text.
        /// </summary>
        public void uloz_parametry(ref  trida_001_parameters_01   TPP)
        {
            string cjs_1 = TPP.cjs_parametry;
            StreamWriter sw1 = new StreamWriter(cjs_1);
            sw1.WriteLine(TPP.komunikacni_povoleni.Trim());
            sw1.WriteLine(TPP.heslo_kom_povoleni.Trim());
            sw1.WriteLine(TPP.nazev_klienta);
            sw1.WriteLine(TPP.verze_klienta);
            sw1.WriteLine(TPP.cjs_soub_podpisu);
            sw1.WriteLine(TPP.heslo_soub_podpisu);
            sw1.WriteLine(TPP.kod_typu.ToString());
            sw1.WriteLine(TPP.provozni_url);
            sw1.WriteLine(TPP.testovaci_url);
            sw1.WriteLine(TPP.aresar_pro_odeslani);
            sw1.WriteLine(TPP.aresar_pro_prijeti);
            sw1.WriteLine(TPP.aresar_pro_archiv_send);
            sw1.WriteLine(TPP.zobrazovat_cesty_souboru.ToString());
            sw1.WriteLine(TPP.rezim_behu.ToString());
            sw1.WriteLine(TPP.acrp.ToString());
            sw1.WriteLine(TPP.rezim_sluzba.ToString());
            sw1.WriteLine(TPP.win_uziv_jmeno);
            sw1.WriteLine(TPP.win_uziv_heslo);

            sw1.Close();
        }



        /// <summary>
        /// Saves every used profile slot to cjs_uziv as one ÷-terminated line of 35 fields, the
        /// layout soubor_do_pole reads. Slots with an empty user name are skipped, and so are slots
        /// whose p_provozni_url holds the marker radek_je_urcen_k_vymazu, so setting that marker
        /// deletes a profile on save. With no used slots, the file holds a single empty line.
        /// </summary>
        public string pole_do_souboru( ref  trida_001_parameters_01   TPP, string cjs_uziv)
        {
            int i, pocetkl;
            pocetkl = 0;
            string str = "";
            string cjs_r = "";
            for (i = 0; i < TPP.prppu; i++)
            {
                str = "";
                if (TPP.p_uzivatel_jmeno[i].Length > 0)
                {//written rows
                    if (TPP.p_provozni_url[i] == "radek_je_urcen_k_vymazu")
                    {
                        continue;
                    }

                    str = str + TPP.p_kod_radku[i] + "÷";
                    str = str + TPP.p_uzivatel_jmeno[i] + "÷";
                    str = str + TPP.p_komunikacni_povoleni[i].Trim() + "÷";
                    str = str + TPP.p_heslo_kom_povoleni[i].Trim() + "÷";
                    str = str + TPP.p_nazev_klienta[i] + "÷";
                    str = str + TPP.p_verze_klienta[i] + "÷";
                    str = str + TPP.p_cjs_soub_podpisu[i] + "÷";
                    str = str + TPP.p_heslo_soub_podpisu[i] + "÷";
                    str = str + TPP.p_kod_typu[i].ToString() + "÷";
                    str = str + TPP.p_provozni_url[i] + "÷";
                    str = str + TPP.p_testovaci_url[i] + "÷";
                    str = str + TPP.p_aresar_pro_odeslani[i] + "÷";
                    str = str + TPP.p_aresar_pro_prijeti[i] + "÷";
                    str = str + TPP.p_aresar_pro_archiv_send[i] + "÷";
                    str = str + TPP.p_zobrazovat_cesty_souboru[i].ToString() + "÷";
                    str = str + TPP.p_rezim_behu[i].ToString() + "÷";
                    str = str + TPP.p_dt_konani_pool[i] + "÷";
                    str = str + TPP.p_NePoIn[i] + "÷";
                    str = str + TPP.p_Description[i] + "÷";
                    str = str + TPP.p_From[i] + "÷";
                    str = str + TPP.p_Type[i] + "÷";
                    str = str + TPP.p_Until[i] + "÷";
                    str = str + TPP.p_aresar_pro_archiv_get[i] + "÷";
                    str = str + TPP.p_adresar_pred_send[i] + "÷";
                    str = str + TPP.p_adresar_pred_send_arch[i] + "÷";
                    str = str + TPP.p_adresar_po_get[i] + "÷";
                    str = str + TPP.p_adresar_po_get_arch[i] + "÷";
                    str = str + TPP.p_cjs_celni_verejny_podpis[i] + "÷";
                    str = str + TPP.p_cjs_uzivatelsky_podpis[i] + "÷";
                    str = str + TPP.p_heslo_uzivatelsky_podpis[i] + "÷";
                    str = str + TPP.p_cjs_uzivatelsky_sifrovaci[i] + "÷";
                    str = str + TPP.p_heslo_uzivatelsky_sifrovaci[i] + "÷";
                    str = str + TPP.p_pred_send_vlozit_do_obalky[i].ToString() + "÷";
                    str = str + TPP.p_po_get_vyjmout_z_obalky[i].ToString() + "÷";
                    str = str + TPP.p_zkratka_deklaranta[i] + "÷";
                    pocetkl = pocetkl + 1;
                    // The line break goes before every kept line except the first, as counted by
                    // pocetkl, so skipped slots leave no blank lines. WriteLine then adds the
                    // final break.
                    if (pocetkl > 1)
                    {
                        cjs_r = cjs_r + CrLf;
                    }

                    cjs_r = cjs_r + str;
                }//written rows
            }


            if (System.IO.File.Exists(cjs_uziv))
            {
                System.IO.File.Delete(cjs_uziv);
            }

            StreamWriter sw1 = new StreamWriter(cjs_uziv);
            sw1.WriteLine(cjs_r);
            sw1.Close();
            return ("");
        }

        /// <summary>
        /// A new instance is created with each instance of this class. The envelope calls in
        /// vloz_soubory_adresare_do_obalky, send_1 and vyjmi_soubor_z_obalky go through this field.
        /// </summary>
        public kom_ob_3.citron1 ko2 = new kom_ob_3.citron1();


    }//trida
}
