/*
 * Runs reg_conf.exe under Mono against a temporary windir and checks the .NET 4 machine.config it
 * edits. The original content must remain, three cryptoClass entries and six nameEntry mappings
 * for RSA-SHA256, 384 and 512 signature descriptions must appear, and only one framework folder
 * may exist. A second run must leave the file byte for byte unchanged, so the tool must recognise
 * its own earlier entries.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace tests
{
    public class RegConfTests : IDisposable
    {
        private readonly Prostredi pr = new Prostredi();
        public void Dispose() { pr.Dispose(); }

        /// <summary>
        /// Runs reg_conf.exe under Mono in the working folder, with windir set. Its gacutil
        /// launches can't start under Mono, so the run ends with their exception.
        /// </summary>
        private void SpustRegConf(string windir)
        {
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "reg_conf.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = pr.Adr,
            };
            // windir points the tool at the temporary folder instead of a real system folder;
            // MONO_IOMAP=all lets Mono resolve Windows-style paths without regard to case.
            psi.EnvironmentVariables["windir"] = windir;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Allows up to 60 seconds; a hanging run fails the assertion instead of blocking the
            // test run.
            using (var p = System.Diagnostics.Process.Start(psi))
                Assert.True(p.WaitForExit(60000));
        }

        [Fact]
        public void Prvni_spusteni_upravi_machine_config_druhe_uz_nic()
        {
            string windir = pr.Adr + "windows";
            string config = windir + "/Microsoft.NET/Framework/v4.0.30319/config/machine.config";
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "<configuration><!-- puvodni --></configuration>");

            SpustRegConf(windir);

            byte[] upraveny = File.ReadAllBytes(config);
            string text = Encoding.ASCII.GetString(upraveny);
            Assert.Contains("<!-- puvodni -->", text);
            Assert.Equal(3, Regex.Matches(text, "<cryptoClass ").Count);
            // The regex accepts both the xmldsig# and the xmldsig-more# form of the URI, so six
            // matches mean two names for each of the three hash sizes.
            Assert.Equal(6, Regex.Matches(text, "<nameEntry name=\"http://www.w3.org/20[0-9/]+xmldsig(#|-more#)rsa-sha(256|384|512)\" class=\"RSASHA(256|384|512)SignatureDescription\" />").Count);
            Assert.Contains("<cryptoClass RSASHA256SignatureDescription=\"Security.Cryptography.RSAPKCS1SHA256SignatureDescription, Security.Cryptography", text);
            Assert.Single(Directory.GetDirectories(windir + "/Microsoft.NET"));

            SpustRegConf(windir);
            Assert.Equal(upraveny, File.ReadAllBytes(config));
        }
    }
}
