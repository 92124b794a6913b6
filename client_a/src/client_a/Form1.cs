/*
 * Builds the parameter object TPP on load, marks it with kod_rez_form_sluz 2, makes the log folder
 * and then hands TPP by ref through a fixed series of loading calls before the first display and
 * the start of timer1. The controls keep no state of their own: zobraz_stav copies the form1_*
 * fields of TPP into them after loading and after every tick. Closing stops the timer so no tick
 * runs during the save, saves the parameters and writes the user list back to cjs_uzivatele when
 * seznam_pp_uzivatelu is 1.
 */
using System;
using System.IO;
using System.Windows.Forms;
using trida_1;

namespace client_a
{
    /// <summary>
    /// The main window: loads the settings, runs the send/get timer and shows the state that the
    /// passes leave in the form1_* fields of the parameters.
    /// </summary>
    public partial class Form1 : Form
    {
        private trida_001_parameters_01 TPP;
        private trida_001_metody TM;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            TPP = new trida_001_parameters_01();
            TM = new trida_001_metody();
            TPP.kod_rez_form_sluz = 2;
            Directory.CreateDirectory(TPP.root_acomport + TPP.cest_log);

            TM.F_Form1_Load(ref TPP);
            TM.nacti_parametry(ref TPP);
            if (TM.soubor_do_pole(ref TPP).Length == 0)
            {
                TPP.seznam_pp_uzivatelu = 1;
                TM.napln_promenne_z_pole(ref TPP);
            }
            TPP.cjs_domeny = Path.Combine(Path.GetDirectoryName(TPP.cjs_parametry), "domeny.txt");
            TM.aktualizace_klicu_spusteni_0(ref TPP);
            zobraz_stav();
            timer1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            TM.timer1_Tick_akce(ref TPP);
            zobraz_stav();
        }

        private void zobraz_stav()
        {
            label5.Text = TPP.form1_label5_text;
            label6.Text = TPP.form1_label6_text;
            label12.Text = TPP.form1_label12_text;
            label19.Text = TPP.form1_label19_text;
            textBox1.Text = TPP.form1_textBox1_text;
            textBox2.Text = TPP.form1_textBox2_text;
            textBox5.Text = TPP.form1_textBox5_text;
            textBox6.Text = TPP.form1_textBox6_text;
            textBox7.Text = TPP.form1_textBox7_text;
            textBox8.Text = TPP.form1_textBox8_text;
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum to Maximum,
            // which the designer leaves at 0 to 100, so form1_progressBar1_Value must stay in that
            // range.
            progressBar1.Value = TPP.form1_progressBar1_Value;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer1.Stop();
            TM.uloz_parametry(ref TPP);
            if (TPP.seznam_pp_uzivatelu == 1)
            {
                TM.pole_do_souboru(ref TPP, TPP.cjs_uzivatele);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Program.servis_02_a();
        }
    }
}
