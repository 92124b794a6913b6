/*
 * Configures a machine once for RSA SHA-256/384/512 signatures. It edits each machine.config found
 * for the 32- and 64-bit .NET 2.0 and 4.0 runtimes, then installs two DLLs from the servis
 * subfolder into the GAC with gacutil. Control runs Main → servis_02_a → edit_machine_config →
 * edit_machine_config_2 for each path → uprava_ma_configu, which does the XML edit. Errors come
 * back up as text, and an empty string means success. Each method checks for mes.txt in the
 * current directory and, if it is there, shows message boxes that trace every step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Diagnostics;

namespace reg_conf
{
    /// <summary>
    /// Holds only static methods; the sole state shared between them is the working directory,
    /// which locates the marker file, mes.txt and the servis folder.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The marker file is relative to the current directory, so the setup runs again when
        /// started from another folder. It is written only when servis_02_a returns no error, so a
        /// failed edit or install, or a crash there, means the next start tries again.
        /// </summary>
        static void Main(string[] args)
        {
            // Any existing file with this name, whatever its content, skips the whole setup.
            string cjs = "servis_ok.txt";
            if (!File.Exists(cjs))
            {
                if (servis_02_a().Length == 0)
                    File.AppendAllText(cjs, "Registrace dll provedena " + DateTime.Now.ToString(), Encoding.Default);
            }
        }

        /// <summary>
        /// v novejsich 2.0 obsahuji potrebne registrace
        /// windows7 
        /// </summary>
        /// <returns></returns>
        public static string servis_02_a()
        {
            // Presence of mes.txt in the current directory switches on the step-by-step message
            // boxes; without it, only errors from the config edit are shown.
            bool mes = File.Exists(@"mes.txt");

            // The config files are edited before the GAC installs are started, and a failure there
            // is shown and returned, but the installs run either way.
            string chyba = edit_machine_config();

            // registrace Security.Cryptography.dll
            string cd = Directory.GetCurrentDirectory();
            // Both the tool and the DLL paths are wrapped in quotes, so a current directory
            // containing spaces still reaches gacutil as a single argument.
            string poc = "\"" + cd + @"\servis\gacutil.exe" + "\"";
            string cjs_dll = "\"" + cd + @"\servis\Security.Cryptography.dll" + "\"";

            // One Process object is reused for both installs: FileName and Arguments are set again
            // before each Start, and the window is hidden for both runs.
            Process p01 = new Process();
            p01.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            if (mes) System.Windows.Forms.MessageBox.Show("Budu provádět \r\n" + poc + " -i " + cjs_dll + "\r\n");
            p01.StartInfo.FileName = poc;
            // The -i switch installs the assembly into the GAC; the leading space only separates
            // it from the tool path in the message text.
            p01.StartInfo.Arguments = " -i " + cjs_dll;
            // Each install is awaited, and a non-zero exit code of gacutil is returned as an error.
            p01.Start();
            p01.WaitForExit();
            // For example, exit code 1 appends a line naming the quoted DLL path and the code, so
            // several failures accumulate one per line.
            if (p01.ExitCode != 0) chyba += "Instalace " + cjs_dll + " skončila chybou " + p01.ExitCode + "\r\n";

            // registrace
            cjs_dll = "\"" + cd + @"\servis\Microsoft.VisualBasic.PowerPacks.Vs.dll" + "\"";
            if (mes) System.Windows.Forms.MessageBox.Show("Budu provádět \r\n" + poc + " -i " + cjs_dll + "\r\n");
            p01.StartInfo.FileName = poc;
            p01.StartInfo.Arguments = " -i " + cjs_dll;
            // Starts only after the first gacutil run has exited, so the two installs never
            // overlap.
            p01.Start();
            p01.WaitForExit();
            if (p01.ExitCode != 0) chyba += "Instalace " + cjs_dll + " skončila chybou " + p01.ExitCode + "\r\n";

            // Returns the config-edit text followed by any install errors, so Main writes its
            // marker only when both parts are empty.
            return chyba;

        }   // servis_02_a()




        /// <summary>
        /// upraveni machine.config
        /// </summary>
        /// <returns></returns>
        public static string edit_machine_config()
        {
            string chyba = "";
            try
            {

                bool mes = File.Exists(@"mes.txt");

                // The Windows directory is taken from the windir environment variable. If that
                // variable is absent, ToString throws and the catch below reports it.
                System.Collections.IDictionary id = System.Environment.GetEnvironmentVariables();

                string cjs_conf = id["windir"].ToString() + @"\Microsoft.NET\Framework\v2.0.50727\config\machine.config";
                // edit_machine_config_2 returns an empty string for a missing file, so a machine
                // without a given runtime or bitness adds nothing to the result.
                chyba += edit_machine_config_2(cjs_conf);

                cjs_conf = id["windir"].ToString() + @"\Microsoft.NET\Framework64\v2.0.50727\config\machine.config";
                chyba += edit_machine_config_2(cjs_conf);

                cjs_conf = id["windir"].ToString() + @"\Microsoft.NET\Framework\v4.0.30319\config\machine.config";
                chyba += edit_machine_config_2(cjs_conf);

                cjs_conf = id["windir"].ToString() + @"\Microsoft.NET\Framework64\v4.0.30319\config\machine.config";
                chyba += edit_machine_config_2(cjs_conf);


            }
            catch (Exception e)
            {
                // Plain assignment discards any messages gathered from earlier paths, so only the
                // exception text is returned.
                chyba = "Došlo k chybě: " + e.Message;
                System.Windows.Forms.MessageBox.Show(chyba);

                System.Windows.Forms.MessageBox.Show(chyba,
                    "Enveloper.NET - Chyba",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            return chyba;
        }   // edit_machine_config()





        /// <summary>
        /// editace konkretniho souboru machine.config
        /// </summary>
        /// <param name="cjs_conf">cesta ked souboru machine.config</param>
        /// <returns></returns>
        public static string edit_machine_config_2(string cjs_conf)
        {
            string chyba = "";
            try
            {

                bool mes = File.Exists(@"mes.txt");

                // A missing file is not an error: it is reported only when mes.txt exists, and the
                // method returns an empty string.
                if (File.Exists(cjs_conf))
                {
                    if (mes)
                        System.Windows.Forms.MessageBox.Show("Soubor " + '\r' + "[" + cjs_conf + "]" + '\r' + " existuje. Provedu jeho upravu.");

                    // The empty second argument makes uprava_ma_configu save over the same file.
                    uprava_ma_configu(cjs_conf, "");
                    
                }
                else
                {
                    if (mes)
                        System.Windows.Forms.MessageBox.Show("Soubor " + '\r' + "[" + cjs_conf + "]" + '\r' + " NEexistuje");
                }
            }
            catch (Exception e)
            {
                // Errors such as a denied write to a system config file end here, with the method
                // name prefixed so the caller can tell which step failed.
                chyba = "edit_machine_config_2()   Došlo k chybě: " + e.Message;
                System.Windows.Forms.MessageBox.Show(chyba);

                System.Windows.Forms.MessageBox.Show(chyba,
                    "Enveloper.NET - Chyba",
                    System.Windows.Forms.MessageBoxButtons.OK, 
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            return chyba;
        }   // edit_machine_config_2()



        /// <summary>
        /// upraví konfigurak.
        /// </summary>
        /// <param name="cjs1"></param>
        /// <param name="cjs2">Pokud není prázdné, budu modifikovat druhý konfigurák.
        /// Tady pak je jeho cesta, kam se vytvoří</param>
        /// <returns></returns>
        public static string uprava_ma_configu(string cjs1, string cjs2)
        {
            bool mes = File.Exists(@"mes.txt");

            // When druhy is true, the source file is left as it is and the result goes to the cjs2
            // path instead.
            bool druhy = false;
            if (cjs2.Length > 0)
            {
                druhy = true;
            }

            // A forward-only scan checks whether the edit was already made before the whole
            // document is loaded.
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(cjs1);
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            reader.XmlResolver = null;
            bool test = false;
            // The loop stops at the first element named exactly cryptoClass anywhere in the file,
            // whatever its parent, and treats that as already configured.
            while (reader.Read())
            {
                // Comparing the enum's name as a string is equivalent to checking for
                // XmlNodeType.Element.
                if (reader.NodeType.ToString() == "Element")
                {
                    if (reader.Name == "cryptoClass")
                    {
                        test = true;
                        break;
                    }
                }
            }

            if (test)
            {
                if (mes)
                    System.Windows.Forms.MessageBox.Show("Soubor  " + '\r' +
                        " [" + cjs1 + "] " + '\r' + " není zapotřebí upravovat ");

                reader.Close();
                // "1" means nothing was written; the method returns "2" only after a completed
                // edit.
                return "1";
            }
            // The reader is closed before the same path is loaded and possibly overwritten below,
            // so the file is not still held open.
            reader.Close();

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            //citas do xml na stranku 
            doc.Load(cjs1);


            System.Xml.XmlNode node;
            // The root configuration element is taken as the parent, and a new mscorlib element is
            // appended after its existing children.
            node = doc.SelectSingleNode("configuration");

            // <configuration>
            //<mscorlib>
            System.Xml.XmlNode just_node;
            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "mscorlib", null);
            node.AppendChild(just_node);

            // <configuration>
            //<mscorlib>
            //<cryptographySettings>
            node = doc.SelectSingleNode("configuration/mscorlib");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "cryptographySettings", null);
            node.AppendChild(just_node);


            // <configuration>
            //<mscorlib>
            //<cryptographySettings>
            //<cryptoNameMapping>
            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "cryptoNameMapping", null);
            node.AppendChild(just_node);

            // <configuration>
            //<mscorlib>
            //<cryptographySettings>
            //<cryptoNameMapping>
            //<cryptoClasses>
            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "cryptoClasses", null);
            node.AppendChild(just_node);



            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses");

            // Each element gets a numbered temporary name, so the SelectSingleNode path on the
            // next line finds exactly the node just created rather than an earlier sibling; the
            // numbers are stripped from the saved text further down.
            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "cryptoClass1", null);
            node.AppendChild(just_node);

            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses/cryptoClass1");
            // The attribute name is a short alias that the nameEntry elements below refer to
            // through their class attribute.
            System.Xml.XmlAttribute newAtt = doc.CreateAttribute("RSASHA256SignatureDescription");
            node.Attributes.Append(newAtt);

            // The class is given by its full name plus assembly name, version, culture and public
            // key token, which ties it to the strongly named Security.Cryptography assembly that
            // servis_02_a installs into the GAC.
            node.Attributes.GetNamedItem("RSASHA256SignatureDescription").Value = "Security.Cryptography.RSAPKCS1SHA256SignatureDescription, Security.Cryptography, Version=1.5.0.0, Culture=neutral, PublicKeyToken=f1a123e96d3cbf86";






            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "cryptoClass2", null);
            node.AppendChild(just_node);

            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses/cryptoClass2");
            newAtt = doc.CreateAttribute("RSASHA384SignatureDescription");
            node.Attributes.Append(newAtt);

            node.Attributes.GetNamedItem("RSASHA384SignatureDescription").Value = "Security.Cryptography.RSAPKCS1SHA384SignatureDescription, Security.Cryptography, Version=1.5.0.0, Culture=neutral, PublicKeyToken=f1a123e96d3cbf86";




            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "cryptoClass3", null);
            node.AppendChild(just_node);

            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses/cryptoClass3");
            newAtt = doc.CreateAttribute("RSASHA512SignatureDescription");
            node.Attributes.Append(newAtt);

            node.Attributes.GetNamedItem("RSASHA512SignatureDescription").Value = "Security.Cryptography.RSAPKCS1SHA512SignatureDescription, Security.Cryptography, Version=1.5.0.0, Culture=neutral, PublicKeyToken=f1a123e96d3cbf86";













            // Six nameEntry elements follow, two per hash size, each mapping one XML signature
            // algorithm identifier to one of the three aliases above.
            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "nameEntry1", null);
            node.AppendChild(just_node);


            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry1");

            newAtt = doc.CreateAttribute("name");
            node.Attributes.Append(newAtt);
            // Together with nameEntry2 this gives both identifier forms for RSA with SHA-256, each
            // pointing to the same alias.
            node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2000/09/xmldsig#rsa-sha256";

            newAtt = doc.CreateAttribute("class");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("class").Value = "RSASHA256SignatureDescription";





            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "nameEntry2", null);
            node.AppendChild(just_node);


            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry2");

            newAtt = doc.CreateAttribute("name");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

            newAtt = doc.CreateAttribute("class");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("class").Value = "RSASHA256SignatureDescription";







            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "nameEntry3", null);
            node.AppendChild(just_node);


            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry3");

            newAtt = doc.CreateAttribute("name");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2000/09/xmldsig#rsa-sha384";

            newAtt = doc.CreateAttribute("class");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("class").Value = "RSASHA384SignatureDescription";






            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "nameEntry4", null);
            node.AppendChild(just_node);


            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry4");

            newAtt = doc.CreateAttribute("name");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";

            newAtt = doc.CreateAttribute("class");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("class").Value = "RSASHA384SignatureDescription";







            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "nameEntry5", null);
            node.AppendChild(just_node);


            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry5");

            newAtt = doc.CreateAttribute("name");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2000/09/xmldsig#rsa-sha512";

            newAtt = doc.CreateAttribute("class");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("class").Value = "RSASHA512SignatureDescription";





            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");

            just_node = doc.CreateNode(System.Xml.XmlNodeType.Element, "nameEntry6", null);
            node.AppendChild(just_node);


            node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry6");

            newAtt = doc.CreateAttribute("name");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";

            newAtt = doc.CreateAttribute("class");
            node.Attributes.Append(newAtt);
            node.Attributes.GetNamedItem("class").Value = "RSASHA512SignatureDescription";

            // The document is saved to cjs2 when one was given, and otherwise over the source
            // file.
            string cjs = cjs1;
            if (druhy)
            {
                cjs = cjs2;
            }

            // The numbered names still stand in the saved file at this point; the text pass below
            // renames them.
            doc.Save(cjs);

            // zbaveni forsaci doplenk :-)
            System.IO.StreamReader sr = new System.IO.StreamReader(cjs);
            string eci = sr.ReadToEnd();
            // CurrentEncoding is read after ReadToEnd, because the reader settles on the encoding
            // only once it has looked at the start of the file.
            Encoding kodovani = sr.CurrentEncoding;
            sr.Close();

            // Replace works on the whole text, so for example `<cryptoClass1
            // RSASHA256SignatureDescription="…"/>` becomes `<cryptoClass …/>`. cryptoClasses is
            // left alone because it does not contain cryptoClass1. Any other text in the file
            // containing these strings would be renamed too.
            eci = eci.Replace("cryptoClass1", "cryptoClass");
            eci = eci.Replace("cryptoClass2", "cryptoClass");
            eci = eci.Replace("cryptoClass3", "cryptoClass");
            eci = eci.Replace("nameEntry1", "nameEntry");
            eci = eci.Replace("nameEntry2", "nameEntry");
            eci = eci.Replace("nameEntry3", "nameEntry");
            eci = eci.Replace("nameEntry4", "nameEntry");
            eci = eci.Replace("nameEntry5", "nameEntry");
            eci = eci.Replace("nameEntry6", "nameEntry");

            // zapis
            // Written back in the encoding it was read in, so that a file saved as UTF-8, as its
            // declaration says, stays UTF-8.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(cjs, false,
                kodovani);
            // WriteLine appends a line break after the document, so the rewritten file ends with
            // an extra newline.
            sw.WriteLine(eci);
            sw.Close();

            // info vsude
            if (druhy)
            {
                // The two messages differ only in saying whether a new file was created or the
                // source file was edited in place.
                if (mes)
                    System.Windows.Forms.MessageBox.Show("Byl vytvoren soubor " + '\r' + cjs);
            }
            else
            {
                if (mes)
                    System.Windows.Forms.MessageBox.Show("Byl upraven soubor " + '\r' + cjs);
            }

            // "2" marks a completed edit, as opposed to "1" for a file that already had a
            // cryptoClass element.
            return "2";
        }   // uprava_ma_configu()
        
    }
}
