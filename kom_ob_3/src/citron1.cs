/*
 * Builds outgoing XML envelopes and opens incoming ones for a message exchange secured with X.509
 * certificates. It handles two envelope formats: root EcrObalka for version 2 and EcrEnvelope for
 * version 3. Sending signs the source document with the declarant's private key (SignXmlFile_6),
 * pastes the signed text into an envelope, encrypts its Data element with a fresh symmetric key
 * (Encrypt_6) and adds that key RSA-encrypted for the customs certificate. Receiving detects the
 * version (vrat_cislo_obalky), reads header fields from a namespace-stripped copy, decrypts with
 * the declarant's key (Decrypt_D), cuts out the inner message, checks its signature and writes it
 * in code page 1250. Every step hands data on through fixed-name files in a working folder, and
 * most failures come back as returned text; the instance fields carry the clock-rollback state
 * between the two halves of a receive call.
 */
namespace kom_ob_3
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Numerics;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;

    public class citron1
    {

        /// <summary>
        /// Four rows of (element name, text value) pairs filled by ProjdiNody2. Rows are addressed
        /// through the static counter d, which is incremented before each write, so the first
        /// recorded value lands in row 1 and row 0 keeps its initial empty strings.
        /// </summary>
        private string[,] pole2 = { { "", "" }, { "", "" }, { "", "" }, { "", "" } };
        /// <summary>
        /// Set by the receive methods when the user agrees to continue with an expired declarant
        /// certificate. It is reset to false at the start of each certificate check and tells the
        /// decryption step to move the system clock to the certificate's end date.
        /// </summary>
        private bool zmena_sys_data;
        /// <summary>
        /// Set true right after the clock is moved, so the block after decryption knows to put the
        /// saved date back; that block clears it again.
        /// </summary>
        private bool vrat_sys_datum;
        /// <summary>
        /// new_year, new_month and new_day hold the UTC date read just before the clock is moved;
        /// this is the date written back after decryption.
        /// </summary>
        private short new_year;
        private short new_month;
        private short new_day;
        /// <summary>
        /// hour, min and sec serve both clock changes and are re-read from the current UTC time
        /// each time, so the time of day keeps running while only the date moves.
        /// </summary>
        private short hour;
        private short min;
        private short sec;
        /// <summary>
        /// old_year, old_month and old_day take the NotAfter date of the expired declarant
        /// certificate, which is the date put on the system clock during decryption. The time of
        /// day for that change comes from the current clock, not from NotAfter.
        /// </summary>
        private short old_year;
        private short old_month;
        private short old_day;


        // The serial number as a whole number of any length; the leading 0 keeps it positive.
        private static BigInteger seriove_cislo(X509Certificate2 cert)
        {
            // Worked example: SerialNumber "8F" becomes "08F" and parses to 143, while "8F" alone
            // has its top bit set and would read as -113. The decimal text of this value is what
            // senders write into X509SerialNumber and what receivers compare against.
            return BigInteger.Parse("0" + cert.SerialNumber, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Win32 call that sets the machine clock from a SYSTEMTIME read as UTC. SetLastError=true
        /// keeps the Win32 error code available through Marshal.GetLastWin32Error after a false
        /// return. Changing the clock needs the system-time privilege, which a normal user process
        /// usually lacks.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetSystemTime([In] ref SYSTEMTIME st);

        /// <summary>
        /// Test hook: writes a fixed log line through erora.zapis_chybu, puts a fixed word into
        /// retez2 and hands retez back unchanged, so a caller can check that both the return value
        /// and the ref parameter crossed the call.
        /// </summary>
        public string vrat_retez(string retez, ref string retez2)
        {

            retez2 = "pokus";
            erora.zapis_chybu("Byl proveden test funkčnosti knihovny kom_ob_2.citron1");
            return retez;
        }

        /// <summary>
        /// Test hook for the error path: after logging a fixed line it tries to read a file at a
        /// fixed path, and when that fails the exception text and stack trace are logged and shown
        /// in a message box. The read text is discarded, and retez is returned whether or not the
        /// read worked.
        /// </summary>
        public string vrat_retez_z_chybou(string retez)
        {

            erora.zapis_chybu("Byl proveden test funkčnosti knihovny kom_ob_2.citron1");
            try
            {
                StreamReader reader = new StreamReader(@"c:\POPOKUS\Karty3.txt");
                string text = reader.ReadToEnd();
                reader.Close();
            }
            catch (Exception exception)
            {
                string message = "Došlo k neočekávané chybě: " + exception.Message;
                erora.zapis_chybu(message);
                erora.zapis_chybu(exception.StackTrace);
                MessageBox.Show(message, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return retez;
        }

        /// <summary>
        /// Creates a version 2 envelope from source XML cjs_1 and writes it to cjs10. It checks the
        /// working folder and the three input files, signs cjs_1 into tg_380a_2.XML and builds the
        /// envelope around that signed text in tg_380a_3.XML. It then encrypts the Data element
        /// with a fresh AES key into tg_380a_4.XML and inserts that key, RSA-encrypted for the
        /// customs certificate cjs_k4. Returns an empty string on success or message text; vh_01
        /// and vh_02 receive the envelope and scenario GUIDs.
        /// </summary>
        public string vytvor_obalku_2(ref string prac_adr, string cjs_1, string cjs10, string cjs_k1, string h_dekl, string cjs_k4, ref string vh_01, ref string vh_02, bool dells, string Ident1, int hasalg, string _Domena, string _AplikaceID1, string _AplikaceVerze1,string prvnich_8_znaku_guidu_pro_zamenu)
        {           
            // Debug switch: when a file named mes.txt exists in the process's current directory,
            // numbered message boxes trace each step. The check is made once per call, so creating
            // or deleting the file takes effect on the next call.
            bool mes = File.Exists(@"mes.txt");

            string chyba = "";
            
            try
                {

                if (mes == true )
                {
                    MessageBox.Show("1 vytvor_obalku_2");
                }
                //pokud je prac_address prazdny, pouziji se dasny tempo, jinak se pouzije
                //adresar nastaveny uzivatelem                
                if (prac_adr.Length == 0)
                {
                    // prac_adr is ref, so the caller sees the substituted temp folder. Paths below
                    // are built by plain concatenation, so a user folder must end with a
                    // separator: "C:\work" + "tg_380a_2.XML" gives "C:\worktg_380a_2.XML", while
                    // GetTempPath already ends with one.
                    prac_adr = System.IO.Path.GetTempPath();
                }


                bool exists = System.IO.Directory.Exists(prac_adr);

                if (exists == false)
                {
                    DialogResult dr = MessageBox.Show("Pracovní složka  [" + prac_adr + "]  nebyla nalezena." + Convert.ToChar(13) + " Má se nyní vytvořit?", "Pozor", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes)
                    {
                        System.IO.Directory.CreateDirectory(prac_adr);
                    }
                }

                // Checked again because the user may have answered No, or creation may not have
                // produced the folder; either way the method stops here with message text.
                exists = System.IO.Directory.Exists(prac_adr);
                if (exists == false)
                {
                    string chyba2 = "Pracovní složka  [" + prac_adr + "]  nebyla nalezena. Proces byl ukončen.";
                    return chyba2;
                }

                // Inputs are checked in the order source, declarant key, customs certificate. The
                // first missing file ends the call with a message naming it, before any file is
                // written.
                if (System.IO.File.Exists(cjs_1) == false)
                {
                    string chyba3 = "Soubor zdroje [" + cjs_1 + "] Nebyl nalezen. ";
                    return chyba3;
                }
                if (System.IO.File.Exists(cjs_k1) == false)
                {
                    string chyba3 = "Soubor soukromý klíč deklaranta [" + cjs_k1 + "] Nebyl nalezen. ";
                    return chyba3;
                }
                if (System.IO.File.Exists(cjs_k4) == false)
                {
                    string chyba3 = "Soubor veřejný klíč celní [" + cjs_k4 + "] Nebyl nalezen. ";
                    return chyba3;
                }


                // Fixed intermediate names inside the working folder: the signed source, the
                // envelope holding the signed text, and the envelope with Data encrypted. Each run
                // overwrites them, and they are deleted at the end only when dells is true.
                string zdroj = prac_adr + "tg_380a_2.XML";
                string zdroj1 = prac_adr + "tg_380a_3.XML";
                string zdroj2 = prac_adr + "tg_380a_4.XML";




                //zjištění z externího souboru počtu dnů upozornění před expirací certifikátu celsa
                int Pocet_dni = 20;
                // Warning lead time in days, read from dny_pred.txt in the current directory.
                // Convert.ToInt32 accepts surrounding whitespace such as a trailing newline, but
                // other text throws and ends the call through the outer catch. Values below 1
                // become 1: file text "0" gives 1, and "30" warns when a certificate expires
                // within 30 days.
                string f_pocet = System.IO.Directory.GetCurrentDirectory() + "\\dny_pred.txt";
                if (System.IO.File.Exists(f_pocet))
                {
                    string f_pocet2 = System.IO.File.ReadAllText(f_pocet, Encoding.Default);

                    Pocet_dni = System.Convert.ToInt32(f_pocet2);
                    if (Pocet_dni < 1)
                    {
                        Pocet_dni = 1;
                    }
                }


                // Password used for both loads of cjs_k4. It stays null because only the public
                // key of that certificate is used.
                string heslo_dekl = null;

              
               
                // A new envelope GUID on every call; it is handed back through vh_01 and written
                // as GuidObalky.
                string envelope_guid = Guid.NewGuid().ToString();
                vh_01 = envelope_guid;



                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(cjs_1);

                XmlNode xmlRoot = xmlDoc.DocumentElement;
                // The root element name serves as the message type (the Typ attribute) and as the
                // first step of the XPath lookups below; for a root X the first lookup is
                // X/AOSD/AOSD01.
                string message_type = xmlRoot.Name;

                string nazev = message_type;

                // Main ID lookup order is AOSD/AOSD01, then H/H01, then H/POZ01, and the first
                // node found wins even if its text is empty. "!" marks that none of the three
                // exists, and such a value leaves the HlavniID attribute out.
                XmlNode xmlID1 = xmlDoc.SelectSingleNode(message_type + "/AOSD/AOSD01");
                string ID1_value = "!";
                if (xmlID1 != null)  {
                    ID1_value = xmlID1.InnerText;                
                }
                else
                {
                   xmlID1 = xmlDoc.SelectSingleNode(message_type + "/H/H01");
                   if (xmlID1 != null) ID1_value = xmlID1.InnerText;
                    else
                    {
                       xmlID1 = xmlDoc.SelectSingleNode(message_type + "/H/POZ01");
                       if (xmlID1 != null) ID1_value = xmlID1.InnerText;
                    }
                
                }

              
                // The secondary ID comes from AOSD/AOSD02, or else from H/H02, with the same "!"
                // marker.
                XmlNode xmlID2 = xmlDoc.SelectSingleNode(message_type + "/AOSD/AOSD02");
                string ID2_value = "!";
                if (xmlID2 != null)  {
                    ID2_value = xmlID2.InnerText;                
                }
                else
                {
                    xmlID2 = xmlDoc.SelectSingleNode(message_type + "/H/H02");
                    if (xmlID2 != null) ID2_value = xmlID2.InnerText;
                  
                }

                // Only the case where both IDs are missing stops the call; one ID is enough.
                // Example: a source with only H/H02 yields VedlejsiID and no HlavniID.
                if (ID1_value == "!" && ID2_value == "!")
                {
                    return "Nemáte vyplněné hlavní a vedlejší ID ";
                }


                // Fixed role text for the single participant written into the envelope.
                string user_type = "deklarant";
                string user_identifier = Ident1;

                string scenario_guid = Guid.NewGuid().ToString();
                vh_02 = scenario_guid;


                // Optional override of the scenario GUID's first eight characters. An empty string
                // keeps the random GUID, exactly eight characters replace them, and any other
                // length shows a message and keeps the random GUID. The GUID text is 36
                // characters, so Substring(8, 28) keeps everything from the first hyphen:
                // "ABCDEFGH" + "-1a2b-..." gives "ABCDEFGH-1a2b-...".
                if (prvnich_8_znaku_guidu_pro_zamenu.Length > 0)
                {
                    if (prvnich_8_znaku_guidu_pro_zamenu.Length == 8)
                    {
                        vh_02 = prvnich_8_znaku_guidu_pro_zamenu + scenario_guid.Substring(8, scenario_guid.Length - 8);
                        scenario_guid = vh_02;
                    }
                    else
                    {
                        MessageBox.Show("Chybně zadaný parametr, nesedí délka řetezce, pro záměnu prvních 8 znaků Guidu scénáře.");
                    }
                }

              

                // Local time as yyyy-MM-ddTHH:mm:ss without a zone offset, written as DatumCas.
                string obalka_datum_cas = vrat_datum_cas();

                
 
                // An empty password becomes null before the declarant key is loaded. A null h_dekl
                // throws on Length and ends the call through the outer catch.
                if (h_dekl.Length <= 0)
                {
                    h_dekl = null;
                }



                if (mes == true)
                {
                    MessageBox.Show("41 vytvor_obalku_2  veřejný celní klíče certifikát " + cjs_k4);
                }

                // The customs certificate is loaded and copied. Its issuer name and decimal serial
                // number are kept for the X509IssuerSerial block that tells the receiver which key
                // encrypted the symmetric key.
                X509Certificate2 cert = new X509Certificate2(cjs_k4, heslo_dekl);
                X509Certificate2 publicCert = new X509Certificate2(cert);

                string Issuer = publicCert.Issuer;
                // Decimal form of the hex serial, so "0A" becomes "10".
                string SerNumInt = seriove_cislo(publicCert).ToString();


                //provedu kontrolu platnosti 
                if (System.DateTime.Now.Date > publicCert.NotAfter)
                {
                    // The expiry test compares today's date at midnight with NotAfter, so a
                    // certificate that ends later today still passes. An expired customs
                    // certificate ends the call with message text.
                    return "Celní veřejný klíč " + publicCert.Subject + " má prošlý datum platnosti, která zkončila dne " + publicCert.NotAfter.ToString();
                    
                }


                // Near expiry only warns: if NotAfter falls within Pocet_dni days from now, a
                // message box shows the date and processing continues. With the default 20, a
                // NotAfter 15 days ahead shows the warning and one 25 days ahead does not.
                if (System.DateTime.Now.AddDays(Pocet_dni) > publicCert.NotAfter)
                {
                    MessageBox.Show("Platnost certikátu Celní správy ČR" + '\r' + "bude ukončena dne " + publicCert.NotAfter.ToString() + '\r' + '\r' + '\r' + "Informace o certifikátu:" + '\r' + publicCert.Subject + " " + publicCert.Issuer, "Platnost certikátu");

                }



                if (mes == true)
                {
                    MessageBox.Show("51 vytvor_obalku_2  soukromý certifikát " + cjs_k1);
                    MessageBox.Show("52 vytvor_obalku_2  soukromý certifikát heslo      " + h_dekl);

                }
                // The declarant key file is opened with h_dekl. A wrong password or an unreadable
                // file throws and is reported by the outer catch.
                X509Certificate2 cert2 = new X509Certificate2(cjs_k1, h_dekl);
                X509Certificate2 publicCert2 = new X509Certificate2(cert2);

                if (mes == true)
                {
                    // Debug-only dump of the declarant certificate's fields, shown only when
                    // mes.txt exists.
                    BigInteger int_num = seriove_cislo(publicCert2);
                    string cert_udaje = "X509 Version {0}  " +
                        publicCert2.Version + '\r' +
                        "1     " + publicCert2.Subject + '\r' +
                        "2     " + publicCert2.Issuer + '\r' +
                        "3     " + publicCert2.SerialNumber + "   " + int_num + '\r' +
                        "4     " + publicCert2.NotBefore + '\r' +
                        "5     " + publicCert2.NotAfter + '\r' +
                        "6.1   " + publicCert2.SignatureAlgorithm.Value + '\r' +
                        "6.2   " + publicCert2.SignatureAlgorithm.FriendlyName + '\r' +
                        "7     " + publicCert2.PublicKey.EncodedParameters.Format(false) + '\r' +
                        "8     " + publicCert.GetFormat() + '\r' +
                        "9     " + cert.GetCertHashString() + '\r' +
                        "10    " + BitConverter.ToString(publicCert2.RawData) + '\r' +
                        "11    " + publicCert2.PublicKey.EncodedKeyValue.Format(false);
                   
                    MessageBox.Show("Certifikát " + '\r' + '\r' + cert_udaje);

                }

                //provedu kontrolu platnosti 
                if (System.DateTime.Now.Date > publicCert2.NotAfter)
                {
                    // Same expiry rule for the declarant certificate; if it has expired, no
                    // envelope is written.
                    return "Soukroný klíč deklaranta " + publicCert2.Subject + " má prošlý datum platnosti, která zkončila dne " + publicCert2.NotAfter.ToString();
                  
                }


                if (System.DateTime.Now.AddDays(Pocet_dni) > publicCert2.NotAfter)
                {
                    MessageBox.Show("Platnost certikátu uživatele" + '\r' + "bude ukončena dne " + publicCert2.NotAfter.ToString() + '\r' + '\r' + '\r' + "Informace o certifikátu:" + '\r' + publicCert2.Subject + " " + publicCert2.Issuer, "Platnost certikátu");
                }


                if (mes == true)
                {
                    MessageBox.Show("100  vytvor_obalku_2  bude podepsání zprávy ");
                }
                //Podepsani
                string jmeno_cert2 = cjs_k1;
                string heslo_cert2 = h_dekl;
                // The key file is loaded a third time, for signing. SignXmlFile_6 needs the
                // private key, so cjs_k1 must be a file that carries it.
                X509Certificate2 x509cert2 = new X509Certificate2(jmeno_cert2, heslo_cert2);

                // Signs the source into zdroj. hasalg 2 selects RSA-SHA256 with a SHA-256 digest,
                // and any other value keeps the SignedXml defaults. The result is an empty string
                // on success or error text.
                string cesta_k_podp_xml_souboru = SignXmlFile_6(cjs_1, zdroj, x509cert2,hasalg);

                // A non-empty result is error text from signing and is returned as is; no envelope
                // is written.
                if (cesta_k_podp_xml_souboru.Length > 0)
                {
                    return cesta_k_podp_xml_souboru;
                }

               
                //nachystat to sifrování

                if ((mes == true) ^ (File.Exists(@"mes2.txt")) == true)
                {
                    MessageBox.Show("120  podepsaný XML soubor . " + zdroj);
                }
                // The whole signed document is kept as text because it is pasted into the envelope
                // verbatim, not as parsed nodes.
                StreamReader read_1 = new StreamReader(zdroj);
                string text_1 = read_1.ReadToEnd();
                read_1.Close();

              
                 if (mes == true)
                {
                    MessageBox.Show("300  vytvor_obalku_2  ");
                }
             
                
                // The envelope skeleton is written without an XML declaration and without
                // indentation, and it is re-read as text straight after.
                XmlTextWriter writer = new XmlTextWriter(zdroj1, System.Text.Encoding.UTF8);
                
                writer.Formatting = Formatting.None;

                writer.WriteStartElement("EcrObalka");
                // Writing xmlns as an attribute makes the version 2 namespace the default for the
                // envelope. After reload, every element in it, Data included, is in that
                // namespace.
                writer.WriteAttributeString("xmlns", "http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0");
                writer.WriteStartElement("Hlavicka");
                 writer.WriteAttributeString("GuidObalky", envelope_guid);
                 writer.WriteAttributeString("VerzeObalky", "2.0");
                 writer.WriteAttributeString("Domena", _Domena);
                writer.WriteEndElement();


                writer.WriteStartElement("Zprava");
                 writer.WriteAttributeString("Typ", nazev);

                 // An ID holding the "!" marker is left out; a found ID is written even when
                 // empty.
                 if (ID1_value != "!") { writer.WriteAttributeString("HlavniID", ID1_value); }
                 if (ID2_value != "!") { writer.WriteAttributeString("VedlejsiID", ID2_value); }

                writer.WriteEndElement();

                writer.WriteStartElement("Ucastnici");
                writer.WriteStartElement("Ucastnik");
                 writer.WriteAttributeString("Role", user_type);
                 writer.WriteAttributeString("Identifikator", user_identifier);
                 writer.WriteAttributeString("GuidScenare", scenario_guid);
                 writer.WriteAttributeString("DatumCas", obalka_datum_cas);
                 writer.WriteAttributeString("AplikaceID", _AplikaceID1);
                 writer.WriteAttributeString("AplikaceVerze", _AplikaceVerze1);
                writer.WriteEndElement();
                writer.WriteEndElement();
               
                writer.WriteStartElement("XmlZprava");
                 writer.WriteAttributeString("SignatureContext", "datacontent");
               
                // Placeholder text for Data, swapped for the raw signed document after the writer
                // closes. Writing the signed text here directly would escape its markup into
                // character data, which is why the swap is done on plain text.
                writer.WriteElementString("Data", "podepsany_xml_celsa");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.Flush();
                // The file must be closed before it is re-read below.
                writer.Close();


                //provedu nahrazeni retezce ukonceni elementu pro distributora;

                StreamReader read2 =new StreamReader(zdroj1);
                string text2 = read2.ReadToEnd();
                read2.Close();

                // String.Replace substitutes every occurrence of the placeholder, and the skeleton
                // contains it exactly once, inside Data. Result: Data holds the signed source's
                // root element without its XML declaration, which SignXmlFile_6 removed.
                string string_1 = text2.Replace("podepsany_xml_celsa", text_1);

                // FileMode.Create truncates zdroj1, so the skeleton is fully replaced by the
                // filled envelope.
                Stream outStream_1 = new FileStream(zdroj1, FileMode.Create);
                StreamWriter write_1 = new StreamWriter(outStream_1, System.Text.Encoding.UTF8);
                write_1.Write(string_1);
                write_1.Close();


                if (mes == true)
                {
                    MessageBox.Show("400  vytvor_obalku_2 Byl vytvoren soubor základní xml soubor s vloženým elementem <Data>podepsé xml z Celsy  " + zdroj1);
                }
                
                //zaheslovat
                RijndaelManaged encryptionKey = new RijndaelManaged();

                // zasifrovat

                XmlDocument xmlDoc_1 = new XmlDocument();

                // Keeping whitespace means the load and save here do not reformat the embedded
                // signed document before it is encrypted.
                xmlDoc_1.PreserveWhitespace = true;
                xmlDoc_1.Load(zdroj1);

                // Replaces the first element named Data with an EncryptedData element encrypted
                // under encryptionKey. A new RijndaelManaged has a 256-bit key, so the method URI
                // written is the aes256-cbc one that the receive methods look for.
                Encrypt_6(xmlDoc_1, "Data", encryptionKey);

                // zdroj2 holds the envelope with encrypted Data but no key information yet.
                xmlDoc_1.Save(zdroj2);


                if (mes == true)
                {
                    MessageBox.Show("500 Byl vytvoren soubor základní xml soubor symetricky zašifrované <Data>  " + zdroj2);
                }
                //vytvoreni souboru pro odeslani
                X509Certificate2 certZasifEnc = new X509Certificate2(cjs_k4, heslo_dekl);

                // The same random key object Encrypt_6 used; at the default size this is 32 bytes.
                byte[] RawDataKey = encryptionKey.Key;

                // RSA encryption of the symmetric key with the customs public key. The false
                // argument selects PKCS#1 v1.5 padding, matching the rsa-1_5 method URI written
                // below. The cast fails for a certificate whose key is not an
                // RSACryptoServiceProvider, and that exception reaches the outer catch.
                byte[] EncryptedKey = ((RSACryptoServiceProvider)certZasifEnc.PublicKey.Key).Encrypt(RawDataKey, false);
                String EncryptValue = Convert.ToBase64String(EncryptedKey);

                // Create the Element Section
                String strRSAOut = "";

                // Hand-built KeyInfo: an EncryptedKey carrying the encrypted key, its method, and
                // the customs certificate's issuer and decimal serial, so the receiver can tell
                // which certificate decrypts it. The values are concatenated in as plain text.
                strRSAOut = strRSAOut + "<KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">";


                strRSAOut = strRSAOut + "<EncryptedKey xmlns=\"http://www.w3.org/2001/04/xmlenc#\">";
                strRSAOut = strRSAOut + "<EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#rsa-1_5\" />";
                strRSAOut = strRSAOut + "<KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">";
                strRSAOut = strRSAOut + "<X509Data>";
                strRSAOut = strRSAOut + "<X509IssuerSerial>";
                strRSAOut = strRSAOut + "<X509IssuerName>" + Issuer + "</X509IssuerName>";
                strRSAOut = strRSAOut + "<X509SerialNumber>" + SerNumInt + "</X509SerialNumber>";
                strRSAOut = strRSAOut + "</X509IssuerSerial>";
                strRSAOut = strRSAOut + "</X509Data>";
                strRSAOut = strRSAOut + "</KeyInfo>";
                strRSAOut = strRSAOut + "<CipherData>";
                strRSAOut = strRSAOut + "<CipherValue>" + EncryptValue + "</CipherValue>";
                strRSAOut = strRSAOut + "</CipherData>";
                strRSAOut = strRSAOut + "</EncryptedKey>";
                strRSAOut = strRSAOut + "</KeyInfo>";

                // The block ends with an opening CipherData tag because it replaces that tag: the
                // original tag is consumed by Replace and reappears at the end of this text.
                strRSAOut = strRSAOut + "<CipherData>";

                if (mes == true)
                {
                    MessageBox.Show("600  " + zdroj2);

                }
                StreamReader read2_0 =new StreamReader(zdroj2);
                string xml_data_0 = read2_0.ReadToEnd();
                read2_0.Close();
                // Inserts KeyInfo just before EncryptedData's own CipherData. Example:
                // "<EncryptionMethod .../><CipherData><CipherValue>X" becomes "<EncryptionMethod
                // .../><KeyInfo>...</KeyInfo><CipherData><CipherValue>X". Replace scans only the
                // file text, so the CipherData inside the inserted block is not replaced again.
                string xml_data_1 = xml_data_0.Replace("<CipherData>", strRSAOut);

                // Final envelope; an existing cjs10 is overwritten.
                Stream outStream = new FileStream(cjs10, FileMode.Create);
                StreamWriter write2 = new StreamWriter(outStream, System.Text.Encoding.UTF8);
                write2.Write(xml_data_1);
                write2.Close();


                if (mes == true)
                {
                    MessageBox.Show("700 Finální výsledný soubor  [" + cjs10 + "]  ");
                }

                // Intermediate files are removed only on this success path. An early return or an
                // exception leaves them in the working folder.
                if (dells == true)
                {
                    File.Delete(zdroj);
                    File.Delete(zdroj1);
                    File.Delete(zdroj2);

                }

            }
            catch (Exception errmess)
            {
                // Any exception is shown twice, once plain and once with title and icon, and its
                // text becomes the return value.
                string message = "Došlo k neočekávané chybě: " + errmess.Message;
                MessageBox.Show(message);
                MessageBox.Show(message, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                chyba = message;
            }


            return chyba;
        }



        /// <summary>
        /// Creates a version 3 envelope (root EcrEnvelope) with the same checks, signing,
        /// encryption and key insertion as vytvor_obalku_2. The envelope uses English element and
        /// attribute names, the participant role is "declarant", and signing always uses hash code
        /// 2 (SHA-256), whatever hasalg holds. Returns an empty string on success or message text,
        /// with the GUIDs in vh_01 and vh_02.
        /// </summary>
        public string vytvor_obalku_3(ref string prac_adr, string cjs_1, string cjs10, string cjs_k1, string h_dekl, string cjs_k4, ref string vh_01, ref string vh_02, bool dells, string Ident1, int hasalg, string _Domena, string _AplikaceID1, string _AplikaceVerze1, string prvnich_8_znaku_guidu_pro_zamenu)
        {
            // Debug trace switch as in vytvor_obalku_2; the step messages still carry that
            // method's name.
            bool mes = File.Exists(@"mes.txt");

            string chyba = "";

            try
            {

                if (mes == true)
                {
                    MessageBox.Show("1 vytvor_obalku_2");
                }
                //pokud je prac_address prazdny, pouziji se dasny tempo, jinak se pouzije
                //adresar nastaveny uzivatelem                
                if (prac_adr.Length == 0)
                {
                    prac_adr = System.IO.Path.GetTempPath();
                }


                bool exists = System.IO.Directory.Exists(prac_adr);

                if (exists == false)
                {
                    DialogResult dr = MessageBox.Show("Pracovní složka  [" + prac_adr + "]  nebyla nalezena." + Convert.ToChar(13) + " Má se nyní vytvořit?", "Pozor", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes)
                    {
                        System.IO.Directory.CreateDirectory(prac_adr);
                    }
                }

                exists = System.IO.Directory.Exists(prac_adr);
                if (exists == false)
                {
                    string chyba2 = "Pracovní složka  [" + prac_adr + "]  nebyla nalezena. Proces byl ukončen.";
                    return chyba2;
                }

                if (System.IO.File.Exists(cjs_1) == false)
                {
                    string chyba3 = "Soubor zdroje [" + cjs_1 + "] Nebyl nalezen. ";
                    return chyba3;
                }
                if (System.IO.File.Exists(cjs_k1) == false)
                {
                    string chyba3 = "Soubor soukromý klíč deklaranta [" + cjs_k1 + "] Nebyl nalezen. ";
                    return chyba3;
                }
                if (System.IO.File.Exists(cjs_k4) == false)
                {
                    string chyba3 = "Soubor veřejný klíč celní [" + cjs_k4 + "] Nebyl nalezen. ";
                    return chyba3;
                }


                string zdroj = prac_adr + "tg_380a_2.XML";
                string zdroj1 = prac_adr + "tg_380a_3.XML";
                string zdroj2 = prac_adr + "tg_380a_4.XML";




                //zjištění z externího souboru počtu dnů upozornění před expirací certifikátu celsa
                int Pocet_dni = 20;
                string f_pocet = System.IO.Directory.GetCurrentDirectory() + "\\dny_pred.txt";
                if (System.IO.File.Exists(f_pocet))
                {
                    string f_pocet2 = System.IO.File.ReadAllText(f_pocet, Encoding.Default);

                    Pocet_dni = System.Convert.ToInt32(f_pocet2);
                    if (Pocet_dni < 1)
                    {
                        Pocet_dni = 1;
                    }
                }


                string heslo_dekl = null;



                string envelope_guid = Guid.NewGuid().ToString();
                vh_01 = envelope_guid;



                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(cjs_1);

                XmlNode xmlRoot = xmlDoc.DocumentElement;
                string message_type = xmlRoot.Name;

                string nazev = message_type;

                XmlNode xmlID1 = xmlDoc.SelectSingleNode(message_type + "/AOSD/AOSD01");
                string ID1_value = "!";
                if (xmlID1 != null)
                {
                    ID1_value = xmlID1.InnerText;
                }
                else
                {
                    xmlID1 = xmlDoc.SelectSingleNode(message_type + "/H/H01");
                    if (xmlID1 != null) ID1_value = xmlID1.InnerText;
                    else
                    {
                        xmlID1 = xmlDoc.SelectSingleNode(message_type + "/H/POZ01");
                        if (xmlID1 != null) ID1_value = xmlID1.InnerText;
                    }

                }


                XmlNode xmlID2 = xmlDoc.SelectSingleNode(message_type + "/AOSD/AOSD02");
                string ID2_value = "!";
                if (xmlID2 != null)
                {
                    ID2_value = xmlID2.InnerText;
                }
                else
                {
                    xmlID2 = xmlDoc.SelectSingleNode(message_type + "/H/H02");
                    if (xmlID2 != null) ID2_value = xmlID2.InnerText;

                }

                if (ID1_value == "!" && ID2_value == "!")
                {
                    return "Nemáte vyplněné hlavní a vedlejší ID ";
                }


                // The role text differs from version 2, which writes "deklarant" here.
                string user_type = "declarant";
                string user_identifier = Ident1;

                string scenario_guid = Guid.NewGuid().ToString();
                vh_02 = scenario_guid;


                if (prvnich_8_znaku_guidu_pro_zamenu.Length > 0)
                {
                    if (prvnich_8_znaku_guidu_pro_zamenu.Length == 8)
                    {
                        vh_02 = prvnich_8_znaku_guidu_pro_zamenu + scenario_guid.Substring(8, scenario_guid.Length - 8);
                        scenario_guid = vh_02;
                    }
                    else
                    {
                        MessageBox.Show("Chybně zadaný parametr, nesedí délka řetezce, pro záměnu prvních 8 znaků Guidu scénáře.");
                    }
                }



                string obalka_datum_cas = vrat_datum_cas();



                if (h_dekl.Length <= 0)
                {
                    h_dekl = null;
                }



                if (mes == true)
                {
                    MessageBox.Show("41 vytvor_obalku_2  veřejný celní klíče certifikát " + cjs_k4);
                }

                X509Certificate2 cert = new X509Certificate2(cjs_k4, heslo_dekl);
                X509Certificate2 publicCert = new X509Certificate2(cert);

                string Issuer = publicCert.Issuer;
                string SerNumInt = seriove_cislo(publicCert).ToString();


                //provedu kontrolu platnosti 
                if (System.DateTime.Now.Date > publicCert.NotAfter)
                {
                    return "Celní veřejný klíč " + publicCert.Subject + " má prošlý datum platnosti, která zkončila dne " + publicCert.NotAfter.ToString();

                }


                if (System.DateTime.Now.AddDays(Pocet_dni) > publicCert.NotAfter)
                {
                    MessageBox.Show("Platnost certikátu Celní správy ČR" + '\r' + "bude ukončena dne " + publicCert.NotAfter.ToString() + '\r' + '\r' + '\r' + "Informace o certifikátu:" + '\r' + publicCert.Subject + " " + publicCert.Issuer, "Platnost certikátu");

                }



                if (mes == true)
                {
                    MessageBox.Show("51 vytvor_obalku_2  soukromý certifikát " + cjs_k1);
                    MessageBox.Show("52 vytvor_obalku_2  soukromý certifikát heslo      " + h_dekl);

                }
                X509Certificate2 cert2 = new X509Certificate2(cjs_k1, h_dekl);
                X509Certificate2 publicCert2 = new X509Certificate2(cert2);

                if (mes == true)
                {
                    BigInteger int_num = seriove_cislo(publicCert2);
                    string cert_udaje = "X509 Version {0}  " +
                        publicCert2.Version + '\r' +
                        "1     " + publicCert2.Subject + '\r' +
                        "2     " + publicCert2.Issuer + '\r' +
                        "3     " + publicCert2.SerialNumber + "   " + int_num + '\r' +
                        "4     " + publicCert2.NotBefore + '\r' +
                        "5     " + publicCert2.NotAfter + '\r' +
                        "6.1   " + publicCert2.SignatureAlgorithm.Value + '\r' +
                        "6.2   " + publicCert2.SignatureAlgorithm.FriendlyName + '\r' +
                        "7     " + publicCert2.PublicKey.EncodedParameters.Format(false) + '\r' +
                        "8     " + publicCert.GetFormat() + '\r' +
                        "9     " + cert.GetCertHashString() + '\r' +
                        "10    " + BitConverter.ToString(publicCert2.RawData) + '\r' +
                        "11    " + publicCert2.PublicKey.EncodedKeyValue.Format(false);

                    MessageBox.Show("Certifikát " + '\r' + '\r' + cert_udaje);

                }

                //provedu kontrolu platnosti 
                if (System.DateTime.Now.Date > publicCert2.NotAfter)
                {
                    return "Soukroný klíč deklaranta " + publicCert2.Subject + " má prošlý datum platnosti, která zkončila dne " + publicCert2.NotAfter.ToString();

                }


                if (System.DateTime.Now.AddDays(Pocet_dni) > publicCert2.NotAfter)
                {
                    MessageBox.Show("Platnost certikátu uživatele" + '\r' + "bude ukončena dne " + publicCert2.NotAfter.ToString() + '\r' + '\r' + '\r' + "Informace o certifikátu:" + '\r' + publicCert2.Subject + " " + publicCert2.Issuer, "Platnost certikátu");
                }


                if (mes == true)
                {
                    MessageBox.Show("100  vytvor_obalku_2  bude podepsání zprávy ");
                }
                //Podepsani
                string jmeno_cert2 = cjs_k1;
                string heslo_cert2 = h_dekl;
                X509Certificate2 x509cert2 = new X509Certificate2(jmeno_cert2, heslo_cert2);

                // The hash code is fixed at 2, so version 3 envelopes are always signed with
                // RSA-SHA256 and SHA-256 digests.
                string cesta_k_podp_xml_souboru = SignXmlFile_6(cjs_1, zdroj, x509cert2, 2);

                if (cesta_k_podp_xml_souboru.Length > 0)
                {
                    return cesta_k_podp_xml_souboru;
                }


                //nachystat to sifrování

                if ((mes == true) ^ (File.Exists(@"mes2.txt")) == true)
                {
                    MessageBox.Show("120  podepsaný XML soubor . " + zdroj);
                }
                StreamReader read_1 = new StreamReader(zdroj);
                string text_1 = read_1.ReadToEnd();
                read_1.Close();


                if (mes == true)
                {
                    MessageBox.Show("300  vytvor_obalku_2  ");
                }



                //Změny XML pro obálku 3

                XmlTextWriter writer = new XmlTextWriter(zdroj1, System.Text.Encoding.UTF8);

                writer.Formatting = Formatting.None;
                // Version 3 names for the version 2 elements: EcrObalka becomes EcrEnvelope,
                // Hlavicka Header, Zprava MessageMetadata, Ucastnici Participants and XmlZprava
                // XmlMessage. The header carries no version attribute.
                writer.WriteStartElement("EcrEnvelope");
                writer.WriteAttributeString("xmlns", "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0");
                writer.WriteStartElement("Header");
                writer.WriteAttributeString("EnvelopeGuid", envelope_guid);
                writer.WriteAttributeString("Domain", _Domena);
                writer.WriteEndElement();

                writer.WriteStartElement("MessageMetadata");
                writer.WriteAttributeString("Type", nazev);

                // PrimaryID and SecondaryID take the place of HlavniID and VedlejsiID, with the
                // same "!" rule.
                if (ID1_value != "!") { writer.WriteAttributeString("PrimaryID", ID1_value); }
                if (ID2_value != "!") { writer.WriteAttributeString("SecondaryID", ID2_value); }

                writer.WriteEndElement();

                writer.WriteStartElement("Participants");
                writer.WriteStartElement("Participant");
                writer.WriteAttributeString("Role", user_type);
                writer.WriteAttributeString("Identification", user_identifier);
                writer.WriteAttributeString("ScenarioGuid", scenario_guid);
                writer.WriteAttributeString("DateAndTime", obalka_datum_cas);
                writer.WriteAttributeString("ApplicationName", _AplikaceID1);
                writer.WriteAttributeString("ApplicationVersion", _AplikaceVerze1);
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("XmlMessage");
                writer.WriteAttributeString("SignatureContext", "datacontent");

                // The Data element keeps its name in version 3, so Encrypt_6 is called with "Data"
                // for both formats.
                writer.WriteElementString("Data", "podepsany_xml_celsa");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.Flush();
                writer.Close();


                //provedu nahrazeni retezce ukonceni elementu pro distributora;

                StreamReader read2 = new StreamReader(zdroj1);
                string text2 = read2.ReadToEnd();
                read2.Close();

                // Same text substitution of the signed document into Data as in version 2.
                string string_1 = text2.Replace("podepsany_xml_celsa", text_1);

                Stream outStream_1 = new FileStream(zdroj1, FileMode.Create);
                StreamWriter write_1 = new StreamWriter(outStream_1, System.Text.Encoding.UTF8);
                write_1.Write(string_1);
                write_1.Close();


                if (mes == true)
                {
                    MessageBox.Show("400  vytvor_obalku_2 Byl vytvoren soubor základní xml soubor s vloženým elementem <Data>podepsé xml z Celsy  " + zdroj1);
                }

                //zaheslovat
                RijndaelManaged encryptionKey = new RijndaelManaged();

                // zasifrovat

                XmlDocument xmlDoc_1 = new XmlDocument();

                xmlDoc_1.PreserveWhitespace = true;
                xmlDoc_1.Load(zdroj1);

                // Encrypts the first Data element with a fresh 256-bit Rijndael key.
                Encrypt_6(xmlDoc_1, "Data", encryptionKey);

                xmlDoc_1.Save(zdroj2);


                if (mes == true)
                {
                    MessageBox.Show("500 Byl vytvoren soubor základní xml soubor symetricky zašifrované <Data>  " + zdroj2);
                }
                //vytvoreni souboru pro odeslani
                X509Certificate2 certZasifEnc = new X509Certificate2(cjs_k4, heslo_dekl);

                byte[] RawDataKey = encryptionKey.Key;

                // PKCS#1 v1.5 key transport to the customs certificate, as in version 2.
                byte[] EncryptedKey = ((RSACryptoServiceProvider)certZasifEnc.PublicKey.Key).Encrypt(RawDataKey, false);
                String EncryptValue = Convert.ToBase64String(EncryptedKey);

                // Create the Element Section
                String strRSAOut = "";

                strRSAOut = strRSAOut + "<KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">";


                strRSAOut = strRSAOut + "<EncryptedKey xmlns=\"http://www.w3.org/2001/04/xmlenc#\">";
                strRSAOut = strRSAOut + "<EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#rsa-1_5\" />";
                strRSAOut = strRSAOut + "<KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">";
                strRSAOut = strRSAOut + "<X509Data>";
                strRSAOut = strRSAOut + "<X509IssuerSerial>";
                strRSAOut = strRSAOut + "<X509IssuerName>" + Issuer + "</X509IssuerName>";
                strRSAOut = strRSAOut + "<X509SerialNumber>" + SerNumInt + "</X509SerialNumber>";
                strRSAOut = strRSAOut + "</X509IssuerSerial>";
                strRSAOut = strRSAOut + "</X509Data>";
                strRSAOut = strRSAOut + "</KeyInfo>";
                strRSAOut = strRSAOut + "<CipherData>";
                strRSAOut = strRSAOut + "<CipherValue>" + EncryptValue + "</CipherValue>";
                strRSAOut = strRSAOut + "</CipherData>";
                strRSAOut = strRSAOut + "</EncryptedKey>";
                strRSAOut = strRSAOut + "</KeyInfo>";

                strRSAOut = strRSAOut + "<CipherData>";

                if (mes == true)
                {
                    MessageBox.Show("600  " + zdroj2);

                }
                StreamReader read2_0 = new StreamReader(zdroj2);
                string xml_data_0 = read2_0.ReadToEnd();
                read2_0.Close();
                // Same KeyInfo insertion before the first CipherData tag of the encrypted file.
                string xml_data_1 = xml_data_0.Replace("<CipherData>", strRSAOut);

                Stream outStream = new FileStream(cjs10, FileMode.Create);
                StreamWriter write2 = new StreamWriter(outStream, System.Text.Encoding.UTF8);
                write2.Write(xml_data_1);
                write2.Close();


                if (mes == true)
                {
                    MessageBox.Show("700 Finální výsledný soubor  [" + cjs10 + "]  ");
                }

                if (dells == true)
                {
                    File.Delete(zdroj);
                    File.Delete(zdroj1);
                    File.Delete(zdroj2);

                }

            }
            catch (Exception errmess)
            {
                string message = "Došlo k neočekávané chybě: " + errmess.Message;
                MessageBox.Show(message);
                MessageBox.Show(message, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                chyba = message;
            }


            return chyba;
        }

        //********************************************************************
        public string vrat_datum_cas()
        {
            // Each part comes from a separate DateTime.Now call and gets a leading zero below 10.
            // Example: month 3, day 7, hour 9, minute 5 and second 0 give "-03-07T09:05:00" after
            // the year.
            int rok = DateTime.Now.Year;
            int mesic = DateTime.Now.Month;
            int den = DateTime.Now.Day;

            int hod = DateTime.Now.Hour;
            int minuta = DateTime.Now.Minute;
            int sekunda = DateTime.Now.Second;

            string m_txt = "";
            string d_txt = "";
            string h_txt = "";
            string i_txt = "";
            string s_txt = "";

            if (mesic < 10) m_txt = "0";
            if (den < 10) d_txt = "0";
            if (hod < 10) h_txt = "0";
            if (minuta < 10) i_txt = "0";
            if (sekunda < 10) s_txt = "0";

            string retez = "";
            retez = rok.ToString() + "-" + m_txt + mesic.ToString() + "-" + d_txt + den.ToString() + "T" + h_txt + hod.ToString() + ":" + i_txt + minuta.ToString() + ":" + s_txt + sekunda.ToString();


            return retez;
        }



        //********************************************************************

        public static string SignXmlFile_6(string FileName, string SignedFileName, X509Certificate2 cert, int hash_alg)
        {
            // Signs FileName with an enveloped XML signature over the whole document and writes
            // the result to SignedFileName; the signature, with the certificate, becomes the root
            // element's last child. Returns an empty string on success, or error text when any
            // step throws. Exceptions never leave the method, and the error box appears only in
            // debug mode.
            string chyba = "";

            bool mes = File.Exists(@"mes.txt");

            if (mes == true)
            {
                MessageBox.Show("1  SignXmlFile_6");
            }
            try
            {
                // Null arguments throw inside the try, so they too come back as error text.
                if (null == FileName)
                    throw new ArgumentNullException("FileName");
                if (null == SignedFileName)
                    throw new ArgumentNullException("SignedFileName");
                if (null == cert)
                    throw new ArgumentNullException("cert");

                XmlDocument Doc = new XmlDocument();
                // Insignificant whitespace is dropped on load, so the signature covers the compact
                // form that is written out.
                Doc.PreserveWhitespace = false;


                if (mes == true)
                {
                    MessageBox.Show("10  SignXmlFile_6");
                }
               

                // Read through an XmlTextReader that is disposed right after loading.
                using (XmlTextReader xmltr = new XmlTextReader(FileName))
                    Doc.Load(xmltr);

                SignedXml signedXml =new SignedXml(Doc);

                if (mes == true)
                {
                    MessageBox.Show("20  SignXmlFile_6");
                }

                // cert.PrivateKey is null for a certificate loaded without its private key;
                // ComputeSignature then throws, and the failure comes back as error text.
                signedXml.SigningKey = cert.PrivateKey;

                if (mes == true)
                {
                    MessageBox.Show("30  SignXmlFile_6");
                }

                // Code 2 switches SignatureMethod to RSA-SHA256; otherwise SignedXml chooses the
                // method from its defaults.
                if (hash_alg == 2)
                {
                    signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

                }
                if (mes == true)
                {
                    MessageBox.Show("40  SignXmlFile_6");
                }


                Reference reference = new Reference();

                // An empty URI references the whole containing document.
                reference.Uri = "";

                if (mes == true)
                {
                    MessageBox.Show("50  SignXmlFile_6");
                }


                // The digest method matches the signature method: SHA-256 for code 2, the default
                // otherwise.
                if (hash_alg == 2)
                {
                    reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
                }

                if (mes == true)
                {
                    MessageBox.Show("60 SignXmlFile_6");
                }

                // Add an enveloped transformation to the reference.
                XmlDsigEnvelopedSignatureTransform env =new XmlDsigEnvelopedSignatureTransform();
                // The enveloped transform drops the Signature element from what is digested.
                // Without it, appending the signature into the signed document would change the
                // digest and break verification.
                reference.AddTransform(env);
              
                if (mes == true)
                {
                    MessageBox.Show("70  SignXmlFile_6");
                }

                // Add the reference to the SignedXml object.
                signedXml.AddReference(reference);


                // Create a new KeyInfo object
                KeyInfo keyInfo = new KeyInfo();

                // Load the certificate into a KeyInfoX509Data object
                // and add it to the KeyInfo object.
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                // The signer's certificate goes into KeyInfo as X509Data, so the signed file
                // carries the public part needed to check it.
                signedXml.KeyInfo = keyInfo;


                if (mes == true)
                {
                    MessageBox.Show("100  SignXmlFile_6");
                }
              

                // lets compute the signature
                signedXml.ComputeSignature();

                if (mes == true)
                {
                    MessageBox.Show("110  SignXmlFile_6");
                }
               


                // Get the XML representation of the signature and save
                // it to an XmlElement object.
                XmlElement xmlDigitalSignature = signedXml.GetXml();

                // Append the element to the XML document.
                Doc.DocumentElement.AppendChild(Doc.ImportNode(xmlDigitalSignature, true));



                if (mes == true)
                {
                    MessageBox.Show("130  SignXmlFile_6");
                }
               

                // The XML declaration is removed because callers paste this file's text inside the
                // envelope's Data element, where a declaration would make the envelope invalid
                // XML.
                if (Doc.FirstChild is XmlDeclaration)
                {
                    Doc.RemoveChild(Doc.FirstChild);
                }


                if (mes == true)
                {
                    MessageBox.Show("160  SignXmlFile_6");
                }
               


                // Save the signed XML document to a file specified
                // using the passed string.
                using (XmlTextWriter xmltw = new XmlTextWriter(SignedFileName, new UTF8Encoding(false)))
                {
                    // UTF-8 without a byte order mark; Doc.WriteTo writes the nodes as loaded,
                    // with no indentation added.
                    Doc.WriteTo(xmltw);
                    xmltw.Close();
                }


                if (mes == true)
                {
                    MessageBox.Show("200  SignXmlFile_6");
                }
               
                
            }
            catch (Exception errmess)
            {

                // Error text starts with a fixed prefix followed by the exception message; callers
                // return any non-empty value as their own error.
                chyba = "V průběhu podepisování zprávy došlo k chybě  : " + errmess.Message;

                if (mes == true)
                {
                    MessageBox.Show(chyba, "Enveloper.NET - Chyba podpisu", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }


            return chyba;
        }




        /// <summary>
        /// Encrypts the first element named ElementName in place: the whole element, tags included,
        /// is encrypted with Key. It is replaced by an EncryptedData element whose Type marks
        /// element encryption and whose EncryptionMethod URI names the cipher. The key itself is
        /// not written; the callers add it afterwards as an RSA-encrypted KeyInfo.
        /// </summary>
        public static void Encrypt_6(XmlDocument Doc, string ElementName, SymmetricAlgorithm Key)
        {
            // Check the arguments.  
            if (Doc == null)
                throw new ArgumentNullException("Doc");
            if (ElementName == null)
                throw new ArgumentNullException("ElementToEncrypt");
            if (Key == null)
                throw new ArgumentNullException("Alg");

            ////////////////////////////////////////////////
            // Find the specified element in the XmlDocument
            // object and create a new XmlElemnt object.
            ////////////////////////////////////////////////
            XmlElement elementToEncrypt = Doc.GetElementsByTagName(ElementName)[0] as XmlElement;

            // Throw an XmlException if the element was not found.
            if (elementToEncrypt == null)
            {
                // Indexing an empty node list gives null, which lands here when no element has
                // that name.
                throw new XmlException("The specified element was not found");

            }

            //////////////////////////////////////////////////
            // Create a new instance of the EncryptedXml class
            // and use it to encrypt the XmlElement with the
            // symmetric key.
            //////////////////////////////////////////////////
            EncryptedXml eXml = new EncryptedXml();


            /////////////////////////////////////////////////
            // Encrypt the element.
            /////////////////////////////////////////////////
            byte[] encryptedElement = eXml.EncryptData(elementToEncrypt, Key, false);

            /////////////////////////////////////////////////
            // Construct an EncryptedData object and populate
            // it with the desired encryption information.
            /////////////////////////////////////////////////
            EncryptedData edElement = new EncryptedData();
            // Marks that a whole element, not only its content, was encrypted; this matches the
            // false content argument passed to EncryptData and ReplaceElement.
            edElement.Type = EncryptedXml.XmlEncElementUrl;


            string encryptionMethod = null;


            // TripleDES is tested before DES and Rijndael, and only these three families are
            // accepted. A key object of another type, for example one derived from Aes but not
            // from Rijndael, throws.
            if (Key is TripleDES)
            {
                encryptionMethod = EncryptedXml.XmlEncTripleDESUrl;
            }
            else if (Key is DES)
            {
                encryptionMethod = EncryptedXml.XmlEncDESUrl;
            }
            else if (Key is Rijndael)
            {
                // The Rijndael URI follows the key size: 128, 192 or 256 bits map to the AES URI
                // of the same size.
                switch (Key.KeySize)
                {
                    case 128:
                        encryptionMethod = EncryptedXml.XmlEncAES128Url;
                        break;
                    case 192:
                        encryptionMethod = EncryptedXml.XmlEncAES192Url;
                        break;
                    case 256:
                        encryptionMethod = EncryptedXml.XmlEncAES256Url;
                        break;
                }
            }
            else
            {
                // Throw an exception if the transform is not in the previous categories
                throw new CryptographicException("The specified algorithm is not supported for XML Encryption.");
            }
            edElement.EncryptionMethod = new EncryptionMethod(encryptionMethod);



            // Add the encrypted element data to the  
            // EncryptedData object.
            edElement.CipherData.CipherValue = encryptedElement;

            ///////////////////////////////////////////////////
            // Replace the element from the original XmlDocument
            // object with the EncryptedData element.
            ///////////////////////////////////////////////////
            EncryptedXml.ReplaceElement(elementToEncrypt, edElement, false);

        }



        // Verify the signature of an XML file and return the result.

        public static bool VerifyXmlFile6(String FileName, String CertificateSubject)
        {
            // Check the arguments.  
            if (null == FileName)
                throw new ArgumentNullException("FileName");

            // Verification uses the public key from the certificate at this fixed path.
            string cerpath = @"c:\posta\e_dovoz\klice\celni\kom_public_export.cer";
            string passw = null;
            X509Certificate2 cert = new X509Certificate2(cerpath, passw);
            // The cast requires an RSA key of this provider type. The first Signature element in
            // the file is then checked against this key alone, with no certificate chain check.
            // Load and signature errors propagate to the caller.
            RSACryptoServiceProvider Key = (RSACryptoServiceProvider)cert.PublicKey.Key;

            // Create a new XML document.
            XmlDocument xmlDocument = new XmlDocument();
            // No resolver, so external DTDs and entities referenced by the file are not fetched.
            xmlDocument.XmlResolver = null;

            // Load the passed XML file using its name.
            xmlDocument.Load(FileName);

            // Create a new SignedXml object and pass it
            // the XML document class.
            SignedXml signedXml = new SignedXml(xmlDocument);

            // Find the "Signature" node and create a new
            // XmlNodeList object.
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Signature");

            // Load the signature node.
            signedXml.LoadXml((XmlElement)nodeList[0]);

            // Check the signature against the customs key and return the result.
            return signedXml.CheckSignature(Key);


        }
        //******************************************************************************************************
        public string napln_hodnoty_z_xml(string cjs1, string cjs2, ref string h_009, ref string h_010, ref string h_011, ref string h_012, ref string h_013, ref string h_014, ref string h_015, ref string h_016, ref string h_017, ref string h_018, ref string h_019, ref bool h_020)
        {

            // Reads version 2 envelope fields. The file text is stripped of namespace declarations
            // and ns0: prefixes, saved as cjs2 and parsed from there, so plain unprefixed paths
            // such as EcrObalka/Zprava match. Outputs: h_009 root name, h_010 message type, h_011
            // to h_014 error fields, h_015 data cipher URI, h_016 key cipher URI, h_017 issuer,
            // h_018 serial, h_019 encrypted key, h_020 plain Data present. Absent fields keep the
            // caller's values; it always returns an empty string and lets exceptions through.
            StreamReader stream9 = new StreamReader(cjs1);
            string s1 = stream9.ReadToEnd();
            stream9.Close();



            //***************************************************
            
            string s2 = s1.Replace("xmlns=\"http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0\"", "");
            s2 = s2.Replace("xmlns=\"http://www.w3.org/2001/04/xmlenc#\"", "");
            s2 = s2.Replace("xmlns=\"http://www.w3.org/2000/09/xmldsig#\"", "");
            s2 = s2.Replace("xmlns=\"http://www.w3.org/2001/04/xmlenc#\"", "");
            s2 = s2.Replace("xmlns=\"http://www.w3.org/2000/09/xmldsig#\"", "");
            s2 = s2.Replace("xmlns:ns0=\"http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0\"", "");
            s2 = s2.Replace("xmlns:xsig=\"http://www.w3.org/2000/09/xmldsig#\"", "");
            s2 = s2.Replace("xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\"", "");
            // Runs after the xmlns:ns0 declaration is removed, so no undeclared prefix is left
            // behind: "<ns0:EcrObalka>" becomes "<EcrObalka>".
            s2 = s2.Replace("ns0:", "");


            // A StreamWriter opened on a path writes UTF-8 without a byte order mark, and
            // WriteLine adds a trailing newline; cjs2 is overwritten.
            StreamWriter stream8 = new StreamWriter(cjs2);
            stream8.WriteLine(s2);
            stream8.Close();
            //*****************************************************

            XmlDocument xmlDoc = new XmlDocument();
            // No resolver, so a DOCTYPE reference in the received file is not followed.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(cjs2);
            XmlNode xmlRoot = xmlDoc.DocumentElement;

            //*********************************************************************
            h_009 = xmlRoot.Name;
            //********************************************** vyhodnoceni *******************************************


            XmlNode wNode_1 = xmlDoc.SelectSingleNode("EcrObalka/Zprava");

            // Only the Typ attribute of Zprava is read; the console line is a trace.
            if (wNode_1 != null)
            {
                Console.WriteLine("EcrObalka/Zprava ................................................................. ");
                foreach (XmlAttribute wAttribute in wNode_1.Attributes)
                {
                    if (wAttribute.Name == "Typ")
                    {
                        h_010 = wAttribute.Value;
                    }
                }
            }
            XmlNode wNode_2 = xmlDoc.SelectSingleNode("EcrObalka/Ucastnici/Ucastnik");

            if (wNode_2 != null)
            {
                Console.WriteLine("EcrObalka/Ucastnici/Ucastnik ................................................................. ");
            }


            // The error details are attributes of Chyba/PopisChyby. Names are matched exactly, and
            // attributes with other names are ignored.
            XmlNode wNode_3 = xmlDoc.SelectSingleNode("EcrObalka/Chyba/PopisChyby");
            if (wNode_3 != null)
            {
                foreach (XmlAttribute wAttribute in wNode_3.Attributes)
                {
                    if (wAttribute.Name == "Kod")
                    {
                        h_011 = wAttribute.Value;
                    }
                    else
                        if (wAttribute.Name == "GuidPuvodniObalky")
                        {
                            h_012 = wAttribute.Value;
                        }
                        else
                            if (wAttribute.Name == "TypChyby")
                            {
                                h_013 = wAttribute.Value;
                            }
                            else
                                if (wAttribute.Name == "Popis")
                                {
                                    h_014 = wAttribute.Value;
                                }
                }
            }

            XmlNode xnode = xmlDoc.SelectSingleNode("EcrObalka/XmlZprava/Data");

            // A Data element directly under XmlZprava means the payload is not encrypted, since an
            // encrypted envelope has EncryptedData there instead. The receive methods use this
            // flag to skip all key handling.
            if (xnode != null)
            {
                h_020 = true;
            }
            else
            {
                h_020 = false;
            }
            //****************************************************
            XmlNode wNode_11 = xmlDoc.SelectSingleNode("EcrObalka/XmlZprava/EncryptedData/EncryptionMethod");
            // Cipher of the payload, a URI ending in #aes256-cbc or #tripledes-cbc when produced
            // by the create methods; the receive methods choose the symmetric algorithm by that
            // ending.
            if (wNode_11 != null)
            {
                foreach (XmlAttribute wAttribute in wNode_11.Attributes)
                {
                    if (wAttribute.Name == "Algorithm")
                    {
                        h_015 = wAttribute.Value;
                    }

                }
            }
            // Cipher used for the symmetric key inside EncryptedKey.
            XmlNode wNode_12 = xmlDoc.SelectSingleNode("EcrObalka/XmlZprava/EncryptedData/KeyInfo/EncryptedKey/EncryptionMethod");
            if (wNode_12 != null)
            {
                foreach (XmlAttribute wAttribute in wNode_12.Attributes)
                {
                    if (wAttribute.Name == "Algorithm")
                    {
                        h_016 = wAttribute.Value;
                    }
                }
            }
            // Issuer and serial identify the certificate the key was encrypted for; the serial is
            // decimal text, as written by the create methods.
            XmlNode wNode_13 = xmlDoc.SelectSingleNode("EcrObalka/XmlZprava/EncryptedData/KeyInfo/EncryptedKey/KeyInfo/X509Data/X509IssuerSerial/X509IssuerName");
            if (wNode_13 != null)
            {
                h_017 = wNode_13.InnerText;
            }

            XmlNode wNode_14 = xmlDoc.SelectSingleNode("EcrObalka/XmlZprava/EncryptedData/KeyInfo/EncryptedKey/KeyInfo/X509Data/X509IssuerSerial/X509SerialNumber");
            if (wNode_14 != null)
            {
                h_018 = wNode_14.InnerText;
            }
            // Base64 text of the encrypted symmetric key.
            XmlNode wNode_15 = xmlDoc.SelectSingleNode("EcrObalka/XmlZprava/EncryptedData/KeyInfo/EncryptedKey/CipherData/CipherValue");
            if (wNode_15 != null)
            {
                h_019 = wNode_15.InnerText;
            }



            return "";
        }
        //*******************************************************************************************************

        public string napln_hodnoty_z_xml_obalka_3(string cjs1, string cjs2, ref string h_009, ref string h_010, ref string h_011, ref string h_012, ref string h_013, ref string h_014, ref string h_015, ref string h_016, ref string h_017, ref string h_018, ref string h_019, ref bool h_020)
        {

            // Reads the same fields from either format by stripping both the version 2 and the
            // version 3 namespaces, then uses version 3 paths. MessageMetadata/@Type goes to
            // h_010, and the Error element's own attributes Code, EnvelopeGuid, Type and
            // Description go to h_011 to h_014. XmlMessage/Data presence sets h_020, and the
            // EncryptedData fields are read as in version 2. Absent fields keep their incoming
            // values, and the return value is always empty.
            StreamReader stream9 = new StreamReader(cjs1);
            string s1 = stream9.ReadToEnd();
            stream9.Close();


                //***************************************************

                string s2 = s1.Replace("xmlns=\"http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0\"", "");
                s2 = s2.Replace("xmlns=\"http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0\"", "");
                s2 = s2.Replace("xmlns=\"http://www.w3.org/2001/04/xmlenc#\"", "");
                s2 = s2.Replace("xmlns=\"http://www.w3.org/2000/09/xmldsig#\"", "");
                s2 = s2.Replace("xmlns=\"http://www.w3.org/2001/04/xmlenc#\"", "");
                s2 = s2.Replace("xmlns=\"http://www.w3.org/2000/09/xmldsig#\"", "");
                s2 = s2.Replace("xmlns:ns0=\"http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0\"", "");
                // Both prefixed declaration forms are removed before the prefix strip below, so no
                // ns0: element is left without a declaration.
                s2 = s2.Replace("xmlns:ns0=\"http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0\"", "");
                s2 = s2.Replace("xmlns:xsig=\"http://www.w3.org/2000/09/xmldsig#\"", "");
                s2 = s2.Replace("xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\"", "");
                s2 = s2.Replace("ns0:", "");


            StreamWriter stream8 = new StreamWriter(cjs2);
                stream8.WriteLine(s2);
                stream8.Close();
                //*****************************************************

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // Loaded from the stripped copy; the received file itself is untouched.
                xmlDoc.Load(cjs2);
                XmlNode xmlRoot = xmlDoc.DocumentElement;

            //*********************************************************************
            h_009 = xmlRoot.Name;
            //********************************************** vyhodnoceni *******************************************

            XmlNode wNode_1 = xmlDoc.SelectSingleNode("EcrEnvelope/MessageMetadata");


            // Type here is the message type; the attribute of the same name on Error is the error
            // type and goes to h_013.
            if (wNode_1 != null)
                {
                   
                foreach (XmlAttribute wAttribute in wNode_1.Attributes)
                    {
                       if (wAttribute.Name == "Type")
                        {
                            h_010 = wAttribute.Value;
                        }
                    }
                }

                XmlNode wNode_3 = xmlDoc.SelectSingleNode("EcrEnvelope/Error");

            if (wNode_3 != null)
                {
                    foreach (XmlAttribute wAttribute in wNode_3.Attributes)
                    {
                    if (wAttribute.Name == "Code")
                    {
                            h_011 = wAttribute.Value;
                        }
                        else
                        if (wAttribute.Name == "EnvelopeGuid")
                        {
                            h_012 = wAttribute.Value;
                        }
                            else
                                if (wAttribute.Name == "Type")
                                {
                                    h_013 = wAttribute.Value;
                                }
                                else
                                    if (wAttribute.Name == "Description")
                                    {
                                        h_014 = wAttribute.Value;
                                    }
                    }
                }

            // Plain Data under XmlMessage marks an unencrypted payload.
            XmlNode xnode = xmlDoc.SelectSingleNode("EcrEnvelope/XmlMessage/Data");

            if (xnode != null)
                {
                    h_020 = true;
                }
                else
                {
                    h_020 = false;
                }
                //****************************************************
            XmlNode wNode_11 = xmlDoc.SelectSingleNode("EcrEnvelope/XmlMessage/EncryptedData/EncryptionMethod");

            if (wNode_11 != null)
                {
                    foreach (XmlAttribute wAttribute in wNode_11.Attributes)
                    {
                        if (wAttribute.Name == "Algorithm")
                        {
                            h_015 = wAttribute.Value;
                        }

                    }
                }
                XmlNode wNode_12 = xmlDoc.SelectSingleNode("EcrEnvelope/XmlMessage/EncryptedData/KeyInfo/EncryptedKey/EncryptionMethod");

            if (wNode_12 != null)
                {
                    foreach (XmlAttribute wAttribute in wNode_12.Attributes)
                    {
                        if (wAttribute.Name == "Algorithm")
                        {
                            h_016 = wAttribute.Value;
                        }
                    }
                }
                XmlNode wNode_13 = xmlDoc.SelectSingleNode("EcrEnvelope/XmlMessage/EncryptedData/KeyInfo/EncryptedKey/KeyInfo/X509Data/X509IssuerSerial/X509IssuerName");
            if (wNode_13 != null)
                {
                    h_017 = wNode_13.InnerText;
                }

                XmlNode wNode_14 = xmlDoc.SelectSingleNode("EcrEnvelope/XmlMessage/EncryptedData/KeyInfo/EncryptedKey/KeyInfo/X509Data/X509IssuerSerial/X509SerialNumber");
            if (wNode_14 != null)
                {
                    h_018 = wNode_14.InnerText;
                }
                XmlNode wNode_15 = xmlDoc.SelectSingleNode("EcrEnvelope/XmlMessage/EncryptedData/KeyInfo/EncryptedKey/CipherData/CipherValue");
            if (wNode_15 != null)
                {
                    h_019 = wNode_15.InnerText;
                }



                return "";
            }
        //******************************************************************************************************

        public static bool jeretezobsazenvretezci(string retezec, string regVyraz)
        {
            // regVyraz is a regular expression, not a literal. The callers' patterns such as
            // "#aes256-cbc" contain no special characters and so act as plain substrings. A null
            // retezec throws.
            Regex regex = new Regex(regVyraz);
            Match match = regex.Match(retezec);
            return match.Success;
        }


        //************************************************************************
        ////////// ZPRACUJ OBALKU ////////////
        //************************************************************************

        public string zpracuj_obalku_2(ref string prac_adr, string cjs1, string cjs6, string cjs_k1, string h_dekl, string cjs_k4, ref bool valid_sign, bool dells, ref string rppzso)
        {

            // Opens a received envelope cjs1 and writes the inner message to cjs6; version 3 files
            // go to zpracuj_obalku_3, and unknown versions are refused. An encrypted envelope has
            // its declarant certificate checked, its serial matched and its key and Data
            // decrypted, while a plain one is only copied. The message element is then cut out and
            // copied to a random temp file returned in rppzso. Its signature is checked with
            // cjs_k4 into valid_sign, and the Signature element is removed before saving in code
            // page 1250. Returns empty text or an error message.
            bool mes = File.Exists(@"mes.txt");




            string chyba = "";


            // Detection works by text search: 2 when "EcrObalka" appears anywhere, 3 for
            // "EcrEnvelope", 0 otherwise. It runs before the try, so a missing cjs1 throws to the
            // caller here.
            int verze_obalky_cislo = vrat_cislo_obalky(cjs1);

            if (verze_obalky_cislo == 3)
            {
                chyba = zpracuj_obalku_3(ref prac_adr, cjs1, cjs6, cjs_k1, h_dekl, cjs_k4, ref valid_sign, dells, ref rppzso);
                return chyba;
            }
            else
            {
                // Version 0 means neither root name was found; the returned message names the
                // file.
                if (verze_obalky_cislo != 2)
                {
                    chyba = "Metoda zpracuj_obalku_2() \r\nNeznámá verze čísla obálky  \r\nSoubor " + cjs1;
                    return chyba;
                }
            }




            try
            {
                if (mes == true)
                {
                    MessageBox.Show("zpracuj_obalku_2() 1");
                }

                string messtest = "";

                //pokud je prac_address prazdny, pouziji se dasny tempo, jinak se pouzije
                //adresar nastaveny uzivatelem                
                if (prac_adr.Length == 0)
                {
                    prac_adr = System.IO.Path.GetTempPath();
                }


                bool exists = System.IO.Directory.Exists(prac_adr);

                if (exists == false)
                {
                    DialogResult dr = MessageBox.Show("Pracovní složka  [" + prac_adr + "]  nebyla nalezena." + Convert.ToChar(13) + " Má se nyní vytvořit?", "Pozor", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes)
                    {
                        System.IO.Directory.CreateDirectory(prac_adr);
                    }
                }
                if (mes == true)
                {
                    MessageBox.Show("20");
                }
                exists = System.IO.Directory.Exists(prac_adr);
                if (exists == false)
                {
                    string chyba2 = "Pracovní složka  [" + prac_adr + "]  nebyla nalezena. Proces byl ukončen.";
                    return chyba2;
                }


                //zjištění z externího souboru počtu dnů upozornění před expirací certifikátu
                int Pocet_dni = 20;
                string f_pocet = System.IO.Directory.GetCurrentDirectory() + "\\dny_pred.txt";
                if (System.IO.File.Exists(f_pocet))
                {
                    string f_pocet2 = System.IO.File.ReadAllText(f_pocet, Encoding.Default);

                    Pocet_dni = System.Convert.ToInt32(f_pocet2);
                    if (Pocet_dni < 1)
                    {
                        Pocet_dni = 1;
                    }
                }
                if (mes == true)
                {
                    MessageBox.Show("30");
                }

                // Fixed temporary names in the working folder. zdroj_113.xml receives the
                // decrypted or copied envelope, zdroj_115.xml the cut-out message and
                // zdroj_bez.xml the namespace-stripped copy. All six are deleted at the end when
                // dells is true, and File.Delete on a missing file does not throw.
                string cjs10 = prac_adr + "zdroj_113.xml";
                string cjs11 = prac_adr + "zdroj_115.xml";
                string cjs12 = prac_adr + "zdroj_116.xml";
                string cjs13 = prac_adr + "decrypt_sym_klic.txt";
                string cjs14 = prac_adr + "zdroj_113_3.xml";
                string cjs15 = prac_adr + "zdroj_bez.xml";



                if (mes == true)
                {
                    MessageBox.Show("40");
                }
                if (System.IO.File.Exists(cjs1) == false)
                {
                    string chyba2 = "Soubor zdroje [" + cjs1 + "] Nebyl nalezen. ";
                    return chyba2;
                }
                if (mes == true)
                {
                    MessageBox.Show("42 " + cjs1);
                }

                //************************
                string h_009 = "";
                string h_010 = "";
                string h_011 = "";
                string h_012 = "";
                string h_013 = "";
                string h_014 = "";
                string h_015 = "";
                string h_016 = "";
                string h_017 = "";
                string h_018 = "";
                string h_019 = "";
                bool zvolena_obalka = false;



                  // The field reader works on a stripped copy in zdroj_bez.xml; its outputs drive
                  // every branch below.
                  napln_hodnoty_z_xml(cjs1, cjs15, ref h_009, ref h_010, ref h_011, ref h_012, ref h_013, ref h_014, ref h_015, ref h_016, ref h_017, ref h_018, ref h_019, ref zvolena_obalka);

                // An envelope whose message type is Error is answered by returning its code,
                // original envelope GUID, type and description as text. Nothing is decrypted or
                // written.
                if (h_010 == "Error")
                {
                    string chyba_obalky = "Kod chyby: " + h_011 + "\r\n" + "GuidPuvodniObalky: " + h_012 + "\r\n" + "TypChyby: " + h_013 + "\r\n" + "Popis: " + h_014;
                    return chyba_obalky;
                }

                // Certificate checks run only for encrypted envelopes (no plain Data), since only
                // those need the declarant's private key.
                if (zvolena_obalka == false)
                {
                    if (System.IO.File.Exists(cjs_k1) == false)
                    {
                        string chyba2 = "Soubor certifikát [" + cjs_k1 + "] Nebyl nalezen. ";
                        return chyba2;
                    }
                    if (mes == true)
                    {
                        MessageBox.Show("44 Soubor certifikát " + cjs_k1);
                    }
                    if (mes == true)
                    {
                        MessageBox.Show("45 heslo dekl " + h_dekl);
                    }
                    X509Certificate2 cert2 = new X509Certificate2(cjs_k1, h_dekl);
                    if (mes == true)
                    {
                        MessageBox.Show("50");
                    }
                    X509Certificate2 publicCert2 = new X509Certificate2(cert2);

                    if (mes == true)
                    {
                        MessageBox.Show("60");
                    }
                    // Cleared on every encrypted receive, so a rollback agreed to in an earlier
                    // call does not carry over.
                    zmena_sys_data = false;
                    //provedu kontrolu platnosti 
                    if (System.DateTime.Now.Date > publicCert2.NotAfter)
                    {
                        string chyba1 = "Soukromý klíč " + publicCert2.Subject + " má prošlý datum platnosti, která zkončila dne " + publicCert2.NotAfter.ToString();
                        DialogResult dr = MessageBox.Show(chyba1 + '\r' + '\r' + " Má se přesto pokračovat?", "Pozor", MessageBoxButtons.YesNo);
                        // On Yes, the certificate's NotAfter date is saved for the clock rollback
                        // done around decryption. On No, the expiry text is returned.
                        if (dr == DialogResult.Yes)
                        {
                            // zmenit systemove datum,zpracovat a pak
                            zmena_sys_data = true;
                            old_year = System.Convert.ToInt16(publicCert2.NotAfter.Year);
                            old_month = System.Convert.ToInt16(publicCert2.NotAfter.Month);
                            old_day = System.Convert.ToInt16(publicCert2.NotAfter.Day);

                            // vratit system starou data a cas na uzivatele
                        }
                        else
                        {
                            return chyba1;
                        }
                    }
                    else
                    {
                        // For a certificate that is still valid, the lead-time warning based on
                        // dny_pred.txt is shown, and processing continues.
                        if (System.DateTime.Now.AddDays(Pocet_dni) > publicCert2.NotAfter)
                        {
                            string chyba1 = "Platnos certikátu " + publicCert2.Subject + "  " + publicCert2.Issuer + " bude ukončena dne " + publicCert2.NotAfter.ToString();
                            MessageBox.Show(chyba1);
                        }
                    }
                }



                ///rozsifrovat 


                if (mes == true)
                {
                    MessageBox.Show("70");
                }

                XmlDocument xdoc = null;


                if (zvolena_obalka == true)
                {
                    // An unencrypted envelope is copied unchanged to zdroj_113.xml, so the
                    // signature steps read the same file in both cases.
                    File.Copy(cjs1, cjs10, true);
                    if (mes == true)
                    {
                        MessageBox.Show("81  Došlý soubor od CÚ není šifrovaný jen provedu kontrolu podpisu " + '\r' + cjs10);
                    }
                }
                else
                {
                    if (mes == true)
                    {
                        MessageBox.Show("85 Došlý soubor od CÚ je šifrovaný " + '\r' + cjs1);
                    }


                    if (mes == true)
                    {
                        MessageBox.Show("87 bude  Convert.FromBase64String ");
                    }
                    // The encrypted symmetric key from CipherValue; text that is not valid base64
                    // throws into the outer catch.
                    byte[] EncryptedKey = System.Convert.FromBase64String(h_019);

                    if (mes == true)
                    {
                        MessageBox.Show("88   bude  new X509Certificate2 ");
                    }

                    if (mes == true)
                    {
                        MessageBox.Show("88.1 certifikat " + cjs_k1);
                    }
                    if (mes == true)
                    {
                        MessageBox.Show("88.2 heslo " + h_dekl);
                    }

                    X509Certificate2 certZasifEnc2 = new X509Certificate2(cjs_k1, h_dekl);

                    BigInteger int_num = seriove_cislo(certZasifEnc2);
                    // h_018 is the decimal serial the sender took from the recipient's
                    // certificate, and it must equal the serial of the certificate in cjs_k1.
                    // Example: hex serial "1F" gives 31, so the envelope must carry "31". An empty
                    // or non-numeric h_018 throws into the outer catch.
                    BigInteger SerNumInt_01 = BigInteger.Parse(h_018);
                    if (int_num != SerNumInt_01)
                    {
                        string udaje_chyba = "Byl zjištěn rozdíl seriových čísel " + '\r' + '\r'
                        + "Sériové číslo certifikátu pro rozšifrování  : " + int_num + '\r'
                        + "Sériové číslo požadované pro rozšifrování v xml zprávě : " + h_018 + '\r' + '\r'
                        + "Nelze rozšifrovat zprávu, jiným certifikátem, než kterým byla zašifrována..." + '\r' + '\r'
                        + "obalka 2  Akce bude přerušena";
                        MessageBox.Show(udaje_chyba);
                        return udaje_chyba;
                    }


                    if (mes == true)
                    {
                        MessageBox.Show("89   bude vytvoření symetrického klíče ");
                    }


                    // Private-key RSA decryption with PKCS#1 v1.5 padding, the inverse of the
                    // senders' Encrypt(..., false); the result is the raw symmetric key.
                    byte[] PlainText = ((RSACryptoServiceProvider)certZasifEnc2.PrivateKey).Decrypt(EncryptedKey, false);


                    if (mes == true)
                    {
                        MessageBox.Show("150   Symetrické dešifrováníu ");
                    }
                    //Symetricke desifrovani
                    int metoda_sym_desifrovani = 0;

                    // The algorithm is chosen from the ending of the payload cipher URI:
                    // #aes256-cbc gives 1 and #tripledes-cbc gives 2. Any other value stops with a
                    // message box, and the caller receives an empty string.
                    if (jeretezobsazenvretezci(h_015, "#aes256-cbc") == true)
                    {
                        metoda_sym_desifrovani = 1;
                    }
                    else

                        if (jeretezobsazenvretezci(h_015, "#tripledes-cbc") == true)
                        {
                            metoda_sym_desifrovani = 2;
                        }
                        else
                        {
                            MessageBox.Show("Pozor - nebyl nalezen EncryptionMethod Algorithm. Akce bude přerušena. ");
                            return "";
                        }

                    //zjistim statrys datum systemu
                    if (zmena_sys_data == true)
                    {
                        // Clock rollback when the user accepted an expired certificate. The
                        // current UTC date is saved in new_year, new_month and new_day, and the
                        // clock is set to the certificate's NotAfter date with the current UTC
                        // time of day. At 10:15:30 UTC, for example, the clock becomes NotAfter's
                        // date at 10:15:30.
                        vrat_sys_datum = true;

                        DateTime dt_a = DateTime.UtcNow;

                        new_year = Convert.ToInt16(dt_a.Year);
                        new_month = Convert.ToInt16(dt_a.Month);
                        new_day = Convert.ToInt16(dt_a.Day);
                        hour = Convert.ToInt16(dt_a.Hour);
                        min = Convert.ToInt16(dt_a.Minute);
                        sec = Convert.ToInt16(dt_a.Second);

                        SetSystemClock(old_year, old_month, old_day, hour, min, sec);
                    }


                    switch (metoda_sym_desifrovani)
                    {
                        case 1:

                            if (mes == true)
                            {
                                MessageBox.Show("152 symetricdé dešifrování aes256-cbc");
                            }

                            // The received cjs1 is decrypted, not the stripped copy, so the
                            // payload's namespaces and whitespace are kept.
                            XmlDocument xmlDoc = new XmlDocument();

                            xmlDoc.PreserveWhitespace = true;
                            xmlDoc.XmlResolver = null;
                            xmlDoc.Load(cjs1);

                            RijndaelManaged encryptionKey = null;

                            encryptionKey = new RijndaelManaged();
                            // Setting Key to the decrypted bytes also sets the key size, so 32
                            // bytes give a 256-bit key. The IV is not set here; DecryptData takes
                            // it from the start of the cipher value.
                            encryptionKey.Key = PlainText;

                            Decrypt_D(xmlDoc, encryptionKey);

                            xmlDoc.Save(cjs10);

                            break;

                        case 2:

                            if (mes == true)
                            {
                                MessageBox.Show("153 symetricdé dešifrování tripledes-cbc");
                            }

                            xdoc = new XmlDocument();

                            // A load failure here is shown in a box and ends the call with an
                            // empty string.
                            try
                            {
                                xdoc.PreserveWhitespace = true;
                                xdoc.XmlResolver = null;
                                xdoc.Load(cjs1);

                            }
                            catch (Exception excep)
                            {
                                Console.WriteLine(excep.Message);
                                MessageBox.Show(excep.Message);
                                return "";
                            }

                            // Triple DES key from the decrypted bytes; the provider accepts 16- or
                            // 24-byte keys.
                            TripleDESCryptoServiceProvider TripleDESKey = new TripleDESCryptoServiceProvider();
                            TripleDESKey.Key = PlainText;
                            Decrypt_D(xdoc, TripleDESKey);
                            xdoc.Save(cjs10);
                            break;
                        default:
                            MessageBox.Show("Pozor - nebyl vybrán EncryptionMethod Algorithm. Akce bude přerušena. ");
                            return "";
                    }

                    // po rozsifrovani vratit syst datum
                    if (vrat_sys_datum == true)
                    {
                        // The clock goes back to the saved UTC date with the current UTC time of
                        // day, so only the earlier date change is undone. This runs only when
                        // decryption returned normally.
                        vrat_sys_datum = false;

                        DateTime dt_a = DateTime.UtcNow;


                        hour = Convert.ToInt16(dt_a.Hour);
                        min = Convert.ToInt16(dt_a.Minute);
                        sec = Convert.ToInt16(dt_a.Second);

                        SetSystemClock(new_year, new_month, new_day, hour, min, sec);
                    }
                }

                if (mes == true)
                {
                    MessageBox.Show("200  Příprava na verifikaci podpisu ");
                }

                if (mes == true)
                {
                    MessageBox.Show("205  Soubor vstupující do kontroly podpisu :  " + cjs10);
                }


                // Encoding.Default is the system ANSI code page on .NET Framework; the text is
                // searched and, if needed, rewritten in that encoding.
                string pp1 = File.ReadAllText(cjs10, Encoding.Default);
                string pp2 = "";
                vyjmi_retezec_zretezce(pp1, ref pp2, "<Data>", "</Data>", false);
                Regex reg = new Regex("Signature");
                Match match = reg.Match(pp2);
                // If the Data content holds no Signature text, the signature sits outside the
                // message element, and closing tags are moved so it ends up inside. Example:
                // "<Data><X>..</X></Data><Signature>..</Signature></XmlZprava>" becomes
                // "<Data><X>..<Signature>..</Signature></X></Data></XmlZprava>". Every occurrence
                // of each closing tag is removed, so each must appear once.
                if (match.Success == false)
                {
                    pp1 = pp1.Replace("</Data>", "");
                    pp1 = pp1.Replace("</" + h_010 + ">", "");
                    pp1 = pp1.Replace("</XmlZprava>", "</" + h_010 + "></Data></XmlZprava>");
                    File.WriteAllText(cjs10, pp1, Encoding.Default);

                }

                if (mes == true)
                {
                    MessageBox.Show("210");
                }

                // The message element is cut out as text, from the first "<" plus the message type
                // in h_010 to the first matching closing tag.
                string re_znacka1 = "<" + h_010;
                string re_znacka2 = "</" + h_010 + ">";




                if (mes == true)
                {
                    MessageBox.Show("250");
                }
                StreamReader stream7 = new StreamReader(cjs10);
                messtest = stream7.ReadToEnd();
                stream7.Close();


                int poleIndex8;
                poleIndex8 = messtest.IndexOf(re_znacka1);
                poleIndex8 += re_znacka1.Length;
                int poleIndexKonec;
                poleIndexKonec = messtest.IndexOf(re_znacka2);
                poleIndexKonec += re_znacka2.Length;

                string xml_data_0;


                // The substring length reduces to end index minus start index, so this takes what
                // lies between the opening tag name and the closing tag; the tags are added back
                // on the next line. Example: for type X and "..<X a="1">body</X>..", the substring
                // is ' a="1">body' and the result '<X a="1">body</X>'.
                xml_data_0 = messtest.Substring(poleIndex8, (poleIndexKonec - poleIndex8) - re_znacka2.Length);
                xml_data_0 = re_znacka1 + xml_data_0 + re_znacka2;

                if (mes == true)
                {
                    MessageBox.Show("255");
                }
                // Written as UTF-8 without a byte order mark; this cut-out element is the file
                // whose signature gets checked.
                File.WriteAllText(cjs11, xml_data_0);

                if (mes == true)
                {
                    MessageBox.Show("260");
                }

                // A random 20-character name with extension XML in the system temp folder. The
                // copy is handed back through rppzso and is not deleted with the other files.
                rppzso = cesta_jmeno_souboru(20, "XML");

                if (mes == true)
                {
                    MessageBox.Show("262 rppzso = " + rppzso);
                }
                File.Copy(cjs11, rppzso, true);





                if ((mes == true) ^ (File.Exists(@"mes2.txt")) == true)
                {
                    MessageBox.Show("270  Byl vytvoren soubor pro kontrolu podpisu " + cjs11);
                }


                if (mes == true)
                {
                    MessageBox.Show("300   bude verifikace podpisu souboru " + cjs11);
                }

                XmlDocument Doc = new XmlDocument();
                // Whitespace is preserved because the signature covers the text as signed;
                // reformatting would change the digest.
                Doc.PreserveWhitespace = true;
                Doc.XmlResolver = null;

                if (mes == true)
                {
                    MessageBox.Show("310   verifikace podpisu ");
                }

                // The first Signature element is checked against the public key of cjs_k4 alone,
                // with no chain check. Any exception, including a missing Signature, gives
                // valid_sign false instead of an error.
                try
                {
                    Doc.Load(cjs11);

                    if (mes == true)
                    {
                        MessageBox.Show("311   verifikace podpisu ");
                    }

                    // Create a new SignedXml object and pass it
                    // the XML document class.
                    SignedXml signedXml = new SignedXml(Doc);

                    if (mes == true)
                    {
                        MessageBox.Show("312   verifikace podpisu ");
                    }
                    // Find the "Signature" node and create a new
                    // XmlNodeList object.
                    XmlNodeList nodeList = Doc.GetElementsByTagName("Signature");

                    if (mes == true)
                    {
                        MessageBox.Show("313   verifikace podpisu ");
                    }

                    // Load the first <signature> node.  
                    signedXml.LoadXml((XmlElement)nodeList[0]);

                    if (mes == true)
                    {
                        MessageBox.Show("314   verifikace podpisu ");
                    }

                    // Check the signature against the customs certificate and return the result.

                    valid_sign = signedXml.CheckSignature(new X509Certificate2(cjs_k4).PublicKey.Key);
                }
                catch (Exception)
                {
                 // A failed load or check is recorded only in valid_sign; processing continues,
                 // and the output is still written.
                 valid_sign = false; 
                }


                if (mes == true)
                {
                    MessageBox.Show("400  ");
                }



                // Signature removal for the output: the text from the first "<Signature" to the
                // first "</Signature>" is cut out, and every identical copy is removed with
                // Replace.
                re_znacka1 = "<Signature";
                re_znacka2 = "</Signature>";

                StreamReader stream68 = new StreamReader(cjs11);
                string string68 = stream68.ReadToEnd();
                stream68.Close();



                poleIndex8 = string68.IndexOf(re_znacka1);
                poleIndex8 += re_znacka1.Length;

                poleIndexKonec = string68.IndexOf(re_znacka2);
                poleIndexKonec += re_znacka2.Length;


                xml_data_0 = string68.Substring(poleIndex8, (poleIndexKonec - poleIndex8) - re_znacka2.Length);



                xml_data_0 = "<Signature" + xml_data_0 + "</Signature>";

                string xml_data_1;





                xml_data_1 = string68.Replace(xml_data_0, "");

                // Empty default-namespace declarations left in the text are stripped as literal
                // text.
                xml_data_1 = xml_data_1.Replace(" xmlns=\"\"", "");



                //vytvorit vystupni 
                StreamWriter fHandle;


                if (mes == true)
                {
                    MessageBox.Show("500   verifikace podpisu ");
                }


                // The cut-out text starts at the message element and has no declaration of its
                // own, so a windows-1250 declaration is added to match the writer's encoding
                // below.
                xml_data_1 = "<?xml version=\"1.0\" encoding=\"windows-1250\" ?>" + '\r' + '\n' + xml_data_1;

                // Code page 1250 writer; characters outside that code page are replaced by the
                // encoder's fallback.
                fHandle = new StreamWriter(cjs6, false, Encoding.GetEncoding(1250));
                fHandle.WriteLine(xml_data_1);
                fHandle.Close();
                if (mes == true)
                {
                    MessageBox.Show("Byl vytvoren soubor ..." + cjs6);
                }



                if (dells == true)
                {
                    File.Delete(cjs10);
                    File.Delete(cjs11);
                    File.Delete(cjs12);
                    File.Delete(cjs13);
                    File.Delete(cjs14);
                    File.Delete(cjs15);


                }

            }


            catch (Exception errmess)
            {



                string message = "Došlo k neočekávané chybě: " + errmess.Message;

                MessageBox.Show(message);
                MessageBox.Show(message, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                chyba = message;



            }

            return chyba;
        }

        //************************************************************************
        ////////// ZPRACUJ OBALKU ////////////
        //************************************************************************

        public string zpracuj_obalku_3(ref string prac_adr, string cjs1, string cjs6, string cjs_k1, string h_dekl, string cjs_k4, ref bool valid_sign, bool dells,ref string rppzso)
        {

            // Same receive steps as zpracuj_obalku_2, for version 3 envelopes. The differences are
            // the field reader (napln_hodnoty_z_xml_obalka_3) and the XmlMessage closing tag used
            // when moving the signature inside the message.
            bool mes = File.Exists(@"mes.txt");




            string chyba = "";


            int verze_obalky_cislo = vrat_cislo_obalky(cjs1);

            // Version 2 files go to zpracuj_obalku_2, which forwards version 3 files back here.
            // Each method re-reads the version, so a file is handled by exactly one of them and
            // the forwarding cannot loop.
            if ( verze_obalky_cislo != 3 )
            {

                if (verze_obalky_cislo == 2 )
                {
                    chyba = zpracuj_obalku_2( ref prac_adr , cjs1, cjs6, cjs_k1, h_dekl, cjs_k4, ref valid_sign, dells, ref rppzso);
                    return chyba;
                }
                else
                {
                    chyba = "Metoda zpracuj_obalku_3() \r\nNeznámá verze čísla obálky  \r\nSoubor " + cjs1;
                    return chyba;

                }
            }




            try
            {
                if (mes == true)
                {
                    MessageBox.Show("zpracuj_obalku_3()  1");
                }

                string messtest = "";

                //pokud je prac_address prazdny, pouziji se dasny tempo, jinak se pouzije
                //adresar nastaveny uzivatelem                
                if (prac_adr.Length == 0)
                {
                    prac_adr = System.IO.Path.GetTempPath();
                }


                bool exists = System.IO.Directory.Exists(prac_adr);

                if (exists == false)
                {
                    DialogResult dr = MessageBox.Show("Pracovní složka  [" + prac_adr + "]  nebyla nalezena." + Convert.ToChar(13) + " Má se nyní vytvořit?", "Pozor", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes)
                    {
                        System.IO.Directory.CreateDirectory(prac_adr);
                    }
                }
                if (mes == true)
                {
                    MessageBox.Show("20");
                }
                exists = System.IO.Directory.Exists(prac_adr);
                if (exists == false)
                {
                    string chyba2 = "Pracovní složka  [" + prac_adr + "]  nebyla nalezena. Proces byl ukončen.";
                    return chyba2;
                }


                //zjištění z externího souboru počtu dnů upozornění před expirací certifikátu celsa
                int Pocet_dni = 20;
                string f_pocet = System.IO.Directory.GetCurrentDirectory() + "\\dny_pred.txt";
                if (System.IO.File.Exists(f_pocet))
                {
                    string f_pocet2 = System.IO.File.ReadAllText(f_pocet, Encoding.Default);

                    Pocet_dni = System.Convert.ToInt32(f_pocet2);
                    if (Pocet_dni < 1)
                    {
                        Pocet_dni = 1;
                    }
                }
                if (mes == true)
                {
                    MessageBox.Show("30");
                }

                string cjs10 = prac_adr + "zdroj_113.xml";
                string cjs11 = prac_adr + "zdroj_115.xml";
                string cjs12 = prac_adr + "zdroj_116.xml";
                string cjs13 = prac_adr + "decrypt_sym_klic.txt";
                string cjs14 = prac_adr + "zdroj_113_3.xml";
                string cjs15 = prac_adr + "zdroj_bez.xml";



                if (mes == true)
                {
                    MessageBox.Show("40");
                }
                if (System.IO.File.Exists(cjs1) == false)
                {
                    string chyba2 = "Soubor zdroje [" + cjs1 + "] Nebyl nalezen. ";
                    return chyba2;
                }
                if (mes == true)
                {
                    MessageBox.Show("42 " + cjs1);
                }

                //************************
                string h_009 = "";
                string h_010 = "";
                string h_011 = "";
                string h_012 = "";
                string h_013 = "";
                string h_014 = "";
                string h_015 = "";
                string h_016 = "";
                string h_017 = "";
                string h_018 = "";
                string h_019 = "";
                bool zvolena_obalka = false;



                // Version 3 reader. The Error check below looks at MessageMetadata's Type, while
                // the Error element's own Type goes to h_013.
                napln_hodnoty_z_xml_obalka_3(cjs1, cjs15, ref h_009, ref h_010, ref h_011, ref h_012, ref h_013, ref h_014, ref h_015, ref h_016, ref h_017, ref h_018, ref h_019, ref zvolena_obalka);

                if (h_010 == "Error")
                {
                    string chyba_obalky = "Kod chyby: " + h_011 + "\r\n" + "GuidPuvodniObalky: " + h_012 + "\r\n" + "TypChyby: " + h_013 + "\r\n" + "Popis: " + h_014;
                    return chyba_obalky;
                }

                if (zvolena_obalka == false)
                {
                    if (System.IO.File.Exists(cjs_k1) == false)
                    {
                        string chyba2 = "Soubor certifikát [" + cjs_k1 + "] Nebyl nalezen. ";
                        return chyba2;
                    }
                    if (mes == true)
                    {
                        MessageBox.Show("44 Soubor certifikát " + cjs_k1);
                    }
                    if (mes == true)
                    {
                        MessageBox.Show("45 heslo dekl " + h_dekl);
                    }
                    X509Certificate2 cert2 = new X509Certificate2(cjs_k1, h_dekl);
                    if (mes == true)
                    {
                        MessageBox.Show("50");
                    }
                    X509Certificate2 publicCert2 = new X509Certificate2(cert2);

                    if (mes == true)
                    {
                        MessageBox.Show("60");
                    }
                    zmena_sys_data = false;
                    //provedu kontrolu platnosti 
                    if (System.DateTime.Now.Date > publicCert2.NotAfter)
                    {
                        string chyba1 = "Soukromý klíč " + publicCert2.Subject + " má prošlý datum platnosti, která zkončila dne " + publicCert2.NotAfter.ToString();
                        DialogResult dr = MessageBox.Show(chyba1 + '\r' + '\r' + " Má se přesto pokračovat?", "Pozor", MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes)
                        {
                            // zmenit systemove datum,zpracovat a pak
                            zmena_sys_data = true;
                            old_year = System.Convert.ToInt16(publicCert2.NotAfter.Year);
                            old_month = System.Convert.ToInt16(publicCert2.NotAfter.Month);
                            old_day = System.Convert.ToInt16(publicCert2.NotAfter.Day);

                            // vratit system starou data a cas na uzivatele
                        }
                        else
                        {
                            return chyba1;
                        }
                    }
                    else
                    {
                        if (System.DateTime.Now.AddDays(Pocet_dni) > publicCert2.NotAfter)
                        {
                            string chyba1 = "Platnos certikátu " + publicCert2.Subject + "  " + publicCert2.Issuer + " bude ukončena dne " + publicCert2.NotAfter.ToString();
                            MessageBox.Show("zpracuj_obalku_3()  "+chyba1);
                        }
                    }
                }


              
                if (mes == true)
                {
                    MessageBox.Show("70");
                }

                XmlDocument xdoc = null;


                if (zvolena_obalka == true)
                {
                    File.Copy(cjs1, cjs10, true);
                    if (mes == true)
                    {
                        MessageBox.Show("81  Došlý soubor od CÚ není šifrovaný jen provedu kontrolu podpisu " + '\r' + cjs10);
                    }
                }
                else
                {
                    if (mes == true)
                    {
                        MessageBox.Show("85 Došlý soubor od CÚ je šifrovaný " + '\r' + cjs1);
                    }


                    if (mes == true)
                    {
                        MessageBox.Show("87 bude  Convert.FromBase64String ");
                    }
                    byte[] EncryptedKey = System.Convert.FromBase64String(h_019);

                    if (mes == true)
                    {
                        MessageBox.Show("88   bude  new X509Certificate2 ");
                    }

                    if (mes == true)
                    {
                        MessageBox.Show("88.1 certifikat " + cjs_k1);
                    }
                    if (mes == true)
                    {
                        MessageBox.Show("88.2 heslo " + h_dekl);
                    }

                    X509Certificate2 certZasifEnc2 = new X509Certificate2(cjs_k1, h_dekl);

                    BigInteger int_num = seriove_cislo(certZasifEnc2);
                    // Serial comparison as in version 2: the envelope's decimal X509SerialNumber
                    // must equal the declarant certificate's serial.
                    BigInteger SerNumInt_01 = BigInteger.Parse(h_018);
                    if (int_num != SerNumInt_01)
                    {
                        string udaje_chyba = "Byl zjištěn rozdíl seriových čísel " + '\r' + '\r'
                        + "Sériové číslo certifikátu pro rozšifrování  : " + int_num + '\r'
                        + "Sériové číslo požadované pro rozšifrování v xml zprávě : " + h_018 + '\r' + '\r'
                        + "Nelze rozšifrovat zprávu, jiným certifikátem, než kterým byla zašifrována..." + '\r' + '\r'
                        + "Obalka 3 Akce bude přerušena";
                        MessageBox.Show(udaje_chyba);
                        return udaje_chyba;
                    }


                    if (mes == true)
                    {
                        MessageBox.Show("89   bude vytvoření symetrického klíče ");
                    }


                    byte[] PlainText = ((RSACryptoServiceProvider)certZasifEnc2.PrivateKey).Decrypt(EncryptedKey, false);


                    if (mes == true)
                    {
                        MessageBox.Show("150   Symetrické dešifrováníu ");
                    }
                    //Symetricke desifrovani
                    int metoda_sym_desifrovani = 0;

                    if (jeretezobsazenvretezci(h_015, "#aes256-cbc") == true)
                    {
                        metoda_sym_desifrovani = 1;
                    }
                    else

                        if (jeretezobsazenvretezci(h_015, "#tripledes-cbc") == true)
                        {
                            metoda_sym_desifrovani = 2;
                        }
                        else
                        {
                            MessageBox.Show("Pozor - nebyl nalezen EncryptionMethod Algorithm. Akce bude přerušena. ");
                            return "";
                        }

                    //zjistim statrys datum systemu
                    if (zmena_sys_data == true)
                    {
                        // The saved dates live in instance fields shared by both receive methods;
                        // they are written here and read back after the switch.
                        vrat_sys_datum = true;

                        DateTime dt_a = DateTime.UtcNow;

                        new_year = Convert.ToInt16(dt_a.Year);
                        new_month = Convert.ToInt16(dt_a.Month);
                        new_day = Convert.ToInt16(dt_a.Day);
                        hour = Convert.ToInt16(dt_a.Hour);
                        min = Convert.ToInt16(dt_a.Minute);
                        sec = Convert.ToInt16(dt_a.Second);

                        SetSystemClock(old_year, old_month, old_day, hour, min, sec);
                    }


                    switch (metoda_sym_desifrovani)
                    {
                        case 1:

                            if (mes == true)
                            {
                                MessageBox.Show("152 symetricdé dešifrování aes256-cbc");
                            }

                            XmlDocument xmlDoc = new XmlDocument();

                            xmlDoc.PreserveWhitespace = true;
                            xmlDoc.XmlResolver = null;
                            xmlDoc.Load(cjs1);

                            RijndaelManaged encryptionKey = null;

                            encryptionKey = new RijndaelManaged();
                            encryptionKey.Key = PlainText;

                            Decrypt_D(xmlDoc, encryptionKey);

                            xmlDoc.Save(cjs10);

                            break;

                        case 2:

                            if (mes == true)
                            {
                                MessageBox.Show("153 symetricdé dešifrování tripledes-cbc");
                            }

                            xdoc = new XmlDocument();

                            try
                            {
                                xdoc.PreserveWhitespace = true;
                                xdoc.XmlResolver = null;
                                xdoc.Load(cjs1);

                            }
                            catch (Exception excep)
                            {
                                Console.WriteLine(excep.Message);
                                MessageBox.Show(excep.Message);
                                return "";
                            }

                            TripleDESCryptoServiceProvider TripleDESKey = new TripleDESCryptoServiceProvider();
                            TripleDESKey.Key = PlainText;
                            Decrypt_D(xdoc, TripleDESKey);
                            xdoc.Save(cjs10);
                            break;
                        default:
                            MessageBox.Show("Pozor - nebyl vybrán EncryptionMethod Algorithm. Akce bude přerušena. ");
                            return "";
                    }

                    // po rozsifrovani vratit syst datum
                    if (vrat_sys_datum == true)
                    {
                        vrat_sys_datum = false;

                        DateTime dt_a = DateTime.UtcNow;


                        hour = Convert.ToInt16(dt_a.Hour);
                        min = Convert.ToInt16(dt_a.Minute);
                        sec = Convert.ToInt16(dt_a.Second);

                        SetSystemClock(new_year, new_month, new_day, hour, min, sec);
                    }
                }

                if (mes == true)
                {
                    MessageBox.Show("200  Příprava na verifikaci podpisu ");
                }

                if (mes == true)
                {
                    MessageBox.Show("205  Soubor vstupující do kontroly podpisu :  " + cjs10);
                }


                string pp1 = File.ReadAllText(cjs10, Encoding.Default);
                string pp2 = "";
                vyjmi_retezec_zretezce(pp1, ref pp2, "<Data>", "</Data>", false);
                Regex reg = new Regex("Signature");
                Match match = reg.Match(pp2);
                if (match.Success == false)
                {
                    pp1 = pp1.Replace("</Data>", "");
                    pp1 = pp1.Replace("</" + h_010 + ">", "");
                    // Version 3 wraps the payload in XmlMessage, so the closing tags are
                    // re-inserted before the closing XmlMessage tag.
                    pp1 = pp1.Replace("</XmlMessage>", "</" + h_010 + "></Data></XmlMessage>");
                    File.WriteAllText(cjs10, pp1, Encoding.Default);

                }

                if (mes == true)
                {
                    MessageBox.Show("210");
                }

                string re_znacka1 = "<" + h_010;
                string re_znacka2 = "</" + h_010 + ">";




                if (mes == true)
                {
                    MessageBox.Show("250");
                }
                StreamReader stream7 = new StreamReader(cjs10);
                messtest = stream7.ReadToEnd();
                stream7.Close();


                int poleIndex8;
                poleIndex8 = messtest.IndexOf(re_znacka1);
                poleIndex8 += re_znacka1.Length;
                int poleIndexKonec;
                poleIndexKonec = messtest.IndexOf(re_znacka2);
                poleIndexKonec += re_znacka2.Length;

                string xml_data_0;


                // Same text cut as in version 2, from the first opening tag of the message type to
                // its first closing tag.
                xml_data_0 = messtest.Substring(poleIndex8, (poleIndexKonec - poleIndex8) - re_znacka2.Length);
                xml_data_0 = re_znacka1 + xml_data_0 + re_znacka2;

                if (mes == true)
                {
                    MessageBox.Show("255");
                }
                File.WriteAllText(cjs11, xml_data_0);

                if (mes == true)
                {
                    MessageBox.Show("260");
                }

                rppzso = cesta_jmeno_souboru(20, "XML");

                if (mes == true)
                {
                    MessageBox.Show("262 rppzso = " + rppzso);
                }
                File.Copy(cjs11, rppzso, true);





                if ((mes == true) ^ (File.Exists(@"mes2.txt")) == true)
                {
                    MessageBox.Show("270  Byl vytvoren soubor pro kontrolu podpisu " + cjs11);
                }


                if (mes == true)
                {
                    MessageBox.Show("300   bude verifikace podpisu souboru " + cjs11);
                }

                XmlDocument Doc = new XmlDocument();
                Doc.PreserveWhitespace = true;
                Doc.XmlResolver = null;

                if (mes == true)
                {
                    MessageBox.Show("310   verifikace podpisu ");
                }

                try
                {
                    Doc.Load(cjs11);

                    if (mes == true)
                    {
                        MessageBox.Show("311   verifikace podpisu ");
                    }

                    // Create a new SignedXml object and pass it
                    // the XML document class.
                    SignedXml signedXml = new SignedXml(Doc);

                    if (mes == true)
                    {
                        MessageBox.Show("312   verifikace podpisu ");
                    }
                    // Find the "Signature" node and create a new
                    // XmlNodeList object.
                    XmlNodeList nodeList = Doc.GetElementsByTagName("Signature");

                    if (mes == true)
                    {
                        MessageBox.Show("313   verifikace podpisu ");
                    }

                    // Load the first <signature> node.  
                    signedXml.LoadXml((XmlElement)nodeList[0]);

                    if (mes == true)
                    {
                        MessageBox.Show("314   verifikace podpisu ");
                    }

                    // Check the signature against the customs certificate and return the result.

                    valid_sign = signedXml.CheckSignature(new X509Certificate2(cjs_k4).PublicKey.Key);
                }
                catch (Exception)
                {
                    valid_sign = false;
                }


                if (mes == true)
                {
                    MessageBox.Show("400  ");
                }



                re_znacka1 = "<Signature";
                re_znacka2 = "</Signature>";

                StreamReader stream68 = new StreamReader(cjs11);
                string string68 = stream68.ReadToEnd();
                stream68.Close();



                poleIndex8 = string68.IndexOf(re_znacka1);
                poleIndex8 += re_znacka1.Length;

                poleIndexKonec = string68.IndexOf(re_znacka2);
                poleIndexKonec += re_znacka2.Length;


                xml_data_0 = string68.Substring(poleIndex8, (poleIndexKonec - poleIndex8) - re_znacka2.Length);



                xml_data_0 = "<Signature" + xml_data_0 + "</Signature>";

                string xml_data_1;





                // Every copy of the cut-out Signature text is removed; the rest of the output is
                // built as in version 2.
                xml_data_1 = string68.Replace(xml_data_0, "");

                xml_data_1 = xml_data_1.Replace(" xmlns=\"\"", "");



                //vytvorit vystupni 
                StreamWriter fHandle;


                if (mes == true)
                {
                    MessageBox.Show("500   verifikace podpisu ");
                }


                xml_data_1 = "<?xml version=\"1.0\" encoding=\"windows-1250\" ?>" + '\r' + '\n' + xml_data_1;

                fHandle = new StreamWriter(cjs6, false, Encoding.GetEncoding(1250));
                fHandle.WriteLine(xml_data_1);
                fHandle.Close();
                if (mes == true)
                {
                    MessageBox.Show("Byl vytvoren soubor ..." + cjs6);
                }



                if (dells == true)
                {
                    File.Delete(cjs10);
                    File.Delete(cjs11);
                    File.Delete(cjs12);
                    File.Delete(cjs13);
                    File.Delete(cjs14);
                    File.Delete(cjs15);


                }

            }


            catch (Exception errmess)
            {



                string message = "Došlo k neočekávané chybě: " + errmess.Message;

                MessageBox.Show(message);
                MessageBox.Show(message, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                chyba = message;



            }


            return chyba;
        }



        //************************************************************************
        public int vrat_cislo_obalky(string cjs_xml)
        {

            string daData;

            // The whole file is read as ANSI text and searched case-insensitively. Version 2's
            // name is tried first, so a version 3 file that mentions EcrObalka anywhere, even in
            // its payload, is reported as 2.
            daData = System.IO.File.ReadAllText(cjs_xml, Encoding.Default);
            int cislo = 0;

            if (hledej_v_retezci(daData, "EcrObalka") == 1)
            {
                cislo = 2;
            }
            else
            {
                if (hledej_v_retezci(daData, "EcrEnvelope") == 1)
                {
                    cislo = 3;
                }
            }

            return cislo;
        }
        //**************************************************************************************

        private int hledej_v_retezci(string v_cem_se_hleda, string hledany_retezec)
        {
            // hledany_retezec is used as a regular expression with IgnoreCase; the result is 1 on
            // a match and 0 otherwise.
            int cislo = 0;

            Regex regex = new Regex(hledany_retezec, RegexOptions.IgnoreCase);
            Match match = regex.Match(v_cem_se_hleda);
            if (match.Success)
            {
                cislo = 1;
            }


            return cislo;
        }

        //**************************************************************************************

        private void SetSystemClock(short year, short month, short day, short hour, short min, short sec)
        {
            // SetSystemTime reads these fields as UTC; wDayOfWeek and wMilliseconds stay 0.
            SYSTEMTIME lpSystemTime = new SYSTEMTIME();
            lpSystemTime.wYear = year;
            lpSystemTime.wMonth = month;
            lpSystemTime.wDay = day;

            lpSystemTime.wHour = hour;
            lpSystemTime.wMinute = min;
            lpSystemTime.wSecond = sec;

            SetSystemTime(ref lpSystemTime);
        }

        /// <summary>
        /// Static row counter for pole2, shared by every instance and every ProjdiNody2 call.
        /// </summary>
        private static int d = 0;


        /// <summary>
        /// Depth-first walk over nod's children. A child with a non-null Value (text, CDATA,
        /// comment or whitespace node) is recorded in the next pole2 row as its parent element's
        /// name and that value. An element child, whose Value is null, is walked recursively.
        /// Example: called on A in "&lt;A&gt;&lt;B&gt;x&lt;/B&gt;&lt;/A&gt;", row d+1 gets ("B",
        /// "x").
        /// </summary>
        private void ProjdiNody2(XmlNode nod, string nod2)
        {
            foreach (XmlNode nod4 in nod.ChildNodes)
            {
                if (nod4.Value != null)
                {
                    d++;
                    pole2[d, 0] = nod4.ParentNode.Name;
                    pole2[d, 1] = nod4.Value;
                }
                else
                {
                    ProjdiNody2(nod4, nod2 + "." + nod4.ParentNode.Name);
                }
            }
        }

        /// <summary>
        /// Sequential layout keeps the eight 16-bit fields in declaration order, matching the Win32
        /// SYSTEMTIME that SetSystemTime reads; the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]

        public struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        // This function takes an XmlDocument and a SymmetricAlgorithm and uses the specified
        // key to decrypt the first EncryptedData element in an XML file.
        public static void Decrypt_D(XmlDocument Doc, SymmetricAlgorithm Alg)
        {
            // Check the arguments.  
            if (Doc == null)
                throw new ArgumentNullException("Doc");
            if (Alg == null)
                throw new ArgumentNullException("Alg");
            // Find the EncryptedData element in the XmlDocument.
            XmlElement encryptedElement =
                Doc.GetElementsByTagName("EncryptedData")[0] as XmlElement;

            // If the EncryptedData element was not found, throw an exception.
            if (encryptedElement == null)
            {
                // Indexing an empty node list yields null, which becomes this exception; the
                // receive methods catch it in their outer handler.
                throw new XmlException("The EncryptedData element was not found.");
            }

            // Create an EncryptedData object and populate it.

            EncryptedData edElement = new EncryptedData();
            // LoadXml reads EncryptionMethod and CipherValue. DecryptData then decrypts with Alg's
            // key, taking the IV from the start of the cipher value, and ReplaceData swaps the
            // EncryptedData element for the parsed plaintext XML.
            edElement.LoadXml(encryptedElement);

            // Create a new EncryptedXml object.
            EncryptedXml exml = new EncryptedXml();

            // Decrypt the element using the symmetric key.
            byte[] rgbOutput = exml.DecryptData(edElement, Alg);

            // Replace the encryptedData element with the plaintext XML element.



            exml.ReplaceData(encryptedElement, rgbOutput);
        }


        /// <summary>
        /// SHA-256 of the UTF-8 text with an empty, non-null salt, so the result is deterministic:
        /// the base64 of the 32-byte hash, 44 characters. The value is also placed on the
        /// clipboard, which requires an STA thread.
        /// </summary>
        public string razitko_sha(string plainText)
        {
            string hashAlgorithm = "SHA256";

            byte[] salt = null;
            // An empty array, not null: null would make ComputeHash draw a random salt and append
            // it, so each result would differ.
            salt = System.Text.Encoding.Unicode.GetBytes("");
                string hashValue = ComputeHash(plainText,hashAlgorithm,salt);

            System.Windows.Forms.Clipboard.SetText(hashValue);



            return hashValue;
        }


        // Compute hash value of the specified plain text string.
        public static string ComputeHash(string plainText,
                                         string hashAlgorithm,
                                         byte[] saltBytes)
        {

            // If salt is not specified, generate it on the fly.
            if (saltBytes == null)
            {
                // Define min and max salt sizes.
                int minSaltSize = 4;
                // With no salt given, a random salt of 4 to 7 bytes is drawn (Random.Next excludes
                // the upper bound) and filled with non-zero random bytes. That salt is appended to
                // the text before hashing and again to the hash in the output, so a checker can
                // recover it from the tail.
                int maxSaltSize = 8;

                // Generate a random number for the size of the salt.
                Random random = new Random();
                int saltSize = random.Next(minSaltSize, maxSaltSize);

                // Allocate a byte array, which will hold the salt.
                saltBytes = new byte[saltSize];

                // Initialize a random number generator.
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

                // Fill the salt with cryptographically strong byte values.
                rng.GetNonZeroBytes(saltBytes);
            }

            // Convert plain text into a byte array.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            byte[] plainTextWithSaltBytes =
                    new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            for (int i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];

            // Append salt bytes to the resulting array.
            for (int i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

            // Output layout is hash bytes then salt bytes, base64-encoded. Example: SHA256 with a
            // 5-byte salt gives 37 bytes, which is 52 base64 characters.
            HashAlgorithm hash;

            // Make sure hashing algorithm name is specified.
            if (hashAlgorithm == null)
                hashAlgorithm = "";

            // Initialize appropriate hashing algorithm class.
            switch (hashAlgorithm.ToUpper())
            {
                // Names are matched after ToUpper, so "sha256" works; null or any unknown name
                // falls through to MD5.
                case "SHA1":
                    hash = new SHA1Managed();
                    break;

                case "SHA256":
                    hash = new SHA256Managed();
                    break;

                case "SHA384":
                    hash = new SHA384Managed();
                    break;

                case "SHA512":
                    hash = new SHA512Managed();
                    break;

                default:
                    hash = new MD5CryptoServiceProvider();
                    break;
            }

            // Compute hash value of our plain text with appended salt.
            byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Create array which will hold hash and original salt bytes.
            byte[] hashWithSaltBytes = new byte[hashBytes.Length +
                                                saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (int i = 0; i < hashBytes.Length; i++)
                hashWithSaltBytes[i] = hashBytes[i];

            // Append salt bytes to the result.
            for (int i = 0; i < saltBytes.Length; i++)
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

            // Convert result into a base64-encoded string.
            string hashValue = Convert.ToBase64String(hashWithSaltBytes);

            // Return the result.
            return hashValue;
        }

        /// <summary>
        /// Builds a random file path in the system temp folder. Example: pocet 20 and pripona "XML"
        /// give the temp folder, 20 random characters and ".XML".
        /// </summary>
        public static string cesta_jmeno_souboru(int pocet, string pripona)
        {



            string retez = System.IO.Path.GetTempPath()+nahodny_retezec(pocet) + "." + pripona;

            return retez;
        }

        /// <summary>
        /// Builds pocet characters, each from one of three classes picked with equal chance: an
        /// uppercase letter, a digit or a lowercase letter. A pocet of 0 or less gives an empty
        /// string.
        /// </summary>
        public static string nahodny_retezec(int pocet)
        {


            string retez = "";
            int pocitadlo = 0;





            Random rnd = new Random();

            while (pocitadlo < pocet)
            {
                int rnd1 = 0;
                // Next(1, 4) yields 1, 2 or 3, so the default branch is not reached.
                int rnd2 = rnd.Next(1, 4);

                switch (rnd2)
                {
                    case 1: rnd1 = rnd.Next(65, 91); break;
                    case 2: rnd1 = rnd.Next(48, 58); break;
                    case 3: rnd1 = rnd.Next(97, 122); break;
                    default: break;
                }

                char rnd3 = (char)rnd1;

                pocitadlo++;
                retez += rnd3.ToString();



            }
            return retez;
        }

        /// <summary>
        /// Returns an empty string on success, a message for a blank or missing path, or the
        /// exception text when loading or parsing fails. The serial is parsed as hex into a 32-bit
        /// int: "1A2B" gives 6699, "FFFFFFFF" gives -1, and more than eight hex digits throw,
        /// leaving od_date and do_date unchanged.
        /// </summary>
        public string UDAJE_CERT(string cjs_cert,string pas,ref int SerNumInt,ref DateTime od_date,ref DateTime do_date)
        {
            string messtest="";

            if (cjs_cert.Length == 0)
            {
                return "Nemáte zadaný soubor certifikátu.";
            
            }

            if (System.IO.File.Exists(cjs_cert) == false )
            {
                return "Soubor certifikátu ["+cjs_cert+"] nebyl nalezen.";

            }
            try
            {
                X509Certificate2 cert2 = new X509Certificate2(cjs_cert, pas);
                X509Certificate2 publicCert2 = new X509Certificate2(cert2);
                SerNumInt = Convert.ToInt32(publicCert2.SerialNumber, 16);
                od_date = publicCert2.NotBefore;
                do_date = publicCert2.NotAfter;
            }
            catch ( Exception ss)
            {
                messtest = ss.Message;
            }

            return messtest;
        }

        /// <summary>
        /// Reads the fields of either envelope version through the matching reader, with
        /// zdroj_bez.xml in the temp folder as the stripped copy, and turns the decimal serial into
        /// an int (0 when absent). An unknown version shows a message and leaves the fields as
        /// passed in. Exceptions, including a serial too large for Int32, are appended to the
        /// returned text, and the temp copy is then not deleted.
        /// </summary>
        public string UDAJE_zravy(string cjs1, ref string h_009,ref string h_010, ref string h_011, ref string h_012, ref string h_013, ref string h_014, ref string h_015, ref string h_016, ref string h_017, ref int h_018, ref string h_019,ref bool h_020)
        {
            string messtest = "";
            string cjs10 = System.IO.Path.GetTempPath()+"zdroj_bez.xml";
            string h_01 = "";

            try
            {
                int verze_obalky_cislo = vrat_cislo_obalky(cjs1);


                if (verze_obalky_cislo == 2)
                {

                    napln_hodnoty_z_xml(cjs1, cjs10, ref h_009, ref h_010, ref h_011, ref h_012, ref h_013, ref h_014, ref h_015, ref h_016, ref h_017, ref h_01, ref h_019, ref h_020);

                }
                else
                {
                    if (verze_obalky_cislo == 3)
                    {

                        napln_hodnoty_z_xml_obalka_3(cjs1, cjs10, ref h_009, ref h_010, ref h_011, ref h_012, ref h_013, ref h_014, ref h_015, ref h_016, ref h_017, ref h_01, ref h_019, ref h_020);

                    }
                    else
                    {
                        messtest = "Metoda UDAJE_zravy() \r\nNeznámá verze čísla obálky  \r\nSoubor " + cjs1;
                        MessageBox.Show(messtest);
                     
                    }
                }

                if (h_01.Length==0)
                {
                   h_018 = 0;

                }
                else
                {
                    h_018 = Int32.Parse(h_01); 
                
                }
                System.IO.File.Delete(cjs10);

            }
            catch ( Exception ss)
            {

                messtest = messtest + "\r\n\r\n" + ss.Message;
            }

            


            return messtest;


        }

        /// <summary>
        /// Returns the text between the first el1 and the first el2, also stored in k2, wrapped in
        /// both markers when pridat is true. If el2 is absent or sits at position 0, the result is
        /// empty. Example: "&lt;a&gt;&lt;Data&gt;xy&lt;/Data&gt;" with "&lt;Data&gt;" and
        /// "&lt;/Data&gt;": start 3+6=9, el2 at 11, length (11+7-9)-7=2, result "xy".
        /// </summary>
        private string vyjmi_retezec_zretezce(string k1, ref string k2, string el1, string el2, bool pridat)
        {
            k2 = "";

            int poleIndex1 = k1.IndexOf(el1);
            poleIndex1 += el1.Length;

            int poleIndexKonec = k1.IndexOf(el2);
            if (poleIndexKonec < 1)
            {
                return "";
            }
            poleIndexKonec += el2.Length;



            k2 = k1.Substring(poleIndex1, (poleIndexKonec - poleIndex1) - el2.Length);

      


            if (pridat == true)
            {
                k2 = el1 + k2 + el2;
            }





            return k2;
        }


        /// <summary>
        /// Rewrites each character through a fixed table: the listed code points from 1025 to 1119
        /// become single values from 129 to 255, and every other character passes through
        /// unchanged. Example: 1040 gives 192, 1103 gives 255, and 'A' (65) stays 65. The result is
        /// still a .NET string whose chars carry those values.
        /// </summary>
        public string uni_do_asci(string retez)
        {


            char[] ch = retez.ToCharArray();
           string  vysledek;
            int cislo = 0;
  
            vysledek = "";

            for (int i = 0; i < ch.Length; i++)
            {
                int kod_znaku = ch[i];
                
                switch (kod_znaku)
                {
                    case 1027: cislo = 129; break;
                    case 1107: cislo = 131; break;
                    case 1033: cislo = 138; break;
                    case 1034: cislo = 140; break;
                    case 1036: cislo = 141; break;
                    case 1039: cislo = 143; break;
                    case 1106: cislo = 144; break;
                    case 1113: cislo = 154; break;
                    case 1114: cislo = 156; break;
                    case 1116: cislo = 157; break;
                    case 1119: cislo = 159; break;
                    case 1038: cislo = 161; break;
                    case 1118: cislo = 162; break;
                    case 1032: cislo = 163; break;
                    case 1025: cislo = 168; break;
                    case 1028: cislo = 170; break;
                    case 1031: cislo = 175; break;
                    case 1030: cislo = 178; break;
                    case 1110: cislo = 179; break;
                    case 1105: cislo = 184; break;
                    case 1108: cislo = 186; break;
                    case 1112: cislo = 188; break;
                    case 1029: cislo = 189; break;
                    case 1109: cislo = 190; break;
                    case 1111: cislo = 191; break;
                    case 1040: cislo = 192; break;       //А
                    case 1041: cislo = 193; break;		   //Б
                    case 1042: cislo = 194; break;		   //В
                    case 1043: cislo = 195; break;		   //Г
                    case 1044: cislo = 196; break;		   //Д
                    case 1045: cislo = 197; break;		   //Е
                    case 1046: cislo = 198; break;		   //Ж
                    case 1047: cislo = 199; break;		   //З
                    case 1048: cislo = 200; break;		   //И
                    case 1049: cislo = 201; break;		   //Й
                    case 1050: cislo = 202; break;		   //К
                    case 1051: cislo = 203; break;		   //Л
                    case 1052: cislo = 204; break;		   //М
                    case 1053: cislo = 205; break;		   //Н
                    case 1054: cislo = 206; break;		   //О
                    case 1055: cislo = 207; break;		   //П
                    case 1056: cislo = 208; break;		   //Р
                    case 1057: cislo = 209; break;		   //С
                    case 1058: cislo = 210; break;		   //Т
                    case 1059: cislo = 211; break;		   //У
                    case 1060: cislo = 212; break;		   //Ф
                    case 1061: cislo = 213; break;		   //Х
                    case 1062: cislo = 214; break;		   //Ц
                    case 1063: cislo = 215; break;		   //Ч
                    case 1064: cislo = 216; break;		   //Ш
                    case 1065: cislo = 217; break;		   //Щ
                    case 1066: cislo = 218; break;
                    case 1067: cislo = 219; break;		   //Ы
                    case 1068: cislo = 220; break;		   //Ь
                    case 1069: cislo = 221; break;		   //Э
                    case 1070: cislo = 222; break;		   //Ю
                    case 1071: cislo = 223; break;		   //Я
                    case 1072: cislo = 224; break;		   //а
                    case 1073: cislo = 225; break;		   //б
                    case 1074: cislo = 226; break;		   //в
                    case 1075: cislo = 227; break;		   //г
                    case 1076: cislo = 228; break;		   //д
                    case 1077: cislo = 229; break;		   //е
                    case 1078: cislo = 230; break;		   //ж
                    case 1079: cislo = 231; break;		   //з
                    case 1080: cislo = 232; break;		   //и
                    case 1081: cislo = 233; break;		   //й
                    case 1082: cislo = 234; break;		   //к
                    case 1083: cislo = 235; break;		   //л
                    case 1084: cislo = 236; break;		   //м
                    case 1085: cislo = 237; break;		   //н
                    case 1086: cislo = 238; break;		   //о
                    case 1087: cislo = 239; break;		   //п
                    case 1088: cislo = 240; break;		   //р
                    case 1089: cislo = 241; break;		   //с
                    case 1090: cislo = 242; break;		   //т
                    case 1091: cislo = 243; break;		   //у
                    case 1092: cislo = 244; break;		   //ф
                    case 1093: cislo = 245; break;		   //х
                    case 1094: cislo = 246; break;		   //ц
                    case 1095: cislo = 247; break;		   //ч
                    case 1096: cislo = 248; break;		   //ш
                    case 1097: cislo = 249; break;		   //щ
                    case 1098: cislo = 250; break;		   //ъ
                    case 1099: cislo = 251; break;		   //ы
                    case 1100: cislo = 252; break;		   //ь
                    case 1101: cislo = 253; break;		   //э
                    case 1102: cislo = 254; break;		   //ю
                    case 1103: cislo = 255; break;		   //я

                    default: cislo = kod_znaku; break;



                }


                vysledek = vysledek + (char)cislo;

            }

            return vysledek;
        }
    }
}
