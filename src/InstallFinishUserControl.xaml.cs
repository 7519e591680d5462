/*
 * Code-behind for the install-finished view; it only initializes the XAML-defined content and adds
 * no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrilaLix.ClientInstaller
{
    /// <summary>
    /// Interaction logic for InstallFinishUserControl.xaml
    /// </summary>
    public partial class InstallFinishUserControl : UserControl
    {
        public InstallFinishUserControl()
        {
            InitializeComponent();
        }
    }
}
