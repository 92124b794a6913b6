using System.Windows.Forms;

namespace trida_1
{
    public class form_cokolada_1 : Form
    {
    }
}
