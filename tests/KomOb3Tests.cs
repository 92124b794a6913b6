/*
 * Exercises the kom_ob_3 envelope library end to end. Each test gets a fresh working folder from
 * Prostredi, builds an envelope (through Prostredi.Obalka or by hand in RucniObalka) and opens it
 * with citron1.zpracuj_obalku_3. It then checks the returned error text, the valid_sign flag and
 * the output file, which is read as code page 1250. Calls that may show message boxes run inside
 * Prostredi.ZavirejOkna, and the number of windows it closed is asserted too. Further tests cover
 * error envelopes, unknown versions, header and certificate details, hashing, character mapping
 * and the self-test error file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using kom_ob_3;
using Xunit;

namespace tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so pr gives every test its own temp folder and
    /// current directory, and Dispose removes them.
    /// </summary>
    public class KomOb3Tests : IDisposable
    {
        /// <summary>
        /// The shared payload for all three test classes. H01 and H02 reappear as PrimaryID and
        /// SecondaryID of the envelope in Trida1Tests, and the accented text shows whether
        /// characters survive the round trip through code page 1250.
        /// </summary>
        public const string Zprava = "<CZ515A><H><H01>MRN123</H01><H02>LRN456</H02></H><Polozka>Čajová konvice</Polozka></CZ515A>";
        private readonly Prostredi pr = new Prostredi();
        private readonly citron1 ko = new citron1();
        /// <summary>
        /// Passed by ref to the library calls as their working folder. It ends with a separator
        /// because paths are built from it by concatenation.
        /// </summary>
        private string prac;

        /// <summary>
        /// prac lies inside the per-test folder, so it is deleted together with it.
        /// </summary>
        public KomOb3Tests() { prac = pr.Adr + "prac" + Path.DirectorySeparatorChar; Directory.CreateDirectory(prac); }
        public void Dispose() { pr.Dispose(); }

        /// <summary>
        /// Builds an envelope of the given version for participant EC01 at obalka.xml, signed with
        /// uzivatel.pfx and encrypted for celni.cer.
        /// </summary>
        private string Vytvor(int verze) { return pr.Obalka(verze, "EC01", pr.Adr + "obalka.xml"); }

        /// <summary>
        /// Opens an envelope with the private key pfx and its password. podpis_cer is the
        /// certificate the signature is verified against, by default the signer's own. The extra
        /// output rppzso is discarded.
        /// </summary>
        private string Otevri(string obalka, string pfx, string heslo, ref bool valid_sign, string podpis_cer = "uzivatel.cer")
        {
            string rppzso = "";
            return ko.zpracuj_obalku_3(ref prac, obalka, pr.Adr + "vystup.xml", Prostredi.Data + pfx, heslo, Prostredi.Data + podpis_cer, ref valid_sign, true, ref rppzso);
        }

        /// <summary>
        /// A v3 envelope around the signed message, its Data left plain when klic is null and
        /// otherwise encrypted with klic for the customs certificate, laid out as citron1 does;
        /// za_daty stands after the Data element.
        /// </summary>
        private string RucniObalka(string podepsana, SymmetricAlgorithm klic, string za_daty = "")
        {
            // The hand-built text follows the v3 layout: Header, MessageMetadata with the message
            // type, then XmlMessage holding Data. za_daty lands between Data and the closing
            // XmlMessage tag.
            string cjs = pr.Adr + "rucni.xml";
            File.WriteAllText(cjs, "<EcrEnvelope xmlns=\"http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0\"><Header EnvelopeGuid=\"g\" Domain=\"ICS\" />"
                + "<MessageMetadata Type=\"CZ515A\" /><XmlMessage SignatureContext=\"datacontent\"><Data>" + podepsana + "</Data>" + za_daty + "</XmlMessage></EcrEnvelope>");
            if (klic == null)
                return cjs;
            // PreserveWhitespace keeps the signed text unchanged, so the signature inside Data can
            // still verify after the document is loaded and written again.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(cjs);
            // Replaces the Data element with its encrypted form using the given symmetric key; the
            // 3DES test then finds the tripledes-cbc method in the written file.
            citron1.Encrypt_6(doc, "Data", klic);
            X509Certificate2 celni = new X509Certificate2(Prostredi.Data + "celni.cer");
            // The session key is wrapped with the customs certificate's RSA public key using
            // PKCS#1 v1.5, matching the rsa-1_5 method declared in the EncryptedKey below.
            string klic_rsa = Convert.ToBase64String(new RSAPKCS1KeyExchangeFormatter(celni.PublicKey.Key).CreateKeyExchange(klic.Key));
            // The inner KeyInfo names the wrapping certificate by issuer and serial number.
            // Convert.ToInt32 with base 16 turns the certificate's hex serial into the decimal
            // form written in X509SerialNumber.
            string keyinfo = "<KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><EncryptedKey xmlns=\"http://www.w3.org/2001/04/xmlenc#\">"
                + "<EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#rsa-1_5\" /><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\">"
                + "<X509Data><X509IssuerSerial><X509IssuerName>" + celni.Issuer + "</X509IssuerName><X509SerialNumber>"
                + Convert.ToInt32(celni.SerialNumber, 16) + "</X509SerialNumber></X509IssuerSerial></X509Data></KeyInfo>"
                + "<CipherData><CipherValue>" + klic_rsa + "</CipherValue></CipherData></EncryptedKey></KeyInfo><CipherData>";
            // The StringBuilder.Replace overload with a start index and a count of 12 (the length
            // of "<CipherData>") rewrites only the first CipherData tag, so KeyInfo goes in just
            // before it.
            File.WriteAllText(cjs, new StringBuilder(doc.OuterXml).Replace("<CipherData>", keyinfo, doc.OuterXml.IndexOf("<CipherData>"), 12).ToString());
            return cjs;
        }

        /// <summary>
        /// Signs Zprava with the user's key into podepsana.xml and returns the signed XML as text;
        /// SignXmlFile_6 returns an empty string on success.
        /// </summary>
        private string Podepsana()
        {
            string podepsana = pr.Adr + "podepsana.xml";
            Assert.Equal("", citron1.SignXmlFile_6(pr.Soubor("zprava.xml", Zprava), podepsana, new X509Certificate2(Prostredi.Data + "uzivatel.pfx", "podpis"), 2));
            return File.ReadAllText(podepsana);
        }

        /// <summary>
        /// Runs for both envelope versions. vrat_cislo_obalky must first report the version, then
        /// v2 is opened with zpracuj_obalku_2 and v3 through Otevri.
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void Obalku_vytvori_a_otevre_s_platnym_podpisem(int verze)
        {
            string obalka = Vytvor(verze);
            Assert.Equal(verze, ko.vrat_cislo_obalky(obalka));
            bool valid_sign = false;
            string rppzso = "";
            string chyba = verze == 2
                ? ko.zpracuj_obalku_2(ref prac, obalka, pr.Adr + "vystup.xml", Prostredi.Data + "celni.pfx", "sifra", Prostredi.Data + "uzivatel.cer", ref valid_sign, true, ref rppzso)
                : Otevri(obalka, "celni.pfx", "sifra", ref valid_sign);
            // An empty error string means the envelope was opened without error.
            Assert.Equal("", chyba);
            Assert.True(valid_sign);
            Assert.Contains(Zprava, File.ReadAllText(pr.Adr + "vystup.xml", Encoding.GetEncoding(1250)));

            // The signature is checked against the expected signer's certificate, not the one it carries.
            Assert.Equal("", Otevri(obalka, "celni.pfx", "sifra", ref valid_sign, "celni.cer"));
            Assert.False(valid_sign);
        }

        /// <summary>
        /// velke.cer carries a serial number that is written out in decimal as 1885667171979194497,
        /// a value far beyond the int range. Creating and opening the envelope must still succeed
        /// without a single window.
        /// </summary>
        [Fact]
        public void Certifikat_s_dlouhym_seriovym_cislem()
        {
            string obalka = "", chyba = "";
            Assert.Equal(0, Prostredi.ZavirejOkna(() => obalka = pr.Obalka(3, "EC01", pr.Adr + "obalka.xml", "velke.cer")));
            Assert.Contains("<X509SerialNumber>1885667171979194497</X509SerialNumber>", File.ReadAllText(obalka));
            bool valid_sign = false;
            Assert.Equal(0, Prostredi.ZavirejOkna(() => chyba = Otevri(obalka, "velke.pfx", "velke", ref valid_sign)));
            Assert.Equal("", chyba);
            Assert.True(valid_sign);
            Assert.Contains(Zprava, File.ReadAllText(pr.Adr + "vystup.xml", Encoding.GetEncoding(1250)));
        }

        /// <summary>
        /// Opening with stara.pfx shows two windows: the first, answered Yes, lets processing go
        /// on, and the serial-number refusal follows. A second open with celni.pfx must then show
        /// no window and succeed.
        /// </summary>
        [Fact]
        public void Prosly_klic_meni_hodiny_jen_pri_svem_rozsifrovani()
        {
            string obalka = Vytvor(3);
            bool valid_sign = false;
            string chyba = "";
            // Answered Yes ("continue anyway"), then refused for its serial number before any decryption.
            Assert.Equal(2, Prostredi.ZavirejOkna(() => chyba = Otevri(obalka, "stara.pfx", "sifra", ref valid_sign), DialogResult.Yes));
            Assert.StartsWith("Byl zjištěn rozdíl seriových čísel", chyba);

            // The next decryption does not set the clock (here that would fail, as there is no kernel32).
            Assert.Equal(0, Prostredi.ZavirejOkna(() => chyba = Otevri(obalka, "celni.pfx", "sifra", ref valid_sign)));
            Assert.Equal("", chyba);
            Assert.True(valid_sign);
        }

        /// <summary>
        /// Uses 3DES instead of the aes256-cbc method that citron1 writes itself (see
        /// Udaje_zpravy_a_certifikatu), so decryption has to take the algorithm from the envelope.
        /// </summary>
        [Fact]
        public void Obalka_3DES_se_rozsifruje()
        {
            string obalka = RucniObalka(Podepsana(), new TripleDESCryptoServiceProvider());
            bool valid_sign = false;
            Assert.Contains("#tripledes-cbc", File.ReadAllText(obalka));
            Assert.Equal("", Otevri(obalka, "celni.pfx", "sifra", ref valid_sign));
            Assert.True(valid_sign);
            Assert.Contains("Čajová konvice", File.ReadAllText(pr.Adr + "vystup.xml", Encoding.GetEncoding(1250)));
        }

        /// <summary>
        /// An unencrypted envelope with the untouched message verifies. Changing one word in the
        /// signed text still returns no error, but valid_sign becomes false and the changed text
        /// reaches the output.
        /// </summary>
        [Fact]
        public void Nesifrovana_obalka_se_zmenenou_zpravou_ma_neplatny_podpis()
        {
            bool valid_sign = true;
            Assert.Equal("", Otevri(RucniObalka(Podepsana(), null), "celni.pfx", "sifra", ref valid_sign));
            Assert.True(valid_sign);

            Assert.Equal("", Otevri(RucniObalka(Podepsana().Replace("Čajová", "Kávová"), null), "celni.pfx", "sifra", ref valid_sign));
            Assert.False(valid_sign);
            Assert.Contains("Kávová konvice", File.ReadAllText(pr.Adr + "vystup.xml", Encoding.GetEncoding(1250)));

            // A signature after the Data element is put back into the message before it is checked.
            string podepsana = Podepsana();
            // od is where the Signature element starts; delka adds 12, the length of
            // "</Signature>", to cover the whole element including its closing tag.
            int od = podepsana.IndexOf("<Signature"), delka = podepsana.IndexOf("</Signature>") + 12 - od;
            valid_sign = false;
            string chyba = "";
            // The message without its signature goes into Data and the cut-out Signature goes
            // after it through za_daty; no window may appear.
            Assert.Equal(0, Prostredi.ZavirejOkna(() => chyba = Otevri(RucniObalka(podepsana.Remove(od, delka), null, podepsana.Substring(od, delka)), "celni.pfx", "sifra", ref valid_sign)));
            Assert.Equal("", chyba);
            Assert.True(valid_sign);
            Assert.Contains("Čajová konvice", File.ReadAllText(pr.Adr + "vystup.xml", Encoding.GetEncoding(1250)));
        }

        /// <summary>
        /// Error envelopes in both the v3 and the v2 layout give the same four-line text (code,
        /// original envelope guid, error type, description) joined by CRLF, and zpracuj_obalku_3
        /// accepts the v2 layout as well.
        /// </summary>
        [Fact]
        public void Chybova_obalka_vrati_text_chyby()
        {
            bool valid_sign = false;
            string v3 = pr.Soubor("chyba3.xml", "<EcrEnvelope xmlns=\"http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0\"><MessageMetadata Type=\"Error\" />"
                + "<Error Code=\"17\" EnvelopeGuid=\"abc\" Type=\"Podpis\" Description=\"Neplatný podpis\" /></EcrEnvelope>");
            Assert.Equal("Kod chyby: 17\r\nGuidPuvodniObalky: abc\r\nTypChyby: Podpis\r\nPopis: Neplatný podpis", Otevri(v3, "celni.pfx", "sifra", ref valid_sign));

            string v2 = pr.Soubor("chyba2.xml", "<EcrObalka xmlns=\"http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0\"><Zprava Typ=\"Error\" />"
                + "<Chyba><PopisChyby Kod=\"18\" GuidPuvodniObalky=\"def\" TypChyby=\"Schema\" Popis=\"Chybí H01\" /></Chyba></EcrObalka>");
            Assert.Equal("Kod chyby: 18\r\nGuidPuvodniObalky: def\r\nTypChyby: Schema\r\nPopis: Chybí H01", Otevri(v2, "celni.pfx", "sifra", ref valid_sign));
        }

        /// <summary>
        /// uzivatel.pfx is not the key the envelope was encrypted for. One window appears, the
        /// error text starts with the serial-number mismatch and no output file is written.
        /// </summary>
        [Fact]
        public void Klic_jineho_seriového_cisla_je_odmitnut()
        {
            string obalka = Vytvor(3);
            bool valid_sign = false;
            string chyba = "";
            Assert.Equal(1, Prostredi.ZavirejOkna(() => chyba = Otevri(obalka, "uzivatel.pfx", "podpis", ref valid_sign)));
            Assert.StartsWith("Byl zjištěn rozdíl seriových čísel", chyba);
            Assert.False(File.Exists(pr.Adr + "vystup.xml"));
        }

        /// <summary>
        /// Bare Zprava is no envelope, so vrat_cislo_obalky returns 0 and zpracuj_obalku_3 reports
        /// an unknown version number.
        /// </summary>
        [Fact]
        public void Neznama_verze_obalky_je_odmitnuta()
        {
            bool valid_sign = false;
            string cjs = pr.Soubor("jine.xml", Zprava);
            Assert.Equal(0, ko.vrat_cislo_obalky(cjs));
            Assert.StartsWith("Metoda zpracuj_obalku_3() \r\nNeznámá verze čísla obálky", Otevri(cjs, "celni.pfx", "sifra", ref valid_sign));
        }

        /// <summary>
        /// UDAJE_zravy reads header data of a v3 envelope through ref parameters: root element
        /// name, message type, encryption method and a serial number in h_018, and it sets h_020 to
        /// false. UDAJE_CERT reads serial and validity from a PFX file.
        /// </summary>
        [Fact]
        public void Udaje_zpravy_a_certifikatu()
        {
            string obalka = Vytvor(3);
            string h_009 = "", h_010 = "", h_011 = "", h_012 = "", h_013 = "", h_014 = "", h_015 = "", h_016 = "", h_017 = "", h_019 = "";
            int h_018 = 0;
            bool h_020 = true;
            Assert.Equal("", ko.UDAJE_zravy(obalka, ref h_009, ref h_010, ref h_011, ref h_012, ref h_013, ref h_014, ref h_015, ref h_016, ref h_017, ref h_018, ref h_019, ref h_020));
            Assert.Equal("EcrEnvelope", h_009);
            Assert.Equal("CZ515A", h_010);
            Assert.Equal("http://www.w3.org/2001/04/xmlenc#aes256-cbc", h_015);
            Assert.Equal(0x1A2B02, h_018);
            Assert.False(h_020);

            int serial = 0;
            DateTime od = default(DateTime), @do = default(DateTime);
            Assert.Equal("", ko.UDAJE_CERT(Prostredi.Data + "uzivatel.pfx", "podpis", ref serial, ref od, ref @do));
            Assert.Equal(0x1A2B01, serial);
            // The test certificate is already valid and stays valid for more than forty years.
            Assert.True(od < DateTime.Now && @do > DateTime.Now.AddYears(40));
            // A missing certificate file is reported as returned text, not as an exception.
            Assert.Equal("Soubor certifikátu [neni.pfx] nebyl nalezen.", ko.UDAJE_CERT("neni.pfx", "", ref serial, ref od, ref @do));
        }

        /// <summary>
        /// razitko_sha, and ComputeHash called with "sha256" and an empty byte array, must both
        /// return the Base64 of SHA-256 over the UTF-8 bytes.
        /// </summary>
        [Fact]
        public void Razitko_sha_je_base64_sha256()
        {
            string ocekavane = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Čajová konvice")));
            Assert.Equal(ocekavane, ko.razitko_sha("Čajová konvice"));
            Assert.Equal(ocekavane, citron1.ComputeHash("Čajová konvice", "sha256", new byte[0]));
        }

        [Fact]
        public void Azbuka_na_znaky_kodove_stranky()
        {
            // uni_do_asci maps Cyrillic letters to single characters below U+0100: А becomes
            // U+00C0, я becomes U+00FF and Ё becomes U+00A8, while Latin A passes unchanged.
            Assert.Equal("\u00C0\u00FFA\u00A8", ko.uni_do_asci("АяAЁ"));
        }

        /// <summary>
        /// vrat_retez echoes its input and sets its ref output to "pokus". vrat_retez_z_chybou
        /// shows one window and still returns its input. The error file in the working folder then
        /// starts with a timestamped self-test line and holds the unexpected-error text on its
        /// third line.
        /// </summary>
        [Fact]
        public void Samotest_zapisuje_do_souboru_chyb()
        {
            string retez2 = "";
            Assert.Equal("abc", ko.vrat_retez("abc", ref retez2));
            Assert.Equal("pokus", retez2);
            string vysledek = null;
            Assert.Equal(1, Prostredi.ZavirejOkna(() => vysledek = ko.vrat_retez_z_chybou("xyz")));
            Assert.Equal("xyz", vysledek);
            string[] radky = File.ReadAllLines(pr.Adr + "obalka_2.err ");
            Assert.Matches(@"^\d\d\.\d\d\.\d{4} \d\d:\d\d:\d\d   Byl proveden test funkčnosti knihovny kom_ob_2.citron1$", radky[0]);
            Assert.Contains("Došlo k neočekávané chybě: ", radky[2]);
        }
    }
}
