using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

using BrilaLix.hyperDroid.ClientCommon;

namespace BrilaLix.ClientInstaller.Common
{
    /// <summary>
    /// Background of a dialog button: Blue for the main choice, Red for a choice that stops or
    /// destroys something, White for the way out.
    /// </summary>
    public enum ButtonColors
    {
        Blue,
        Red,
        White
    }

    /// <summary>
    /// Modal dialog of the installer: a title, a body, an optional link and the buttons that the
    /// caller adds.
    /// </summary>
    public partial class CustomMessageWindow : Window
    {
        private EventHandler mCloseButtonHandler;

        public CustomMessageWindow()
        {
            InitializeComponent();
        }

        private bool mIsWindowClosable;
        /// <summary>
        /// Shows the header's close button; without it the user has to pick one of the buttons.
        /// </summary>
        public bool IsWindowClosable
        {
            get { return mIsWindowClosable; }
            set
            {
                mIsWindowClosable = value;
                mCloseButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Makes the dialog closable and runs the handler once it is closed from the header.
        /// </summary>
        public void CloseButtonHandle(EventHandler handler)
        {
            mCloseButtonHandler = handler;
            IsWindowClosable = true;
        }

        /// <summary>
        /// Adds a button that closes the dialog and then runs the handler, if any. Some callers
        /// pass text that is already localized; GetLocalizedString gives it back unchanged.
        /// </summary>
        public void AddButton(ButtonColors color, string textKey, EventHandler handler)
        {
            Button button = new Button();
            button.Content = LocaleStrings.GetLocalizedString(textKey);
            button.MinWidth = 90;
            button.Margin = new Thickness(8, 0, 0, 0);
            button.Padding = new Thickness(12, 4, 12, 4);
            switch (color)
            {
                case ButtonColors.Blue:
                    button.Background = new SolidColorBrush(Color.FromRgb(0x04, 0x7C, 0xD2));
                    button.Foreground = Brushes.White;
                    break;
                case ButtonColors.Red:
                    button.Background = new SolidColorBrush(Color.FromRgb(0xD3, 0x2F, 0x2F));
                    button.Foreground = Brushes.White;
                    break;
                default:
                    button.Background = Brushes.White;
                    button.Foreground = Brushes.Black;
                    break;
            }
            button.Click += (sender, e) => CloseAndRun(handler);
            mButtonsPanel.Children.Add(button);
        }

        /// <summary>
        /// Shows the link line with the given text; the dialog stays open when it is clicked.
        /// </summary>
        public void AddHyperLinkInUI(string text, Uri uri, RequestNavigateEventHandler handler)
        {
            mUrlLink.Inlines.Add(text);
            mUrlLink.NavigateUri = uri;
            mUrlLink.RequestNavigate += handler;
            mUrlTextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The dialog is closed before the handler runs, so a handler that shuts the installer
        /// down or opens the next dialog does not leave this one on screen.
        /// </summary>
        private void CloseAndRun(EventHandler handler)
        {
            Close();
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void mCloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseAndRun(mCloseButtonHandler);
        }

        private void mHeaderGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is still down, so that case is ignored.
            try
            {
                DragMove();
            }
            catch { }
        }
    }
}
