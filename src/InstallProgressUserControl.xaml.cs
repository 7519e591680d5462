using System.Windows.Controls;

namespace BrilaLix.ClientInstaller
{
    /// <summary>
    /// Interaction logic for InstallProgressUserControl.xaml
    /// </summary>
    public partial class InstallProgressUserControl : UserControl
    {
        /// <summary>
        /// MainWindow fills the bar, the percentage, the status and the tip from the install
        /// worker.
        /// </summary>
        public InstallProgressUserControl()
        {
            InitializeComponent();
        }
    }
}
