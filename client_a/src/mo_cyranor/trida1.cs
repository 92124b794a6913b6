/*
 * Installs an assembly into the global assembly cache and patches the .NET machine.config files so
 * that RSA signature algorithm identifiers map to signature-description classes.
 * registrace_dll_gacutil writes a one-command batch script to the working directory, runs it with
 * the given tool and the "-i" switch, waits for it to end and deletes it. edit_machine_config
 * builds four machine.config paths under the Windows folder, and edit_machine_config_2 hands each
 * file that exists to uprava_ma_configu. uprava_ma_configu adds the XML only if no cryptoClass
 * element is present, so running it again leaves an edited file unchanged. The only state the
 * methods share is a mes.txt file in the working directory, which turns on diagnostic message
 * boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Security.Cryptography;

namespace mo_cyranor
{
    public class trida1
    {
        public string vrat_retez(string retez)
        {
            return retez;
        }


        /// <summary>
        /// Fills the three ref arguments from the windir environment variable and always returns an
        /// empty string. Only the v2.0.50727 paths are produced here, while edit_machine_config
        /// also tries the v4.0.30319 folders. If windir is not set, the lookup yields null and
        /// ToString throws, and there is no catch in this method.
        /// </summary>
        public string vrat_cjs_configu(ref string vwindir, ref string cjs_mc_32, ref string cjs_mc_64)
        {
            IDictionary environmentVariables = System.Environment.GetEnvironmentVariables();
            vwindir = environmentVariables["windir"].ToString(); //  cesta do adresare WINDOWS
            cjs_mc_32 = environmentVariables["windir"].ToString() + @"\Microsoft.NET\Framework\v2.0.50727\config\machine.config"; // cesta do machine.config 32b
            cjs_mc_64 = environmentVariables["windir"].ToString() + @"\Microsoft.NET\Framework64\v2.0.50727\config\machine.config"; //cesta do machine.config 64b
            return "";
        }

        /// <summary>
        /// Returns an empty string when the batch script has run to its end, or the message text
        /// when a file is missing or an exception occurs. The exit code of the registration tool is
        /// not read, so an empty result does not mean the assembly was installed.
        /// </summary>
        public string registrace_dll_gacutil(string cjs_reg, string cjs_dll)
        {

            string vysledek = "";
            try
            {
                // The path is relative, so the check looks in the process's current directory.
                // When the file is present, progress message boxes appear and the script gets a
                // pause line.
                bool mes = File.Exists("mes.txt");

                if (mes) { MessageBox.Show("1 registrace_dll_gacutil"); }

                if (!File.Exists(cjs_reg))
                {
                    vysledek = "Soubor " + '\r' + " [" + cjs_reg + "]" + '\r' + "   NEexistuje ";
                    MessageBox.Show(vysledek);
                    return vysledek;
                }

                if (!File.Exists(cjs_dll))
                {
                    vysledek = "Soubor " + '\r' + "[" + cjs_dll + "]" + '\r' + " NEexistuje ";
                    MessageBox.Show(vysledek);
                    return vysledek;
                }

                // Both paths are quoted so that a path with spaces stays one argument. For
                // example, tool C:\t\g.exe and assembly C:\d\a.dll give "C:\t\g.exe"  -i
                // "C:\d\a.dll".
                string cjs_reg_1 = "\"" + cjs_reg + "\"  -i  \"" + cjs_dll + "\"";

                if (mes) { MessageBox.Show("10 registrace_dll_gacutil   " + cjs_reg_1); }

                // The name is fixed and the script goes in the current directory, so each call
                // overwrites any earlier script of the same name.
                String cjsBAT = Directory.GetCurrentDirectory() + @"\inst_gacutil_net.bat";

                //-----##################################################################################          
                //  Vytvoření BAT souboru s příkazem pro registraci do GAC
                //-----##################################################################################            
                var tw = new StreamWriter(cjsBAT);
                // These four lines only set up the console window: no command echo, the code page
                // table, the title and the colours. The registration command follows them.
                tw.WriteLine("echo off");
                tw.WriteLine("graftabl 1250");
                tw.WriteLine("title Proces");
                tw.WriteLine("color 87");
                tw.WriteLine(cjs_reg_1);
                // With the pause line, the wait below lasts until someone presses a key in the
                // console window.
                if (mes) { tw.WriteLine("pause"); }
                // Closing flushes the text and releases the file before the shell opens it.
                tw.Close();

                if (mes) { MessageBox.Show("Byl vytvoren BAT soubor " + cjsBAT); }

                // The script is deleted only after it has finished (with the marker file, after the
                // pause line has been answered).
                System.Threading.Thread.Sleep(800);
                // Starting the .bat by path lets the shell run it through its file association.
                // WaitForExit blocks the calling thread until the script ends.
                using (Process proc = Process.Start(cjsBAT)) { proc.WaitForExit(); }
                System.Threading.Thread.Sleep(800);

                if (File.Exists(cjsBAT)) { File.Delete(cjsBAT); }
                if (mes) { MessageBox.Show("registrace_dll_gacutil provedeno Ok Pokud je otevřeno příkazové okno, zavřete jej prosím..."); }

            }

            catch (System.Exception ex)
            {
                // Any failure, such as the script not being writable or not starting, becomes the
                // returned text and is shown to the user.
                vysledek = "Došlo k chybě: " + ex.Message;
                MessageBox.Show(vysledek);
                MessageBox.Show(vysledek, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return vysledek;
        }



        /// <summary>
        /// Exceptions are caught in each step, so a failure in one file does not stop the others.
        /// This method returns an empty string on success, otherwise the steps' error texts.
        /// </summary>
        public string edit_machine_config()
        {
            string vysledek = "";
            try
            {
                bool mes = File.Exists("mes.txt");

                // All four paths come from the windir variable. If it is missing, the exception is
                // handled by this method's own catch and not by any per-file call.
                IDictionary environmentVariables = System.Environment.GetEnvironmentVariables();

                String cjs_Configu_1 = environmentVariables["windir"].ToString() + @"\Microsoft.NET\Framework\v2.0.50727\config\machine.config"; //cesta do machine.config 32b
                // Each call adds an empty string unless that file failed. For example, if only the
                // third file throws, the result is just that file's "edit_machine_config_2() ..."
                // text.
                vysledek += edit_machine_config_2(cjs_Configu_1);

                String cjs_Configu_2 = environmentVariables["windir"].ToString() + @"\Microsoft.NET\Framework64\v2.0.50727\config\machine.config"; //cesta do machine.config 64b
                vysledek += edit_machine_config_2(cjs_Configu_2);

                String cjs_Configu_3 = environmentVariables["windir"].ToString() + @"\Microsoft.NET\Framework\v4.0.30319\config\machine.config"; //cesta do machine.config 32b
                vysledek += edit_machine_config_2(cjs_Configu_3);

                String cjs_Configu_4 = environmentVariables["windir"].ToString() + @"\Microsoft.NET\Framework64\v4.0.30319\config\machine.config"; //cesta do machine.config 64b
                vysledek += edit_machine_config_2(cjs_Configu_4);

            }
            catch (System.Exception ex)
            {

                // This replaces, and does not add to, any text already collected from earlier
                // files.
                vysledek = "Došlo k chybě: " + ex.Message;
                MessageBox.Show(vysledek);
                MessageBox.Show(vysledek, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return vysledek;
        }


        /// <summary>
        /// A missing file is not an error here and gives an empty result. The "1" or "2" from
        /// uprava_ma_configu is not passed on, so the caller sees only an empty string or the error
        /// text.
        /// </summary>
        public string edit_machine_config_2(string cjs_conf)
        {
            string vysledek = "";
            try
            {
                bool mes = File.Exists("mes.txt");

                if (File.Exists(cjs_conf))
                {
                    if (mes) { MessageBox.Show("Soubor " + '\r' + "[" + cjs_conf + "]" + '\r' + " existuje. Provedu jeho upravu."); }

                    // An empty second argument makes uprava_ma_configu rewrite the file in place.
                    uprava_ma_configu(cjs_conf, "");
                }
                else
                {
                    if (mes) { MessageBox.Show("Soubor " + '\r' + "[" + cjs_conf + "]" + '\r' + " NEexistuje"); }
                }

            }
            catch (System.Exception ex)
            {
                vysledek = "edit_machine_config_2()   Došlo k chybě: " + ex.Message;
                MessageBox.Show(vysledek);
                MessageBox.Show(vysledek, "Enveloper.NET - Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return vysledek;
        }


        /// <summary>
        /// cjs1 is the file to read, and a non-empty cjs2 names a different output file. Returns
        /// "1" when a cryptoClass element already exists and nothing is written, and "2" after
        /// writing. The method has no catch, so XML, IO and null-node exceptions reach the caller.
        /// </summary>
        public string uprava_ma_configu(string cjs1, string cjs2)
        {

            bool mes = File.Exists("mes.txt");
            bool copy_configura = false;
            // A null cjs2 throws here, so callers pass an empty string for an in-place edit.
            if (cjs2.Length > 0)
            {
                copy_configura = true;
            }

            // The streaming pass stops at the first element named cryptoClass at any depth. This
            // check is what makes repeated runs harmless: after one edit the renamed elements are
            // cryptoClass, so a second run returns "1". The null resolver stops any external
            // resource from being fetched while parsing.
            XmlTextReader reader = new XmlTextReader(cjs1);
            reader.XmlResolver = null;
            bool mam = false;

            while (reader.Read())
            {
                // Comparing the enum's text with "Element" has the same effect as comparing with
                // XmlNodeType.Element.
                if (reader.NodeType.ToString() == "Element")
                {
                    if (reader.Name == "cryptoClass")
                    {
                        mam = true;
                        break;
                    }
                }
            }

            if (mam)
            {
                reader.Close();
                if (mes) { MessageBox.Show("Soubor  " + '\r' + " [" + cjs1 + "] " + '\r' + " není zapotřebí upravovat "); }
                return "1";
            }

            else //upravit
            {
                // Closing releases the file handle before the same path is loaded and possibly
                // overwritten below.
                reader.Close();

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(cjs1);

                // Each new element is appended and then found again by its full path, and the path
                // always picks the first match. If the file already has a mscorlib,
                // cryptographySettings, cryptoNameMapping or cryptoClasses element without any
                // cryptoClass element, that element is used and no second one is appended.
                XmlNode node = doc.SelectSingleNode("configuration");
                //----------------------------------
                XmlNode childnode = doc.CreateNode(XmlNodeType.Element, "mscorlib", null);
                // The new element is created every time but is discarded when the lookup finds an
                // existing one.
                if (node.SelectSingleNode("mscorlib") == null) node.AppendChild(childnode);

                node = doc.SelectSingleNode("configuration/mscorlib");
                childnode = doc.CreateNode(XmlNodeType.Element, "cryptographySettings", null);
                if (node.SelectSingleNode("cryptographySettings") == null) node.AppendChild(childnode);

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings");
                childnode = doc.CreateNode(XmlNodeType.Element, "cryptoNameMapping", null);
                if (node.SelectSingleNode("cryptoNameMapping") == null) node.AppendChild(childnode);

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");
                childnode = doc.CreateNode(XmlNodeType.Element, "cryptoClasses", null);
                if (node.SelectSingleNode("cryptoClasses") == null) node.AppendChild(childnode);

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses");
                // The three sibling class elements get distinct placeholder names so that each
                // full path reaches the element just appended. The text pass further down renames
                // all of them to cryptoClass.
                childnode = doc.CreateNode(XmlNodeType.Element, "cryptoClass1", null);
                node.AppendChild(childnode);

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses/cryptoClass1");
                // The attribute name is the alias that the nameEntry elements' class values refer
                // to, and its value is the assembly-qualified type name. The attribute is appended
                // empty and then given its value through a lookup by name.
                XmlAttribute xa = doc.CreateAttribute("RSASHA256SignatureDescription");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("RSASHA256SignatureDescription").Value = "Security.Cryptography.RSAPKCS1SHA256SignatureDescription, Security.Cryptography, Version=1.5.0.0, Culture=neutral, PublicKeyToken=f1a123e96d3cbf86";

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses");
                childnode = doc.CreateNode(XmlNodeType.Element, "cryptoClass2", null);
                node.AppendChild(childnode);

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses/cryptoClass2");
                xa = doc.CreateAttribute("RSASHA384SignatureDescription");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("RSASHA384SignatureDescription").Value = "Security.Cryptography.RSAPKCS1SHA384SignatureDescription, Security.Cryptography, Version=1.5.0.0, Culture=neutral, PublicKeyToken=f1a123e96d3cbf86";

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses");
                childnode = doc.CreateNode(XmlNodeType.Element, "cryptoClass3", null);
                node.AppendChild(childnode);

                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/cryptoClasses/cryptoClass3");
                xa = doc.CreateAttribute("RSASHA512SignatureDescription");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("RSASHA512SignatureDescription").Value = "Security.Cryptography.RSAPKCS1SHA512SignatureDescription, Security.Cryptography, Version=1.5.0.0, Culture=neutral, PublicKeyToken=f1a123e96d3cbf86";


                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");
                // Six nameEntry elements follow, two identifier URIs for each of the 256, 384 and
                // 512 hash sizes. Each maps its name value to one of the three aliases above. The
                // numbers in their names serve the same path-lookup purpose as for cryptoClass.
                childnode = doc.CreateNode(XmlNodeType.Element, "nameEntry1", null);
                node.AppendChild(childnode);
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry1");

                xa = doc.CreateAttribute("name");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2000/09/xmldsig#rsa-sha256";

                xa = doc.CreateAttribute("class");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("class").Value = "RSASHA256SignatureDescription";
                //----
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");
                childnode = doc.CreateNode(XmlNodeType.Element, "nameEntry2", null);
                node.AppendChild(childnode);
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry2");

                xa = doc.CreateAttribute("name");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

                xa = doc.CreateAttribute("class");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("class").Value = "RSASHA256SignatureDescription";
                //----
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");
                childnode = doc.CreateNode(XmlNodeType.Element, "nameEntry3", null);
                node.AppendChild(childnode);
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry3");

                xa = doc.CreateAttribute("name");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2000/09/xmldsig#rsa-sha384";

                xa = doc.CreateAttribute("class");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("class").Value = "RSASHA384SignatureDescription";
                //----
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");
                childnode = doc.CreateNode(XmlNodeType.Element, "nameEntry4", null);
                node.AppendChild(childnode);
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry4");

                xa = doc.CreateAttribute("name");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";

                xa = doc.CreateAttribute("class");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("class").Value = "RSASHA384SignatureDescription";
                //----
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");
                childnode = doc.CreateNode(XmlNodeType.Element, "nameEntry5", null);
                node.AppendChild(childnode);
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry5");

                xa = doc.CreateAttribute("name");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2000/09/xmldsig#rsa-sha512";

                xa = doc.CreateAttribute("class");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("class").Value = "RSASHA512SignatureDescription";
                //----
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping");
                childnode = doc.CreateNode(XmlNodeType.Element, "nameEntry6", null);
                node.AppendChild(childnode);
                node = doc.SelectSingleNode("configuration/mscorlib/cryptographySettings/cryptoNameMapping/nameEntry6");

                xa = doc.CreateAttribute("name");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("name").Value = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";

                xa = doc.CreateAttribute("class");
                node.Attributes.Append(xa);
                node.Attributes.GetNamedItem("class").Value = "RSASHA512SignatureDescription";

                // The output goes to cjs2 when it was given; otherwise the source file is
                // overwritten.
                string vyst_conf = cjs1;
                if (copy_configura) { vyst_conf = cjs2; }
                
                doc.Save(vyst_conf);

                StreamReader reader_2;
                reader_2 = new StreamReader(vyst_conf);

                // CurrentEncoding is read after ReadToEnd because StreamReader detects the
                // encoding from the byte order mark only once it starts reading.
                String cjs3 = reader_2.ReadToEnd();
                Encoding kodovani = reader_2.CurrentEncoding;

                reader_2.Close();

                // These are plain text replacements over the whole file, so they also change any
                // other occurrence of these strings. cryptoClasses does not contain "cryptoClass1"
                // and is left as it is. For example, "<cryptoClass1
                // RSASHA256SignatureDescription=" becomes "<cryptoClass
                // RSASHA256SignatureDescription=".
                cjs3 = cjs3.Replace("cryptoClass1", "cryptoClass");
                cjs3 = cjs3.Replace("cryptoClass2", "cryptoClass");
                cjs3 = cjs3.Replace("cryptoClass3", "cryptoClass");

                cjs3 = cjs3.Replace("nameEntry1", "nameEntry");
                cjs3 = cjs3.Replace("nameEntry2", "nameEntry");
                cjs3 = cjs3.Replace("nameEntry3", "nameEntry");
                cjs3 = cjs3.Replace("nameEntry4", "nameEntry");
                cjs3 = cjs3.Replace("nameEntry5", "nameEntry");
                cjs3 = cjs3.Replace("nameEntry6", "nameEntry");

                // The text is written back in the encoding it was read in, so that a file saved as
                // UTF-8, as its declaration says, stays UTF-8.
                StreamWriter sw2 = new StreamWriter(vyst_conf, false, kodovani);
                // WriteLine adds a line break after the saved text. The writer was opened with
                // append false, so the file is replaced and not extended.
                sw2.WriteLine(cjs3);

                sw2.Close();

                if (copy_configura)
                {
                    if (mes) { MessageBox.Show("Byl vytvoren soubor " + '\r' + vyst_conf); }
                }
                else
                {
                    if (mes) { MessageBox.Show("Byl upraven soubor " + '\r' + vyst_conf); }
                }

                // "2" tells the caller that the file at vyst_conf was written.
                return "2";
            }

        }
    }
 }
