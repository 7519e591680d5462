/*
 * Code-behind for the install error view; its constructor only calls InitializeComponent to build
 * the view declared in the XAML.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;

using BrilaLix.hyperDroid.ClientCommon;

namespace BrilaLix.ClientInstaller
{
	/// <summary>
	/// Interaction logic for InstallErrorUserControl.xaml
	/// </summary>
    public partial class InstallErrorUserControl : UserControl
    {
        public InstallErrorUserControl()
        {
            InitializeComponent();
        }
    }
}
