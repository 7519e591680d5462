/*
 * Code-behind for the start-install view. Once loaded, it fills the agreement checkbox label with
 * localized text and sets its foreground color. A mouse-down handler opens the terms and privacy
 * page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrilaLix.hyperDroid.ClientCommon;
using System.Diagnostics;

namespace BrilaLix.ClientInstaller
{
    /// <summary>
    /// Interaction logic for StartInstallUserControl.xaml
    /// </summary>
    public partial class StartInstallUserControl : UserControl
    {
        public StartInstallUserControl()
        {
            InitializeComponent();
            Loaded += StartInstallUserControl_Loaded;
        }

        void StartInstallUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The label text is replaced on each Loaded event, so whatever text the markup sets
            // does not stay.
            mAgreeCheckBox.mCheckBoxContent.Text =
                LocaleStrings.GetLocalizedString("AGREE_TEXT", false);
            Color c = (Color)ColorConverter.ConvertFromString("#cbd6ef");
            mAgreeCheckBox.mCheckBoxContent.Foreground = new SolidColorBrush(c);
        }

        private void SoftwareLincenceMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A web address passed to Process.Start is opened through the shell, which uses the
            // default browser.
            Process.Start("http://www.vendor.example/terms-and-privacy.html");
        }
    }
}
