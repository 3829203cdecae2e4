/*
 * Shows a single label in a fixed dialog without control box buttons.
 */
using System.Windows.Forms;

namespace ERPAdaptor
{
    public partial class CleanUpProgress : Form
    {
        public CleanUpProgress()
        {
            InitializeComponent();
        }
    }
}
