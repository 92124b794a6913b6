/*
 * Runs the Windows Forms app only before a fixed cutoff moment, first showing a remaining-days
 * notice when seven or fewer days are left; at or after the cutoff it shows an expiry error and
 * exits. A separate static routine runs gacutil from the servis subfolder twice to install two
 * assemblies, then calls edit_machine_config on a new trida1 object.
 */
using System;
using System.Windows.Forms;

namespace client_a
{
    static class Program
    {
        /// <summary>
        /// Hlavní vstupní bod aplikace
        /// </summary>
        [STAThread]
        static void Main()
        {
            int c = 1;


            DateTime time = new DateTime(2017, 4, 1, 0, 0, 0);
            DateTime now = System.DateTime.Now;

            // With c fixed at 1, only the date test decides whether the form runs, and the single
            // | evaluates both sides.
            if (((now < time)) | (c == 0))
            {
                if (c == 1)
                {
                    long start = now.Ticks;
                    long end = time.Ticks;
                    long diff = end - start;
                    // The tick difference is divided by about one day of 100 ns ticks and
                    // truncated, so 2.5 days left gives 2, and the increment below makes it 3.
                    int dny = (int)(diff / 8.6401e+11);
                    dny++;
                    
                    // The notice covers only the last week.
                    if (dny <= 7)
                    {
                        MessageBox.Show("Do konce platnosti zkušební verze zbývá " + dny.ToString() + " dnů.", "Informace", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Form1());
            }
            else
            {
                MessageBox.Show("Ukončena platnost zkušební verze.", "Pozor", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        public static string servis_02_a()
        {
            // This relative path resolves against the current directory rather than StartupPath,
            // so the preview message appears only when mes.txt is found there.
            if (System.IO.File.Exists("mes.txt") == true)
            {

                string s1 = "Budu provádět \r\n" + "\"" + Application.StartupPath + "\\servis\\gacutil.exe\"" + " -i " + "\"" + Application.StartupPath + "\\servis\\Security.Cryptography.dll\"" + "\r\n";
                MessageBox.Show(s1);
            }
           
            System.Diagnostics.Process p;
            // Paths are built from the executable's folder, whatever the current directory, and
            // quoted so spaces survive.
            string file01 = "\"" + Application.StartupPath + "\\servis\\gacutil.exe\"";
            string file02 = "\"" + Application.StartupPath + "\\servis\\Security.Cryptography.dll\"";

            p = new System.Diagnostics.Process();
            p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            p.StartInfo.FileName = file01;
            p.StartInfo.Arguments = " -i " + file02;
            p.Start();
            p.WaitForExit();

            file02 = "\"" + Application.StartupPath + "\\servis\\Microsoft.VisualBasic.PowerPacks.Vs.dll\"";
            if (System.IO.File.Exists("mes.txt") == true)
            {
                string s1 = "Budu provádět \r\n" + "\"" + Application.StartupPath + "\\servis\\gacutil.exe\"" + " -i " + "\"" + Application.StartupPath + "\\servis\\Microsoft.VisualBasic.PowerPacks.Vs.dll\"" + "\r\n";
                MessageBox.Show(s1);
            }

            // Reusing p starts a second process. Each run is awaited, so the installs and the
            // config edit follow one another.
            p.StartInfo.FileName = file01;
            p.StartInfo.Arguments = " -i " + file02;
            p.Start();
            p.WaitForExit();
            p.Dispose();

            mo_cyranor.trida1 drid = new mo_cyranor.trida1();
            drid.edit_machine_config();

            // The result is always empty, and a failing Process.Start throws instead of returning.
            return "";
        }


    }
}
