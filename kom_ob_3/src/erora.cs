using System.IO;
using System.Text;
using System;
namespace kom_ob_3
{
    /// <summary>
    /// Static helper that appends one timestamped line per call to an error file; it keeps no state
    /// between calls.
    /// </summary>
    static public class erora
    {
        public static void zapis_chybu(string text, params Object[] args)
        {

            string retezec;
            // Braces in text are format placeholders, so a literal brace or a placeholder index
            // past args throws FormatException before anything is written.
            retezec = string.Format(text, args);
            string soubor;
            // Relative path, so the file lands in the process's current directory; the trailing
            // space is part of the name.
            soubor="obalka_2.err ";
            retezec = datum_cas() + "   " + retezec;
            // Creates the file if absent; IO failures propagate to the caller.
            File.AppendAllText(soubor, retezec + Environment.NewLine, Encoding.UTF8);
        }
        public static string datum_cas()
        {
            int rokp, mesicp, denp, hodinyp, minutyp, sekundyp;
            // The clock is read once, so all fields come from the same moment.
            DateTime ted = System.DateTime.Now;
            rokp = ted.Year;
            mesicp = ted.Month; ;
            denp = ted.Day; ;
            hodinyp = ted.Hour; ;
            minutyp = ted.Minute;
            sekundyp = ted.Second;

            string mmm, ddd;
            string hhh = "";
            string mimi = "";
            string ssss = "";
            string textp;
            textp = "";
            if (mesicp < 10) mmm = "0"; else mmm = "";
            if (denp < 10) ddd = "0"; else ddd = "";
            if (hodinyp < 10) hhh = "0"; else hhh = "";
            if (minutyp < 10) mimi = "0"; else mimi = "";
            if (sekundyp < 10) ssss = "0"; else ssss = "";
            // Example: 5 March 2024 09:07:03 gives "05.03.2024 09:07:03".
            textp = ddd + denp + "." + mmm + mesicp + "." + rokp + " " +
            hhh + hodinyp + ":" + mimi + minutyp + ":" + ssss + sekundyp;
            return textp;
        }

    }
}
