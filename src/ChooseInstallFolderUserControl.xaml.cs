using System.Windows.Controls;

namespace BrilaLix.ClientInstaller
{
    /// <summary>
    /// Interaction logic for ChooseInstallFolderUserControl.xaml
    /// </summary>
    public partial class ChooseInstallFolderUserControl : UserControl
    {
        /// <summary>
        /// MainWindow attaches the folder, back and install handlers and fills the location and
        /// the free space.
        /// </summary>
        public ChooseInstallFolderUserControl()
        {
            InitializeComponent();
        }
    }
}
