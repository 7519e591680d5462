/*
 * Runs the installer's main window from first load to process exit. On load it checks hardware
 * virtualization, the upgrade and downgrade rules and whether an earlier install looks damaged,
 * and it records the install GUID. It then waits for the user, or starts at once in silent and OTA
 * runs. The install runs on a BackgroundWorker whose DoWork performs ordered steps: pre-install
 * checks, registry, client files, an optional engine, features, shortcuts and cleanup. Each step
 * sets e.Result and returns on failure, while reported progress and two timers animate the
 * progress panel on the UI thread. A nonzero result starts a second worker for rollback; the
 * rollback flags it sets and the engine exit code then choose between a forced clean-reinstall
 * prompt and an error dialog fitted to the failure code, with the ClientInstallerProperties
 * instance as the state every stage reads and changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Web;

using BrilaLix.hyperDroid;
using BrilaLix.hyperDroid.ClientCommon;
using BrilaLix.hyperDroid.ClientCommon.Http;
using BrilaLix.hyperDroid.ClientCommon.Interop;

using System.Threading;
using BrilaLix.ClientInstaller.Common;
using BrilaLix.ClientInstaller.PreInstallChecks;
using BrilaLix.ClientInstaller.RollBack;
using CodeTitans.JSon;
using Microsoft.VisualBasic.Devices;

namespace BrilaLix.ClientInstaller
{
    public partial class MainWindow
    {
        #region Variables
        /// <summary>
        /// Threshold on the absolute engine installer exit code during upgrade rollback. A
        /// magnitude above it marks the engine rollback as failed: -65540 gives 65540 and counts,
        /// while exactly 65536 does not.
        /// </summary>
        private const int MARK_ROLLBACK_FAILURE_ENGINE = 65536;
        /// <summary>
        /// ORed into the absolute client failure code when client rollback fails, so -5 becomes 5 |
        /// 256 = 261 and 3 becomes 259; the marked code is what stats and the error dialog then
        /// see.
        /// </summary>
        private const int MARK_ROLLBACK_FAILURE = 256;
        /// <summary>
        /// Shared install settings passed in by the constructor. The folder picker, the cleaner
        /// handlers, the install worker and the rollback worker all read and change this one
        /// instance, so a change made in one stage is seen by every later one.
        /// </summary>
        private ClientInstallerProperties mClientInstallerProperties = null;
        /// <summary>
        /// Install worker, created anew each time the install is started. DoWork calls
        /// ReportProgress on this field directly, so it must be assigned before RunWorkerAsync.
        /// </summary>
        BackgroundWorker mBackgroundWorker;
        /// <summary>
        /// Moves the progress bar up one point every 3 seconds toward the current section cap. It
        /// is created on the worker thread in StartProgressAnimationTimers and stopped in the
        /// completion handler.
        /// </summary>
        private System.Timers.Timer mProgressUpdateTimer;
        /// <summary>
        /// Cycles trailing dots on the status text every 500 ms while the install runs.
        /// </summary>
        private System.Timers.Timer mProgressTextAnimationTimer;
        /// <summary>
        /// Ceiling for the creeping timer. The install worker raises it before each step and the
        /// timer callback on the UI thread reads it; with cap 15 the bar can crawl from 10 toward
        /// 15 while the registry work runs.
        /// </summary>
        private int mCurrentSectionMaxProgress;
        /// <summary>
        /// Set once the install worker completes, success or failure. After that the close button
        /// shuts down at once instead of asking for confirmation.
        /// </summary>
        private bool mDontShowClosePopUp = false;
        /// <summary>
        /// Install ID read from UUID during load. It is written back into RegistryManager after the
        /// engine installer has run and the manager has been reinitialised.
        /// </summary>
        private string mInstallID;
        /// <summary>
        /// Proposed GUID read alongside the install ID and restored into RegistryManager at the
        /// same point.
        /// </summary>
        private string mProposedGUID;
        /// <summary>
        /// Help link attached to the error dialog for DOT_NET_4_NOT_INSTALLED, which this window
        /// presents with the graphics-unsupported text.
        /// </summary>
        private string GRAPHICS_NOT_SUPPORTED_SUPPORT_URL = "https://support.vendor.example/hc/articles/201502356-Why-is-my-graphics-card-not-compatible";
        /// <summary>
        /// Help link attached to the DX_CERT_ISSUE error dialog.
        /// </summary>
        private string GRAPHICS_DRIVER_UPDATE = "https://support.vendor.example/hc/articles/115005717963";
        /// <summary>
        /// Backup help link shown in the precaution dialog before an upgrade.
        /// </summary>
        private string TAKING_BACKUP_URL = "https://support.vendor.example/hc/articles/115004747963-How-can-I-use-backup-and-restore";
        /// <summary>
        /// Opened in the default browser by the download button of the incompatible-PC dialog, just
        /// before the installer exits.
        /// </summary>
        private string BrilalixThreeUrl = "https://www.vendor.example";
        #endregion

        #region Custom_Events
        /// <summary>
        /// Runs the cleaner and continues installation if user accepts to clean previous build
        /// </summary>
        private event EventHandler CleanPreviousBuildAcceptedHandler;
        /// <summary>
        /// Exits installation if user declines to clean previous build
        /// </summary>
        private event EventHandler CleanPreviousBuildDeclinedHandler;

        /// <summary>
        /// Raised by the OK button of the old-version clean dialog in PreviousBuildCleanup. The
        /// constructor wires it to the cleaner run that also clears the upgrade flag and
        /// reinitialises ClientRegistryManager.
        /// </summary>
        private event EventHandler UpgradeFromBrilaLixOneAcceptedHandler;

        /// <summary>
        /// Raised by that dialog's cancel button; the constructor wires it to a plain shutdown.
        /// </summary>
        private event EventHandler UpgradeFromBrilaLixOneDeclinedHandler;
        /// <summary>
        /// OnClick event handler for Download brilalix 3 button
        /// </summary>
        private event EventHandler DownloadBrilalixThreeButtonHandler;
        /// <summary>
        /// Navigate event method for url hyperlinks
        /// </summary>
        private event RequestNavigateEventHandler UrlNavigationHandler;
        /// <summary>
        /// Event for upgrade button click from bs3-preinstall
        /// </summary>
        private event EventHandler UpdateBrilalixBtnhandler;
        /// <summary>
        /// Cleans the install and does fresh install
        /// </summary>
        private event EventHandler FreshInstallConfirmation;
        /// <summary>
        /// cancel fresh install and close installation
        /// </summary>
        private event EventHandler FreshInstallDecline;
        /// <summary>
        /// Engine installer exit code copied when rollback completes. When nonzero it replaces the
        /// client code in the error text and is the value matched against the restart codes.
        /// </summary>
        private int mEngineInstallFailErrorCode;
        /// <summary>
        /// Set on the rollback worker thread when client rollback returns anything but SUCCESS. It
        /// is read afterwards on the UI thread in HandleRollBack_RunWorkerCompleted to offer a
        /// forced clean install.
        /// </summary>
        private bool mIsClientRollbackFailed = false;
        /// <summary>
        /// Set on the rollback worker during an upgrade when the engine exit code shows an engine
        /// rollback failure; it leads to the same forced-clean prompt.
        /// </summary>
        private bool mIsEngineRollbackFailed = false;
        
        #endregion Custom_Events

        /// <summary>
        /// Stores the settings and wires the custom events to their handlers. The events serve as
        /// delegate holders that dialogs receive as button callbacks, so these subscriptions must
        /// exist before any dialog is built. The download, URL-navigation and upgrade-button events
        /// are subscribed later, where their dialogs are shown.
        /// </summary>
        public MainWindow(ClientInstallerProperties clientInstallerProperties)
        {
            InitializeComponent();
            mClientInstallerProperties = clientInstallerProperties;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            CleanPreviousBuildAcceptedHandler += MainWindow_CleanPreviousBuildAcceptedHandler;
            CleanPreviousBuildDeclinedHandler += MainWindow_CleanPreviousBuildDeclinedHandler;
            UpgradeFromBrilaLixOneAcceptedHandler += MainWindow_CleanCurrentInstallionAndUnSetUpgradeflag;
            UpgradeFromBrilaLixOneDeclinedHandler += MainWindow_UpgradeFromBrilaLixOneDeclinedHandler;
            FreshInstallConfirmation += MainWindow_FreshInstallConfirmation;
            FreshInstallDecline += MainWindow_FreshInstallDecline;
            // The load logic reads and wires child controls of the user controls, so it runs on
            // Loaded rather than here.
            this.Loaded += MainWindow_Loaded;
        }

        #region Events
        /// <summary>
        /// Handler method for declining the fresh install, closes installation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_FreshInstallDecline(object sender, EventArgs e)
        {
            // KEEP_CURRENT_VERSION sets this exit apart from the plain shutdowns elsewhere, which
            // use the default exit code.
            Application.Current.Shutdown((int)InstallerCodes.ClientCodes.KEEP_CURRENT_VERSION);
        }
        /// <summary>
        /// Handler method for confirming the fresh install, cleans the current installation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_FreshInstallConfirmation(object sender, EventArgs e)
        {
            // Reuses the clean-and-unset handler; passing nulls works because that handler never
            // reads its arguments.
            MainWindow_CleanCurrentInstallionAndUnSetUpgradeflag(null, null);
        }
        /// <summary>
        /// Handler method to clean the current setup and unset the upgrade flags
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_CleanCurrentInstallionAndUnSetUpgradeflag(object sender, EventArgs e)
        {
            try
            {
                // Blocks the UI thread until the cleaner exits. Only exit code 0 counts as
                // success.
                int returnCode = RunCleaner();
                Logger.Info("Exit code: {0}", returnCode);
                if (returnCode == 0)
                {
                    // Clearing IsUpgrade after a clean makes the rest of MainWindow_Loaded take
                    // the fresh-install branch, because the flag is read again for the GUID stats
                    // and the start screen.
                    mClientInstallerProperties.IsUpgrade = false;
                    // Reinitialises the client registry singleton after the cleaner has changed
                    // the machine. MainWindow_CleanPreviousBuildAcceptedHandler runs the same
                    // cleaner but does not do this.
                    ClientRegistryManager.Instance.ReInit();
                }
                else
                {
                    // Any nonzero cleaner exit ends the installer with the default code.
                    Application.Current.Shutdown();
                }
            }
            catch(Exception ex)
            {
                // Reached when the cleaner cannot be started or Process throws. The installer then
                // shuts down as it does on a nonzero exit.
                Logger.Error("Failed in starting cleaner tool, err: " + ex.ToString());
                Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// Run cleaner function
        /// </summary>
        /// <returns></returns>
        private int RunCleaner()
        {
            // Runs the cleaner synchronously on the calling thread with the -s argument, no shell
            // and no window, and returns its exit code; callers treat 0 as success. The using
            // block releases the process handle once the exit code has been read.
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "BSTCleaner.exe";
                process.StartInfo.Arguments = "-s";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                Logger.Info("Running process : " + process.StartInfo.FileName + " with args : " + process.StartInfo.Arguments);
                process.Start();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
        /// <summary>
        /// Handles user declining to upgrade BrilaLix, exiting installation
        /// </summary>
        private void MainWindow_UpgradeFromBrilaLixOneDeclinedHandler(object sender, EventArgs e)
        {
            ApplicationShutdown();
        }
        /// <summary>
        /// Shutsdown installer 
        /// </summary>
        private static void ApplicationShutdown()
        {
            // Shuts down with the application's default exit code. The overload below logs first
            // and passes an explicit code.
            Application.Current.Shutdown();
        }
        /// <summary>
        /// Shutsdown installer with exit code
        /// </summary>
        private static void ApplicationShutdown(int exitCode)
        {
            Logger.Info("Exitting with return code = " + exitCode);
            Application.Current.Shutdown(exitCode);
        }

        /// <summary>
        /// Handles user declining to clean previous build, exiting installation
        /// </summary>
        private void MainWindow_CleanPreviousBuildDeclinedHandler(object sender, EventArgs e)
        {
            ApplicationShutdown();
        }

        /// <summary>
        /// Handles user accepting to clean previous build, run cleaner and continue with installation
        /// </summary>
        private void MainWindow_CleanPreviousBuildAcceptedHandler(object sender, EventArgs e)
        {
            try
            {
                // Runs the same cleaner as the upgrade path, but on success only IsUpgrade is
                // cleared; ClientRegistryManager is not reinitialised here.
                int returnCode = RunCleaner();
                if (returnCode == 0)
                {
                    // This handler is reached from ShowCleanupMessage inside PreviousBuildCleanup,
                    // which runs before MainWindow_Loaded reads IsUpgrade. Clearing it here
                    // therefore turns the rest of the load into a fresh install.
                    mClientInstallerProperties.IsUpgrade = false;
                }
                else
                {
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed in starting cleaner tool... Err : " + ex.ToString());
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Hide installer window on silent install
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Silent runs hide the window but still pass through the checks below. The downgrade,
            // minimum-requirement, unsupported-upgrade and cleanup steps test the same flag to
            // skip their prompts.
            if (mClientInstallerProperties.IsRunInSilentMode)
            {
                Hide();
            }

            // Without hardware virtualization the install button is hidden and the incompatible-PC
            // message is shown. The return skips everything after it, including control wiring and
            // GUID handling.
            if (!Utils.IsVtxEnabled())
            {
                this.mStartInstallUserControl.mInstallNowButton.Visibility = Visibility.Hidden;
                ShowMinimumRequirementNotSupportedMessageAndExit();
                return;
            }
            // Shows the unsupported-upgrade message when IsUpgradeFromOldBs is set, or when an
            // upgrade is pending and ClientEngineInstallUtils.IsUpgradePossible rejects it.
            // Choosing fresh install there runs the cleaner and clears IsUpgrade, and this method
            // then carries on as a fresh install.
            if (mClientInstallerProperties.IsUpgradeFromOldBs ||
                (mClientInstallerProperties.IsUpgrade &&
                !ClientEngineInstallUtils.IsUpgradePossible()))
            {
                ShowUpgradeNotSupportedMessageAndExit();
            }
            // When ClientEngineInstallUtils.IsVersionDowngrade reports true, the run ends with
            // VERSION_DOWNGRADE, after an OK dialog unless running silent.
            if (ClientEngineInstallUtils.IsVersionDowngrade())
            {
                Logger.Info("Version already installed");
                if (!mClientInstallerProperties.IsRunInSilentMode)
                {
                    CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                    customMessageWindow.AddButton(ButtonColors.Blue, "OK_TEXT", null);
                    customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("VERION_DOWNGRADE");
                    customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("VERSION_ALREADY_INSTALLED", false);
                    customMessageWindow.Owner = this;
                    customMessageWindow.ShowDialog();
                }
                App.ExitApplication((int)InstallerCodes.ClientCodes.VERSION_DOWNGRADE);
            }
            // Can run the cleaner and clear IsUpgrade. It must come before the GUID stats and the
            // upgrade branch, which both read IsUpgrade.
            PreviousBuildCleanup();

            #region Attach Mouse Events To Controls

            // Pressing the left button on the background or on any panel starts a window drag
            // through HandleMouseDrag.
            mInstallerBackgroundImage.MouseLeftButtonDown += HandleMouseDrag;
            mInstallChooseFolderUserControl.MouseLeftButtonDown += HandleMouseDrag;
            mInstallErrorUserControl.MouseLeftButtonDown += HandleMouseDrag;
            mInstallFinishUserControl.MouseLeftButtonDown += HandleMouseDrag;
            mInstallProgressUserControl.MouseLeftButtonDown += HandleMouseDrag;
            mStartInstallUserControl.MouseLeftButtonDown += HandleMouseDrag;

            //ChooseInstallFolder
            mInstallChooseFolderUserControl.mChooseFolderLabel.MouseDown += MChooseFolderMouseDown;
            // The folder label and button both open the folder browser. Both install-now elements
            // on this panel start the install through the same handler as the start screen.
            mInstallChooseFolderUserControl.mChooseFolderButton.MouseDown += MChooseFolderMouseDown;
            mInstallChooseFolderUserControl.mInstallNowButton.MouseDown += MInstallNowButton_Click;
            mInstallChooseFolderUserControl.mInstallNowLabel.MouseDown += MInstallNowButton_Click;
            // Back returns to the start screen and keeps whatever folder settings the picker
            // already stored.
            mInstallChooseFolderUserControl.mBackButton.MouseDown += MBackButton_MouseDown;
            mInstallChooseFolderUserControl.mBackButtonLabel.MouseDown += MBackButton_MouseDown;

            //In case user exits choose folder view by right click, set its location to previous path
            mInstallChooseFolderUserControl.mBrilalixDataLocation.Text = mClientInstallerProperties.CommonAppDataDir;

            //StartInstallView
            //ShowChooseInstallFolder
            mStartInstallUserControl.mCustomInstallImage.MouseDown += ShowCustomInstallUserControl;
            // The custom-install image and label both switch to the folder panel and fill the
            // free-space label. The image also has MCustomInstallImage_MouseDown attached below,
            // which repeats the panel switch.
            mStartInstallUserControl.mCustomInstallLabel.MouseDown += ShowCustomInstallUserControl;
            // The start-screen button uses Click, while the folder panel's install elements use
            // MouseDown. MInstallNowButton_Click never reads its arguments, so both routes behave
            // the same.
            mStartInstallUserControl.mInstallNowButton.Click += MInstallNowButton_Click;
            mStartInstallUserControl.mCustomInstallImage.MouseDown += MCustomInstallImage_MouseDown;

            //InstallProgress
            mInstallProgressUserControl.mInstallProgressBar.ValueChanged += MInstallProgressBar_ValueChanged;
            //InstallCompleted

            mInstallFinishUserControl.mLaunchBrilaLix.Click += MLaunchBrilaLix_Click;

            //Error
            mInstallErrorUserControl.mRestartNowButton.Click += MRestartNowButton_Click;
            // Restart asks for confirmation before rebooting; OK shuts the installer down.
            mInstallErrorUserControl.mOkButton.Click += MOkButton_Click;

            #endregion Attach Mouse Events To Controls
            
            string guid;
            bool useExistingGuid;
            // GetGuidAndMakeBackup yields the GUID and whether an existing one was reused, and
            // both feed the init stats below. The install ID and proposed GUID are read from UUID
            // right after the call, to be restored after the engine install.
            UUID.GetGuidAndMakeBackup(out guid, out useExistingGuid);

            mInstallID = UUID.sInstallID;
            mProposedGUID = UUID.sProposedGuid;

            ClientEngineInstallUtils.SendInstallerGuidStats(guid, useExistingGuid, mClientInstallerProperties.IsUpgrade);
            // Stored both in the settings and in App.sGuid. Every stats call below and in the
            // install worker sends mClientInstallerProperties.Guid.
            mClientInstallerProperties.Guid = guid;
            App.sGuid = mClientInstallerProperties.Guid;
            // For upgrades the install button stays hidden until the precaution dialog's Continue
            // raises UpdateBrilalixBtnhandler, which shows it again. Cancel exits with
            // CANCEL_BTN_WHILE_UPGRADE, and the dialog's close button exits with the default code.
            if (mClientInstallerProperties.IsUpgrade)
            {
                //We need to hide CustomInstallLicense textblock since its below upgrade button after showing
                //previous build cleaner window
                mStartInstallUserControl.mInstallNowButton.Content = LocaleStrings.GetLocalizedString("UPGRADE_NOW_TEXT");
                mStartInstallUserControl.mInstallNowButton.Visibility = Visibility.Hidden;
                mStartInstallUserControl.mCustomInstallLicensePanel.Visibility = Visibility.Hidden;
                CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                // Subscribed here rather than in the constructor, because only this dialog raises
                // the event.
                UpdateBrilalixBtnhandler += MainWindow_UpdateBrilalixBtnhandler;
                customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("BEFORE_YOU_UPDATE_TEXT");
                customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("PRECAUTION_BEFORE_UPGRADE_TEXT");
                customMessageWindow.AddButton(ButtonColors.Red, "CONTINUE_TEXT", this.UpdateBrilalixBtnhandler);
                customMessageWindow.AddButton(ButtonColors.White, "CANCEL_TEXT", (obj, args) => { ApplicationShutdown((int)InstallerCodes.ClientCodes.CANCEL_BTN_WHILE_UPGRADE); });
                customMessageWindow.mUrlTextBlock.Visibility = Visibility.Visible;
                customMessageWindow.mUrlLink.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#047CD2"));
                customMessageWindow.mUrlLink.Inlines.Add(LocaleStrings.GetLocalizedString("HOW_TO_TAKE_BACKUP_TEXT"));
                customMessageWindow.mUrlLink.NavigateUri = new Uri(TAKING_BACKUP_URL);
                customMessageWindow.mUrlLink.RequestNavigate += MainWindow_UrlNavigationHandler;
                customMessageWindow.CloseButtonHandle((obj, args) => { ApplicationShutdown(); });
                customMessageWindow.Owner = this;
                customMessageWindow.ShowDialog();
                // Sends the update init stats only after the dialog closes, with the previous
                // client and engine versions. The fresh-install branch below sends empty version
                // fields instead.
                ClientEngineInstallUtils.SendInstallerStats(
                        "update",
                        "init",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid, "",
                        "",
                        true,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
            }
            else
            {
                ClientEngineInstallUtils.SendInstallerStats(
                        "install",
                        "init",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid,
                        "",
                        "",
                        true,
                        "",
                        "",
                        mClientInstallerProperties.CloudHost);
            }

            // OTA and silent runs start the install straight away by calling the click handler
            // with null arguments, which it does not read. The handler still checks the license
            // checkbox before doing anything.
            if (mClientInstallerProperties.IsRunInstallerForOTAUpgrade ||
                mClientInstallerProperties.IsRunInSilentMode)
            {
                MInstallNowButton_Click(null, null);
            }
        }

        /// <summary>
        /// Show minimum requirement not supported message and exit installation
        /// </summary>
        private void ShowMinimumRequirementNotSupportedMessageAndExit()
        {
            Logger.Info("In ShowMinimumRequirementNotSupportedMessageAndExit");
            // The dialog offers a download button that opens BrilalixThreeUrl and exits with
            // MINIMUM_REQUIREMENT_NOT_MET, a FAQ link and a close button that shuts down with the
            // default code.
            if (!mClientInstallerProperties.IsRunInSilentMode)
            {
                CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("INCOMPATIBLE_PC_TEXT");
                customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("MINIMUM_VER_NOT_SUPPORTED_TEXT");
                // Subscribed each time this method runs; MainWindow_Loaded reaches it once per
                // load, right before returning.
                DownloadBrilalixThreeButtonHandler += MainWindow_DownloadBrilalixThreeButtonHandler;
                customMessageWindow.AddButton(ButtonColors.Blue, "DOWNLOAD_BRILALIX_3_TEXT", this.DownloadBrilalixThreeButtonHandler);
                UrlNavigationHandler += MainWindow_UrlNavigationHandler;
                customMessageWindow.AddHyperLinkInUI(LocaleStrings.GetLocalizedString("CHECK_FAQ_TEXT"),
                    new Uri("https://support.vendor.example/hc/articles/115003884891"), this.UrlNavigationHandler);
                customMessageWindow.IsWindowClosable = true;
                customMessageWindow.CloseButtonHandle((obj, args) => { ApplicationShutdown(); });
                customMessageWindow.Owner = this;
                customMessageWindow.ShowDialog();
            }
            else
            {
                // The window is hidden in silent mode, so nothing else would end the installer.
                App.ExitApplication((int)InstallerCodes.ClientCodes.MINIMUM_REQUIREMENT_NOT_MET);
            }
        }
        
        /// <summary>
        /// Navigates to provided url in default browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_UrlNavigationHandler(object sender, RequestNavigateEventArgs e)
        {
            // Starts the link's original string through ProcessStartInfo, which hands it to the
            // shell and so to the default browser.
            Process.Start(new ProcessStartInfo(e.Uri.OriginalString));
        }

         /// <summary>
        /// Download bliuestacks event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_DownloadBrilalixThreeButtonHandler(object sender, EventArgs e)
        {
            try
            {
                // Opens BrilalixThreeUrl, then ends the installer with
                // MINIMUM_REQUIREMENT_NOT_MET. If starting the browser throws, the exit call is
                // skipped and only the error is logged.
                Process.Start(BrilalixThreeUrl);
                Logger.Info("Exiting with error code " +(int)InstallerCodes.ClientCodes.MINIMUM_REQUIREMENT_NOT_MET); 
                App.ExitApplication((int)InstallerCodes.ClientCodes.MINIMUM_REQUIREMENT_NOT_MET);
            }
            catch(Exception ex)
            {
                Logger.Error("Some error in Downloading Brilalix 3 " + ex.ToString());
            }
        }
        /// <summary>
        /// Show upgrade not supported message and exit installation
        /// </summary>
        private void ShowUpgradeNotSupportedMessageAndExit()
        {
            Logger.Info("Upgrade from this version not supported");
            if (!mClientInstallerProperties.IsRunInSilentMode)
            {
                // FRESH_INSTALL raises FreshInstallConfirmation, which runs the cleaner and clears
                // the upgrade flag. KEEP_CURRENT_VERSION raises FreshInstallDecline, which exits
                // with that code.
                CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                customMessageWindow.AddButton(ButtonColors.Blue, LocaleStrings.GetLocalizedString("FRESH_INSTALL_TEXT"), FreshInstallConfirmation);
                customMessageWindow.AddButton(ButtonColors.White, LocaleStrings.GetLocalizedString("KEEP_CURRENT_VERSION_TEXT"), FreshInstallDecline);
                customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("UPGRADE_NOT_SUPPORTED_TEXT");
                customMessageWindow.mUrlTextBlock.Visibility = Visibility.Visible;
                customMessageWindow.mUrlLink.NavigateUri = new Uri("https://support.vendor.example/hc/articles/115003921092");
                customMessageWindow.mUrlLink.Inlines.Add(LocaleStrings.GetLocalizedString("CLICK_HERE_TEXT"));
                customMessageWindow.mUrlLink.RequestNavigate += mUrlLink_RequestNavigate;
                customMessageWindow.CloseButtonHandle((obj, args) => { ApplicationShutdown(); });
                customMessageWindow.Owner = this;
                customMessageWindow.ShowDialog();
            }
            else
            {
                // Nobody can choose a fresh install in silent mode, so the unsupported upgrade
                // stops here.
                App.ExitApplication((int)InstallerCodes.ClientCodes.UPGRADE_NOT_SUPPORTED);
            }
        }

        private void mUrlLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.OriginalString));
            // Opening the help link also ends the installer with the UPGRADE_NOT_SUPPORTED code.
            Environment.Exit((int)InstallerCodes.ClientCodes.UPGRADE_NOT_SUPPORTED);
        }
        /// <summary>
        /// Handle the drag method and move the application accordingly
        /// </summary>
        private void HandleMouseDrag(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove works only while the left mouse button is down and throws
                // InvalidOperationException otherwise. The empty catch keeps such a throw inside
                // this handler.
                this.DragMove();
            }
            catch { }
        }
        /// <summary>
        /// Gets the campaign details
        /// </summary>
        private void PopulateCampaignJson()
        {
            // The campaign lookup runs only when a campaign hash was given; otherwise Channel and
            // CampaignJson keep their values.
            if (!String.IsNullOrEmpty(mClientInstallerProperties.CampaignMD5))
            {
                try
                {
                    string strUrl = "http://cloud.vendor.example/bs3/getcampaigninfo?md5_hash=" +
                        mClientInstallerProperties.CampaignMD5;
                    // A blocking GET made on the install worker thread, so a slow reply holds back
                    // the step that follows.
                    string response = Client.Get(strUrl, null, false, 5000, "Android");
                    IJSonReader jsonReader = new JSonReader();
                    IJSonObject jsonObject = jsonReader.ReadAsJSonObject(response);
                    Logger.Info("the json response for campaign {0} is {1}", mClientInstallerProperties.CampaignMD5, response);
                    // campaign_name becomes Channel, which the later install and rollback stats
                    // send. Any failure in the request, the parsing or the field lookup lands in
                    // the catch before the assignments, so Channel and CampaignJson stay as they
                    // were.
                    string campaignName = jsonObject["campaign_name"].StringValue;
                    mClientInstallerProperties.Channel = campaignName;
                    mClientInstallerProperties.CampaignJson = response;
                }
                catch (Exception ex)
                {
                    Logger.Error("Got exception in checking campaign .. ex:{0}", ex.ToString());
                }
            }
        }
        #region Welcome_Screen_Related_Controls
        #region Error_Dialog_Related_Controls
        /// <summary>
        /// Shows a confirm box to make sure the machine reboot
        /// </summary>
        private void MRestartNowButton_Click(object sender, RoutedEventArgs e)
        {
            // Confirmation before rebooting: Yes runs RestartConfirmationAcceptedHandler, and No
            // is added with no handler.
            CustomMessageWindow customMessageWindow = new CustomMessageWindow();
            customMessageWindow.AddButton(ButtonColors.Red, "YesText", this.RestartConfirmationAcceptedHandler);
            customMessageWindow.AddButton(ButtonColors.White, "NoText", null);
            customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("RestartBrilaLix");
            customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("RESTART_MACHINE_PROMPT");
            customMessageWindow.Owner = this;
            customMessageWindow.ShowDialog();
            // Marks the click handled so it does not route further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// Closes the MainWindow if user clicks on OkButton of the 'FailureWindow'
        /// </summary>
        private void MOkButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Application.Current.Shutdown();
        }
        /// <summary>
        /// Restarts the machine after user confirmation
        /// </summary>
        private void RestartConfirmationAcceptedHandler(object sender, EventArgs e)
        {
            Logger.Info("Restarting application");
            // Runs the Windows shutdown command with /r (restart) and /t 0 (no delay). The
            // installer does not close itself first.
            System.Diagnostics.Process.Start("shutdown", "/r /t 0");
        }


        #endregion
        #region ChooseFolder_Related_Controls
        /// <summary>
        /// Activates the start install screen on clicking back on the ChooseFolder control
        /// In case user has exited current activity and popped back the last location
        /// will be retained
        /// </summary>
        private void MBackButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only visibility changes here; CommonAppDataDir and the derived paths already set by
            // the picker are kept.
            mInstallChooseFolderUserControl.Visibility = Visibility.Hidden;
            mStartInstallUserControl.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Function to launch a dialog box for selecting installation path
        /// </summary>
        private void MChooseFolderMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Windows Forms folder dialog, released by the using block. Any result other than OK
            // leaves every setting unchanged.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string strippedResultPath = dialog.SelectedPath;
                    // The folder checked is the selection plus
                    // InstallSettings.Instance.DataDirFolder; choosing D:\Apps checks
                    // D:\Apps\<DataDirFolder>. A trailing backslash is removed so the comparison
                    // with the engine install directory lines up.
                    strippedResultPath = System.IO.Path.Combine(strippedResultPath, InstallSettings.Instance.DataDirFolder);
                    strippedResultPath = strippedResultPath.TrimEnd('\\');

                    DirectoryInfo dirInfo = new DirectoryInfo(mClientInstallerProperties.EngineInstallDir);
                    
                    // Utils.IsDirectoryEmpty decides whether the data folder may be used; a folder
                    // that already holds content is rejected, as is the engine install directory
                    // itself (compared case-insensitively).
                    bool isDirectoryEmpty = Utils.IsDirectoryEmpty(strippedResultPath);
                    //The engine install folder or a non-empty folder can't be used
                    if (strippedResultPath.Equals(dirInfo.ToString().TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)||
                        !isDirectoryEmpty)
                    {
                        // A rejection shows an error and returns without touching the settings, so
                        // the previous location stays in effect.
                        CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                        customMessageWindow.AddButton(ButtonColors.Blue, "OK_TEXT", null);
                        customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("ERROR_TEXT");
                        customMessageWindow.mBodyTextBlock.Text = 
                            LocaleStrings.GetLocalizedString("CANT_USE_THIS_FOLDER")+". "+
                            LocaleStrings.GetLocalizedString("SELECT_FOLDER_TEXT")+".";
                        customMessageWindow.Owner = this;
                        customMessageWindow.ShowDialog();
                        return;
                    }

                    // The stored root is the selected folder itself, not the combined data folder;
                    // the derived paths below add DataDirFolder.
                    mClientInstallerProperties.CommonAppDataDir = dialog.SelectedPath;
                    // Checks free space on the chosen drive. Under 2048 MB it resets
                    // CommonAppDataDir to the common application data folder, and the label and
                    // the derived paths below then use that reset value.
                    CheckDiskSpaceAndUpdateLabel();
                    mInstallChooseFolderUserControl.mBrilalixDataLocation.Text = mClientInstallerProperties.CommonAppDataDir;

                    //Update All the dependencies
                    mClientInstallerProperties.ClientInstallDir = Path.Combine(
                                                                    mClientInstallerProperties.CommonAppDataDir,
                                                                    InstallSettings.Instance.DataDirFolder + "\\Client");
                    // Like ClientInstallDir above, CefDataDir and EngineDataDir sit in
                    // CommonAppDataDir\<DataDirFolder>, e.g. D:\Apps\<DataDirFolder>\CefData.
                    // EngineInstallDir is not changed by the picker.
                    mClientInstallerProperties.CefDataDir = Path.Combine(
                                                                    mClientInstallerProperties.CommonAppDataDir,
                                                                    InstallSettings.Instance.DataDirFolder + "\\CefData");
                    // The setup folder sits directly under CommonAppDataDir. Archives are
                    // extracted into it when no Client or Engine folder exists in the current
                    // directory.
                    mClientInstallerProperties.BrilaLixSetupFolderPath = Path.Combine(mClientInstallerProperties.CommonAppDataDir,
                                                                    "BrilaLixSetup");
                    mClientInstallerProperties.EngineDataDir = Path.Combine(
                                                                    mClientInstallerProperties.CommonAppDataDir,
                                                                    InstallSettings.Instance.DataDirFolder + "\\Engine");


                }
            }
        }

        /// <summary>
        /// Checks the selected drive space
        /// </summary>
        private void CheckDiskSpaceAndUpdateLabel()
        {

            // DriveInfo resolves the drive that holds CommonAppDataDir.
            DriveInfo driveInfo = new DriveInfo(mClientInstallerProperties.CommonAppDataDir);
            // AvailableFreeSpace is a long, so the division is whole-number and only then
            // converted to float: 5,368,709,121 free bytes gives 5120 MB, with the remainder
            // dropped.
            float AvailableSpaceInMB = driveInfo.AvailableFreeSpace / (1024 * 1024);
            // Below 2048 MB the user sees NO_DISK_SPACE and the location falls back to the common
            // application data folder.
            if (AvailableSpaceInMB < 2048)
            {
                CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                customMessageWindow.AddButton(ButtonColors.Blue, "OK_TEXT", null);
                customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("ERROR_TEXT");
                customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("NO_DISK_SPACE");
                customMessageWindow.Owner = this;
                customMessageWindow.ShowDialog();
                mClientInstallerProperties.CommonAppDataDir =
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            // The label shows the free space measured before any fallback took place.
            mInstallChooseFolderUserControl.mSpaceAvailable.Content = AvailableSpaceInMB.ToString() + " MB";
        }
        #endregion
        /// <summary>
        /// Show Custom Install page on clicking customized icon or clicking its text.
        /// </summary>
        private void ShowCustomInstallUserControl(object sender, MouseButtonEventArgs e)
        {
            // Switches to the folder panel and measures free space for the current location at
            // once, so the label is filled before any folder is picked.
            mStartInstallUserControl.Visibility = Visibility.Hidden;
            mInstallChooseFolderUserControl.Visibility = Visibility.Visible;
            CheckDiskSpaceAndUpdateLabel();
        }
        #endregion

        #region InstallComplete_Related_Controls
        /// <summary>
        /// Finish handler. It ends the process through Environment.Exit, so the WPF shutdown
        /// sequence does not run and no code after the call executes.
        /// </summary>
        private void MLaunchBrilaLix_Click(object sender, RoutedEventArgs e)
        {
            // In silent mode it exits with 0 and ignores the checkbox.
            // BwInstallProduct_RunWorkerCompleted calls this handler directly in that mode, since
            // nobody can click finish.
            if (mClientInstallerProperties.IsRunInSilentMode)
            {
                Logger.Info("BrilaLix Installation Finished");
                Environment.Exit(0);
                return;
            }
            Logger.Info("Finish button clicked");
            if ((bool)mInstallFinishUserControl.mLaunchBSCheckBox.IsChecked)
            {
                //Bit mask 0x2 denotes launch BrilaLix after installation
                Environment.Exit((int)InstallerCodes.ClientCodes.SUCCESS | 0x2);
            }
            else
            {
                Environment.Exit((int)InstallerCodes.ClientCodes.SUCCESS);
            }
        }
        #endregion

        #region InstallProgress_Related_Controls

        /// <summary>
        /// Updated the percentage number on installation progress
        /// </summary>
        private void MInstallProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Also fires on every frame of AnimateProgressJump, so the label follows the animated
            // value, truncated: 42.7 shows as 42%.
            mInstallProgressUserControl.mInstallProgressPercentage.Content = (int)e.NewValue + "%";
        }
        #endregion

        private void MCustomInstallImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The same panel switch as ShowCustomInstallUserControl, without the disk-space check.
            // It is attached to the custom-install image alongside that handler.
            mStartInstallUserControl.Visibility = Visibility.Hidden;
            mInstallChooseFolderUserControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Installs the BrilaLix
        /// </summary>
        private void MInstallNowButton_Click(object sender, RoutedEventArgs e)
        {
            // The license checkbox must be checked. Otherwise an OK dialog asks for agreement and
            // nothing starts.
            if ((bool)!mStartInstallUserControl.mAgreeCheckBox.IsChecked)
            {
                CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                customMessageWindow.AddButton(ButtonColors.Blue, "OK_TEXT", null);
                customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("AGREE_WITH_LICENSE_TEXT");
                customMessageWindow.Owner = this;
                customMessageWindow.ShowDialog();
                return;
            }

            // The close button is put into its disabled state for the whole run;
            // HandleRollBack_RunWorkerCompleted restores it after a failure.
            mCloseButton.SetDisabledState();
            mInstallChooseFolderUserControl.Visibility = Visibility.Hidden;
            mStartInstallUserControl.Visibility = Visibility.Hidden;
            mInstallProgressUserControl.Visibility = Visibility.Visible;
            mInstallProgressUserControl.mInstallTips.Content =
                LocaleStrings.GetLocalizedString("ANTIVIRUS_WARNING_STRING");

            // A new worker for each start. Progress reporting is enabled because DoWork reports
            // every step, and since the worker is created here on the UI thread, its progress and
            // completion events come back on that thread.
            mBackgroundWorker = new BackgroundWorker();
            mBackgroundWorker.DoWork += BwInstallProduct_DoWork;
            mBackgroundWorker.ProgressChanged += BwInstallProduct_ProgressChanged;
            mBackgroundWorker.RunWorkerCompleted += BwInstallProduct_RunWorkerCompleted;
            mBackgroundWorker.WorkerReportsProgress = true;
            mBackgroundWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Shows the upgrade button after the user continues from the precaution message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_UpdateBrilalixBtnhandler(object sender, EventArgs e)
        {
            // Shows the hidden install button and sets its upgrade text after the precaution
            // dialog's Continue is pressed.
            this.mStartInstallUserControl.mInstallNowButton.Visibility = Visibility.Visible;
            this.mStartInstallUserControl.mInstallNowButton.Content = LocaleStrings.GetLocalizedString("UPGRADE_NOW_TEXT");
        }

        private void MProgressTextAnimationTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer fires on a thread-pool thread, so the label change is posted to
            // the UI dispatcher at Background priority.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    // The cycle runs "Copying" → "Copying." → "Copying.." → "Copying..." →
                    // "Copying". Replace removes every dot in the text, including any inside the
                    // status itself.
                    string progressString = ((string)mInstallProgressUserControl.mInstallProgressStatus.Content);
                    //If there are no dots then add one
                    if (!progressString.EndsWith("."))
                    {
                        progressString += ".";
                    }//If there are three dots at the end then remove all dots
                    else if (progressString.EndsWith("..."))
                    {
                        progressString = progressString.Replace(".", "");
                    }//Else add another dot
                    else
                    {
                        progressString += ".";
                    }
                    mInstallProgressUserControl.mInstallProgressStatus.Content = progressString;
                })
            );
        }

        /// <summary>
        /// Increase in the percentage of installation 
        /// </summary>
        private void ProgressUpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Posted to the dispatcher for the same thread reason as the dot animation.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    // Adds one point per tick while the bar is at or below the section cap. With
                    // cap 15, a bar at 15 still moves to 16, and the next real report then sets
                    // the value.
                    if (mInstallProgressUserControl.mInstallProgressBar.Value <= mCurrentSectionMaxProgress)
                    {
                        int currentProgress = (int)mInstallProgressUserControl.mInstallProgressBar.Value;
                        AnimateProgressJump(currentProgress + 1);
                        mInstallProgressUserControl.mInstallProgressBar.Value = currentProgress + 1;
                        mInstallProgressUserControl.mInstallProgressPercentage.Content =
                            mInstallProgressUserControl.mInstallProgressBar.Value + "%";
                    }
                })
            );
        }
        
        /// <summary>
        /// Runs on the UI thread. UserState carries the status text that each ReportProgress call
        /// in DoWork passes as its second argument.
        /// </summary>
        private void BwInstallProduct_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Animates to the reported value over half a second; the creeping timer then continues
            // from there toward the section cap.
            this.AnimateProgressJump(e.ProgressPercentage);
            this.mInstallProgressUserControl.mInstallProgressBar.Value = e.ProgressPercentage;
            this.mInstallProgressUserControl.mInstallProgressPercentage.Content = e.ProgressPercentage + "%";
            this.mInstallProgressUserControl.mInstallProgressStatus.Content = e.UserState.ToString();
        }

        private void StopProgressAnimationTimers()
        {
            // Stops both timers without disposing them; each StartProgressAnimationTimers call
            // creates new ones.
            mProgressUpdateTimer.Stop();
            mProgressTextAnimationTimer.Stop();
        }

        private void StartProgressAnimationTimers()
        {
            // Called from DoWork, so the timers are created on the worker thread; their callbacks
            // post to the UI dispatcher whichever thread created them.
            mProgressUpdateTimer = new System.Timers.Timer();
            mProgressUpdateTimer.Enabled = true;
            // 3000 ms per one-point step of the bar; the dot timer below ticks every 500 ms.
            mProgressUpdateTimer.Interval = 3000;
            mProgressUpdateTimer.Elapsed += ProgressUpdateTimer_Elapsed;
            mProgressTextAnimationTimer = new System.Timers.Timer();
            mProgressTextAnimationTimer.Enabled = true;
            mProgressTextAnimationTimer.Interval = 500;
            mProgressTextAnimationTimer.Elapsed += MProgressTextAnimationTimer_Elapsed;
            mProgressUpdateTimer.Start();
            mProgressTextAnimationTimer.Start();
        }
        private void AnimateProgressJump(double percentage)
        {
            // Half-second animation from the displayed value to the target. Each call replaces the
            // previous animation on ValueProperty.
            TimeSpan span = TimeSpan.FromSeconds(0.5);
            DoubleAnimation animation = new DoubleAnimation(percentage, span);
            mInstallProgressUserControl.mInstallProgressBar.BeginAnimation(ProgressBar.ValueProperty, animation);
        }
        private void BwInstallProduct_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. The timers stop first so no bar step or dot tick changes the
            // panel while the result is handled.
            StopProgressAnimationTimers();
            // From here on the close button quits without asking, whether the run succeeded or is
            // rolling back.
            mDontShowClosePopUp = true;
            // When DoWork throws, e.Error is set and e.Result throws when read, so the failure is
            // rolled back as an unhandled exception, which undoes every step.
            int installResult = e.Error != null ?
                (int)InstallerCodes.ClientCodes.UNHANDLED_EXCEPTION_FAILED : (int)e.Result;
            // Any nonzero result is rolled back on a second worker, which gets the code as its
            // argument. The bar animates to 75 and the status shows the rollback text while it
            // runs.
            if (installResult != 0)
            {
                Logger.Info("Rolling back, error: {0}", e.Error);
                this.AnimateProgressJump(75);
                this.mInstallProgressUserControl.mInstallProgressStatus.Content =
                    LocaleStrings.GetLocalizedString("INSTALLATION_ROLLBACK_TEXT");
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += HandleRollBack_DoWork;
                backgroundWorker.RunWorkerCompleted += HandleRollBack_RunWorkerCompleted;
                backgroundWorker.RunWorkerAsync(installResult);
                return;
            }

            // On success the log file is copied into the log folder before the finish panel
            // appears.
            ClientEngineInstallUtils.CopyLogFileToLogDir(App.sLogFilePath);
            mInstallProgressUserControl.Visibility = Visibility.Hidden;
            mInstallFinishUserControl.Visibility = Visibility.Visible;
            mInstallFinishUserControl.mLaunchBSCheckBox.CheckBoxText = LocaleStrings.GetLocalizedString("AUTO_START_ON_FINISH");
            // The window is hidden in silent mode, so nobody can click finish: take its silent
            // branch here, as MainWindow_Loaded starts a silent install with no click.
            if (mClientInstallerProperties.IsRunInSilentMode)
            {
                MLaunchBrilaLix_Click(null, null);
            }
        }

        /// <summary>
        /// Runs on the UI thread with the code from HandleRollBack_DoWork, which may carry the 256
        /// mark. In silent mode it calls App.ExitApplication with that code.
        /// </summary>
        private void HandleRollBack_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (mClientInstallerProperties.IsRunInSilentMode)
            {
                Logger.Info("Exiting application");
                App.ExitApplication((int)e.Result);
            }

            //Show the closeButton
            mInstallProgressUserControl.Visibility = Visibility.Hidden;
            // Re-enables the close button; mDontShowClosePopUp is already set, so a click quits
            // without a prompt.
            mCloseButton.SetNormalState();
            mProductLogo.Visibility = Visibility.Hidden;
            // The engine installer's exit code wins over the client result in the message: an
            // engine code of -3 shows ":-3" even if the client result was 261.
            mEngineInstallFailErrorCode = mClientInstallerProperties.EngineInstallerExitCode;
            string errorMessage = string.Empty;

            if (mEngineInstallFailErrorCode != 0)
            {
                errorMessage = LocaleStrings.GetLocalizedString("INSTALLATION_ERROR_TEXT") + ":" + mEngineInstallFailErrorCode.ToString();
            }
            else
            {
                errorMessage = LocaleStrings.GetLocalizedString("INSTALLATION_ERROR_TEXT") + ":" + ((int)e.Result).ToString();
            }
            // The restart button is offered only when the engine exit code equals one of the
            // RequireRestartInstallFailCodes values. The client result is not consulted for this
            // choice.
            List<InstallerCodes.RequireRestartInstallFailCodes> requireRestartInstallFailcodes = Enum.GetValues(typeof(InstallerCodes.RequireRestartInstallFailCodes)).Cast<InstallerCodes.RequireRestartInstallFailCodes>().ToList();
            bool showRestart = false;
            foreach (InstallerCodes.RequireRestartInstallFailCodes requireRestartCode in requireRestartInstallFailcodes)
            {
                if ((int)requireRestartCode == mEngineInstallFailErrorCode)
                {
                    showRestart = true;
                    break;
                }
            }
            // If either rollback failed, the user gets a choice between a forced clean install
            // (cleaner, then exit) and cancel (shutdown), and the code-specific error message is
            // not shown.
            if (mIsClientRollbackFailed || mIsEngineRollbackFailed)
            {
                //Show clean pre-install build
                CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                /*
                * Add Button with Handler Say- Force Install 
                * We wish to go and confirm that if User wants to clean
                * install
                */
                customMessageWindow.AddButton(ButtonColors.Blue, "FORCE_INSTALL", this.CleanAndRestartInstallationConfirmationAcceptedHandler);
                /*
                * Add Button with Handler Say- Cancel
                * We wish to exit installer
                */
                customMessageWindow.AddButton(ButtonColors.Red, "CANCEL_TEXT", OkButton_Click);
                /*
                * Say, Clean Previous build: Couldnt uninstall previous build.
                * Warning: All Data of your previous installation will be deleted.

                */
                string bodyMessage = string.Format("{0}\n{1}", LocaleStrings.GetLocalizedString("CLEAN_PREVIOUS_INSTALL_ROLLBACK_TEXT"),
                    LocaleStrings.GetLocalizedString("WARNING_DELETE_EXISTING_DATA"));

                customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("INSTALLATION_ERROR_TEXT");
                customMessageWindow.mBodyTextBlock.Text = bodyMessage;

                customMessageWindow.Owner = this;
                customMessageWindow.ShowDialog();
            }
            else
            {
                // The code passed on follows the same preference as the message text: the engine
                // code if nonzero, otherwise the rollback result.
                int ErrorCode = 0;
                if (mEngineInstallFailErrorCode != 0)
                {
                    ErrorCode = mEngineInstallFailErrorCode;
                }
                else
                {
                    ErrorCode = (int)e.Result;
                }

                ShowErrorSpecificMessage(errorMessage, ErrorCode, showRestart);
                
            }
        }
        /// <summary>
        /// Shows an error message specific to the install fail code
        /// </summary>
        /// <param name="content"></param>
        /// <param name="installFailCode"></param>
        /// <param name="showRestart"></param>
        /// <returns></returns>
        private bool ShowErrorSpecificMessage(string content, int installFailCode, bool showRestart)
        {
            // isUrlPresent and UrlString are set only by the two graphics-related cases, which
            // attach a help link to the dialog.
            bool isUrlPresent = false;
            string UrlString = string.Empty;
            // For known codes the incoming text is replaced entirely, so the numeric code built by
            // the caller is dropped. Only the default case keeps that text and appends the code's
            // name.
            switch (installFailCode)
            {
                case (int)InstallerCodes.ClientCodes.CLIENT_REGISTRY_BACKUP_FAILED:
                case (int)InstallerCodes.ClientCodes.CLIENT_REGISTRY_CREATION_FAILED:
                    content = LocaleStrings.GetLocalizedString("REGISTRY_CREATION_FAILED");
                    break;
                case (int)InstallerCodes.ClientCodes.DRIVER_INSTALLATION_FAILED:
                case (int)InstallerCodes.ClientCodes.DRIVER_MODIFICATION_FAILED:
                    content = LocaleStrings.GetLocalizedString("DRIVER_FAILED_ERROR_TEXT");
                    break;
                case (int)InstallerCodes.ClientCodes.SERVICE_INSTALLATION_FAILED:
                case (int)InstallerCodes.ClientCodes.SERVICE_CREATION_FAILED:
                    content = LocaleStrings.GetLocalizedString("SERVICE_FAILED_ERROR_TEXT");
                    break;
                case (int)InstallerCodes.ClientCodes.DATA_BACKUP_FAILED:
                    content = LocaleStrings.GetLocalizedString("RESTORE_DATA_ERROR_TEXT");
                    break;
                case (int)InstallerCodes.ClientCodes.FOLDER_BACKUP_FAILED:
                    content = LocaleStrings.GetLocalizedString("FOLDER_BACKUP_ERROR_TEXT");
                    break;
                case (int)InstallerCodes.ClientCodes.INSUFFICIENT_DISK_SIZE:
                case (int)InstallerCodes.ClientCodes.INSUFFICIENT_DISK_SIZE_PRE_INSTALL:
                    // Reads the required-space and drive-name pairs from the per-user base key.
                    // CreateSubKey opens the key and creates it when absent, so the reads below
                    // never meet a null key.
                    using (RegistryKey preInsKey = Registry.CurrentUser.CreateSubKey(Strings.RegistryBaseKey))
                    {
                        content = LocaleStrings.GetLocalizedString("INSUFFICIENT_DISKSPACE");
                        string dataDiskSpaceReq = (string)preInsKey.GetValue("SpaceRequiredInGbPD", "");
                        string dataDiskName = (string)preInsKey.GetValue("DriveNamePD");
                        // Each pair is appended only when both values are present: "5" and "C:"
                        // add " 5GB in C:". The second pair is written with MB instead of GB.
                        if (!string.IsNullOrEmpty(dataDiskSpaceReq) && !string.IsNullOrEmpty(dataDiskName))
                        {
                            content += " " + dataDiskSpaceReq + "GB in " + dataDiskName;
                        }

                        string egDiskSpaceReq = (string)preInsKey.GetValue("SpaceRequiredInGbPF", "");
                        string egDiskName = (string)preInsKey.GetValue("DriveNamePF", "");
                        if (!string.IsNullOrEmpty(egDiskSpaceReq) && !string.IsNullOrEmpty(egDiskName))
                        {
                            content += " " + egDiskSpaceReq + "MB in " + egDiskName;
                        }
                    }
                    break;
                case (int)InstallerCodes.ClientCodes.OS_SERVICEPACK_NOT_SUPPORTED:
                    content = LocaleStrings.GetLocalizedString("WINXP64_UNSUPPORTED");
                    break;
                case (int)InstallerCodes.ClientCodes.OS_VERSION_XPSP3_NOT_SUPPORTED:
                    content = LocaleStrings.GetLocalizedString("WINXPSP3_REQUIRED");
                    break;
                case (int)InstallerCodes.ClientCodes.OS_VERSION_VISTASP2_NOT_SUPPORTED:
                    content = LocaleStrings.GetLocalizedString("WINVISTASP2_REQUIRED");
                    break;
                case (int)InstallerCodes.ClientCodes.INSUFFICIENT_PHYSICAL_MEMORY_SIZE:
                    content = LocaleStrings.GetLocalizedString("INSUFFICIENT_PHYSICALMEMORY");
                    break;
                case (int)InstallerCodes.ClientCodes.DOT_NET_4_NOT_INSTALLED:
                    // This code is shown with the graphics-unsupported text and the graphics help
                    // link.
                    content = LocaleStrings.GetLocalizedString("DX_UNSUPPORTED") + " " + LocaleStrings.GetLocalizedString("CLICK_URL_DETAILS");
                    isUrlPresent = true;
                    UrlString = GRAPHICS_NOT_SUPPORTED_SUPPORT_URL;
                    break;
                case (int)InstallerCodes.ClientCodes.REGISTRY_PERMISSION_ISSUE:
                    content = LocaleStrings.GetLocalizedString("REGISTRY_EDITING_DISABLED");
                    break;
                case (int)InstallerCodes.ClientCodes.DOT_NET_35_FULL_NOT_INSTALLED:
                    content = LocaleStrings.GetLocalizedString("DOTNET35_FULLREQUIRED");
                    break;
                case (int)InstallerCodes.ClientCodes.DOT_NET_45_NOT_INSTALLED:
                    content = LocaleStrings.GetLocalizedString("DOTNET45_REQUIRED");
                    break;
                case (int)InstallerCodes.ClientCodes.TEMP_FOLDER_ACCESS_DENIED:
                    content = LocaleStrings.GetLocalizedString("TEMP_FOLDER_PERMISSION");
                    content = content + " " + Path.GetTempPath();
                    break;
                case (int)InstallerCodes.ClientCodes.DX_CERT_ISSUE:
                    content = LocaleStrings.GetLocalizedString("UPDATE_WINDOWS_OR_DRIVERS") + " " + LocaleStrings.GetLocalizedString("MORE_HELP_VISIT_URL");
                    isUrlPresent = true;
                    UrlString = GRAPHICS_DRIVER_UPDATE;
                    break;
                default:
                    try
                    {
                        // Negative codes are named from EngineCodes and the rest from ClientCodes.
                        // Casting an int to an enum never fails, and a value with no member prints
                        // as its number, so 261 stays "261".
                        if (installFailCode < 0)
                        {
                            InstallerCodes.EngineCodes enumValue = (InstallerCodes.EngineCodes)installFailCode;
                            content = content + " " + enumValue.ToString();
                        }
                        else
                        {
                            InstallerCodes.ClientCodes enumValue = (InstallerCodes.ClientCodes)installFailCode;
                            content = content + " " + enumValue.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Couldn't get error string for {0} exitcode, Error: {1}", installFailCode, ex.Message);
                    }
                    break;

            }
            /*
            Restart Machine text is not shown for disk space
            and graphics related errors
            */
            if ((installFailCode != (int)InstallerCodes.ClientCodes.INSUFFICIENT_DISK_SIZE) &&
                (installFailCode != (int)InstallerCodes.ClientCodes.INSUFFICIENT_DISK_SIZE_PRE_INSTALL) &&
                (installFailCode != (int)InstallerCodes.ClientCodes.DOT_NET_4_NOT_INSTALLED) &&
                (installFailCode != (int)InstallerCodes.ClientCodes.DX_CERT_ISSUE)
               )
            {
                // Added for every code outside the four excluded ones, including the codes handled
                // by the default case.
                content = content + "\n" + LocaleStrings.GetLocalizedString("TRY_RESTARTING_MACHINE");
            }
            CustomMessageWindow customMessageWindow = new CustomMessageWindow();

            // With showRestart the dialog offers an immediate reboot or cancel. Otherwise it shows
            // a single OK that shuts the installer down through OkButton_Click.
            if (showRestart)
            {
                customMessageWindow.AddButton(ButtonColors.Blue, "RESTART_NOW_TEXT", RestartConfirmationAcceptedHandler);
                customMessageWindow.AddButton(ButtonColors.White, "CANCEL_TEXT", null);
            }
            else
            {
                customMessageWindow.AddButton(ButtonColors.Blue, "OK_TEXT", OkButton_Click);
            }
            if(isUrlPresent)
            {
                customMessageWindow.mUrlTextBlock.Visibility = Visibility.Visible;
                customMessageWindow.mUrlLink.NavigateUri = new Uri(UrlString);
                customMessageWindow.mUrlLink.Inlines.Add(LocaleStrings.GetLocalizedString("CLICK_HERE_TEXT"));
                // Opens the help link only; unlike mUrlLink_RequestNavigate it does not end the
                // process.
                customMessageWindow.mUrlLink.RequestNavigate += InstallerURLNavigate;
            }
            customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("INSTALLATION_ERROR_TEXT");
            customMessageWindow.mBodyTextBlock.Text = content;

            customMessageWindow.Owner = this;
            customMessageWindow.ShowDialog();
            // Always false; the caller does not use the return value.
            return false;
        }

        private void InstallerURLNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.OriginalString));
        }

        
        /// <summary>
        /// Runs the cleaner on the UI thread and reports success or failure, with
        /// Strings.SupportEmail filled into the failure text. It then ends the process with code 0
        /// either way.
        /// </summary>
        private void CleanAndRestartInstallationConfirmationAcceptedHandler(object sender, EventArgs e)
        {
            int returnCode = RunCleaner();
            CustomMessageWindow customMessageWindow = new CustomMessageWindow();
            customMessageWindow.AddButton(ButtonColors.Blue, "OK_TEXT", null);
            customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("INSTALLATION_ERROR_TEXT");
            customMessageWindow.Owner = this;
            if (returnCode == 0)
            {
                customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("ROLLBACK_CLEANER_SUCCESS");
            }
            else
            {
                customMessageWindow.mBodyTextBlock.Text = string.Format(LocaleStrings.GetLocalizedString("ROLLBACK_CLEANER_FAIL"),
                        Strings.SupportEmail);
            }
            customMessageWindow.ShowDialog();
            Environment.Exit(0);

        }
        
        /// <summary>
        /// Used as the cancel and OK callback of the failure dialogs; ends with the default code.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Handling Roll Back Functionality
        /// </summary>
        private void HandleRollBack_DoWork(object sender, DoWorkEventArgs e)
        {
            Logger.Info("Handle Rollback start");
            IClientRollBack clientRollBack;
            // ClientRollBackUpgrade is used for upgrades and ClientRollBackFresh otherwise. Both
            // get the failure code and the shared settings.
            if (mClientInstallerProperties.IsUpgrade)
            {
                clientRollBack = new ClientRollBackUpgrade();
            }
            else
            {
                clientRollBack = new ClientRollBackFresh();
            }
            // The argument is the nonzero install result passed in by
            // BwInstallProduct_RunWorkerCompleted.
            int installFailCode = (int)e.Argument;
            int EngineRbReturnCode = clientRollBack.HandleRollBack(installFailCode, mClientInstallerProperties);

            // A failed client rollback marks the code as its absolute value OR 256, so -5 becomes
            // 261 and 3 becomes 259. The flag set here leads to the forced-clean prompt on the UI
            // thread.
            if (EngineRbReturnCode != (int)InstallerCodes.ClientCodes.SUCCESS)
            {
                installFailCode = Math.Abs(installFailCode) | MARK_ROLLBACK_FAILURE;
                mIsClientRollbackFailed = true;
            }
            if (mClientInstallerProperties.IsUpgrade)
            {
                // The fail stats send the possibly marked code as a name produced by
                // GetEnumStringFromIntErrorCode.
                ClientEngineInstallUtils.SendInstallerStats(
                        "update",
                        "fail",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid, mClientInstallerProperties.Channel,
                        GetEnumStringFromIntErrorCode(installFailCode),
                        false,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
            }
            else
            {
                ClientEngineInstallUtils.SendInstallerStats(
                        "install",
                        "fail",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid, mClientInstallerProperties.Channel,
                        GetEnumStringFromIntErrorCode(installFailCode),
                        false,
                        "",
                        "",
                        mClientInstallerProperties.CloudHost);
            }
            // Engine rollback is judged only on upgrades, and from the engine installer's exit
            // code rather than from the client rollback result.
            if (mClientInstallerProperties.IsUpgrade)
            {
                // A magnitude above MARK_ROLLBACK_FAILURE_ENGINE, or either of two named engine
                // codes, counts as an engine rollback failure. Rollback-fail stats are then sent
                // for both the engine and the emulator.
                if ((Math.Abs(mClientInstallerProperties.EngineInstallerExitCode) > MARK_ROLLBACK_FAILURE_ENGINE) //Engine rollback failure flag
                || mClientInstallerProperties.EngineInstallerExitCode == (int)InstallerCodes.EngineCodes.APPS_SVC_NOT_RUNNING
                || mClientInstallerProperties.EngineInstallerExitCode == (int)InstallerCodes.EngineCodes.INSTANCE_CREATION_FAILED
                   )
                {
                    mIsEngineRollbackFailed = true;
                    ClientEngineInstallUtils.SendInstallerStats(
                        "rollback",
                        "fail",
                        ClientStrings.EngineInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid,
                        mClientInstallerProperties.Channel,
                        EngineRbReturnCode.ToString(),
                        false,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
                    ClientEngineInstallUtils.SendInstallerStats(
                        "rollback",
                        "fail",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid, mClientInstallerProperties.Channel,
                        EngineRbReturnCode.ToString(),
                        false,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
                }
                else if (EngineRbReturnCode == (int)InstallerCodes.ClientCodes.SUCCESS)
                {
                    // With no engine failure sign and a successful client rollback, success is
                    // sent for both the engine and the emulator; otherwise the else branch sends a
                    // single emulator failure.
                    ClientEngineInstallUtils.SendInstallerStats(
                        "rollback",
                        "success",
                        ClientStrings.EngineInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid,
                        mClientInstallerProperties.Channel,
                        EngineRbReturnCode.ToString(),
                        false,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
                    ClientEngineInstallUtils.SendInstallerStats(
                        "rollback",
                        "success",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid, mClientInstallerProperties.Channel,
                        EngineRbReturnCode.ToString(),
                        false,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
                }
                else
                {
                    ClientEngineInstallUtils.SendInstallerStats(
                        "rollback",
                        "fail",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid, mClientInstallerProperties.Channel,
                        EngineRbReturnCode.ToString(),
                        false,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
                }
            }
            // Installer files are cleaned up whatever the rollback outcome, and the possibly
            // marked code becomes the worker result.
            CleanUpFiles cleanUpFiles = new CleanUpFiles();
            cleanUpFiles.CleanUpInstallerFilesAndFolder(mClientInstallerProperties);
            e.Result = installFailCode;
        }

        /// <summary>
        /// Installs the BrilaLix
        /// </summary>
        private void BwInstallProduct_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each step below sets the section cap, reports its start value and status text, then
            // runs; on failure it stores its code in e.Result, reports it and returns, and the
            // completion handler rolls back. Start and cap per step: checks 7→10, registry 10→15,
            // client extraction 20→25, client copy 30→35, engine extraction 30→70, engine install
            // 70→90, shortcuts 90→100.
            mCurrentSectionMaxProgress = 5;
            // ReportProgress is called before StartProgressAnimationTimers, so the first report
            // arrives while the timers are still null; the timers are created only after
            // QuitBrilaLixBeforeInstall returns.
            mBackgroundWorker.ReportProgress(5, "PreInstall Checks");
            // Running instances are quit before any file is touched; full-install upgrades also
            // run RunHdQuit.
            ClientEngineInstallUtils.QuitBrilaLixBeforeInstall();

            if (mClientInstallerProperties.IsUpgrade && mClientInstallerProperties.IsFullInstall)
            {
                ClientEngineInstallUtils.RunHdQuit();
            }
            // The timers start only now, after the quit steps have returned.
            StartProgressAnimationTimers();
            // The campaign lookup runs before SendOsVerStats, so Channel is already set when the
            // stats thread reads it.
            PopulateCampaignJson();
            SendOsVerStats();
            mCurrentSectionMaxProgress = 10;
            mBackgroundWorker.ReportProgress(7, LocaleStrings.GetLocalizedString("PRE_INSTALL_CHECKS_TEXT"));
            int stepResult;
            PreInstallChecks.PreInstallChecks preInstallChecks = new PreInstallChecks.PreInstallChecks(
                    mClientInstallerProperties.EngineInstallDir, mClientInstallerProperties.EngineDataDir, mClientInstallerProperties.IsUpgrade);
            // Pre-install check failures are reported under their EngineCodes names
            // (ConvertIntToEnum with isEngine true), unlike the later steps, which use ClientCodes
            // names.
            int PreInstallChecksResult = preInstallChecks.PerformPreInstallChecks(true);
            if (PreInstallChecksResult != (int)InstallerCodes.ClientCodes.SUCCESS)
            {
                e.Result = PreInstallChecksResult;
                ReportInstallFailure.ReportFailure(ConvertIntToEnum(PreInstallChecksResult, true), mClientInstallerProperties);
                return;
            }
            mCurrentSectionMaxProgress = 15;
            mBackgroundWorker.ReportProgress(10, LocaleStrings.GetLocalizedString("CREATE_BRILALIX_REGISTRY"));
            CreateClientRegistry createRegistry = new CreateClientRegistry();
            // On upgrades the registry is backed up before it is rewritten. A failed backup stops
            // the run before CreateRegistry.
            if (mClientInstallerProperties.IsUpgrade)
            {
                stepResult = createRegistry.CreateRegistryBackup();
                if (stepResult != (int)InstallerCodes.ClientCodes.SUCCESS)
                {
                    e.Result = stepResult;
                    ReportInstallFailure.ReportFailure(ConvertIntToEnum(stepResult), 
                        mClientInstallerProperties);
                    return;
                }
            }
            stepResult = createRegistry.CreateRegistry(mClientInstallerProperties);
            if (stepResult != (int)InstallerCodes.ClientCodes.SUCCESS)
            {
                e.Result = stepResult;
                ReportInstallFailure.ReportFailure(ConvertIntToEnum(stepResult), 
                    mClientInstallerProperties);
                return;
            }

            mCurrentSectionMaxProgress = 25;
            mBackgroundWorker.ReportProgress(20, LocaleStrings.GetLocalizedString("EXTRACTING_FILES_TEXT"));
            DeployClientFiles deployClientFiles = new DeployClientFiles();
            // A Client folder in the current directory is taken as already extracted. Otherwise
            // the archive is extracted and the setup folder's Client subfolder is used.
            string ExtractedClientFolderPath = Path.Combine(Directory.GetCurrentDirectory(), "Client");
            if (!Directory.Exists(ExtractedClientFolderPath))
            {
                ExtractedClientFolderPath = Path.Combine(
                    mClientInstallerProperties.BrilaLixSetupFolderPath, "Client");
                stepResult = deployClientFiles.ExtractClientFiles(mClientInstallerProperties);
                if (stepResult != (int)InstallerCodes.ClientCodes.SUCCESS)
                {
                    e.Result = stepResult;
                    ReportInstallFailure.ReportFailure(ConvertIntToEnum(stepResult), mClientInstallerProperties);
                    return;
                }
            }
            else
            {
                Logger.Info("Client folder already exists at location {0},not extracting", ExtractedClientFolderPath);
            }
            mCurrentSectionMaxProgress = 35;
            mBackgroundWorker.ReportProgress(30, LocaleStrings.GetLocalizedString("COPYING_BRILALIX_FILES_TEXT"));
            // Files are copied from whichever Client folder was chosen above.
            stepResult = deployClientFiles.DeployFiles(mClientInstallerProperties, 
                    ExtractedClientFolderPath);
            if (stepResult != (int)InstallerCodes.ClientCodes.SUCCESS)
            {
                e.Result = stepResult;
                ReportInstallFailure.ReportFailure(ConvertIntToEnum(stepResult), mClientInstallerProperties);
                return;
            }

            #region Engine_Install
            // The engine section runs only for full installs. Otherwise the flow goes from the
            // client copy straight to the feature and shortcut steps.
            if (mClientInstallerProperties.IsFullInstall)
            {
                if (mClientInstallerProperties.IsUpgrade)
                {
                    ClientEngineInstallUtils.SendInstallerStats(
                            "update",
                            "begin",
                            ClientStrings.EngineInstallUri,
                            mClientInstallerProperties.CampaignMD5,
                            mClientInstallerProperties.Guid,
                            mClientInstallerProperties.Channel,
                            "",
                            true,
                            App.sPreviousClientVersion,
                            App.sPreviousEngineVersion,
                            mClientInstallerProperties.CloudHost);
                }
                else
                {
                    ClientEngineInstallUtils.SendInstallerStats(
                            "install",
                            "begin",
                            ClientStrings.EngineInstallUri,
                            mClientInstallerProperties.CampaignMD5,
                            mClientInstallerProperties.Guid,
                            mClientInstallerProperties.Channel,
                            "",
                            true,
                            "",
                            "",
                            mClientInstallerProperties.CloudHost);
                }
                EngineInstall engineInstall = new EngineInstall();
                mCurrentSectionMaxProgress = 70;
                mBackgroundWorker.ReportProgress(30, LocaleStrings.GetLocalizedString("EXTRACTING_ENGINE_TEXT"));
                // The same rule as for the client: an Engine folder in the current directory is
                // used as is; otherwise the archive is extracted into the setup folder.
                string ExtractedEngineFolderPath = Path.Combine(Directory.GetCurrentDirectory(), "Engine");
                if (!Directory.Exists(ExtractedEngineFolderPath))
                {
                    ExtractedEngineFolderPath = Path.Combine(mClientInstallerProperties.BrilaLixSetupFolderPath, 
                        "Engine");
                    stepResult = engineInstall.ExtractEngine(mClientInstallerProperties);
                    if (stepResult != (int)InstallerCodes.ClientCodes.SUCCESS)
                    {
                        if (mClientInstallerProperties.IsUpgrade)
                        {
                            ClientEngineInstallUtils.SendInstallerStats(
                                    "update",
                                    "extract_fail",
                                    ClientStrings.EngineInstallUri,
                                    mClientInstallerProperties.CampaignMD5,
                                    mClientInstallerProperties.Guid,
                                    mClientInstallerProperties.Channel,
                                    GetEnumStringFromIntErrorCode(stepResult),
                                    true,
                                    App.sPreviousClientVersion,
                                    App.sPreviousEngineVersion,
                                    mClientInstallerProperties.CloudHost);
                        }
                        else
                        {
                            ClientEngineInstallUtils.SendInstallerStats(
                                    "install",
                                    "extract_fail",
                                    ClientStrings.EngineInstallUri,
                                    mClientInstallerProperties.CampaignMD5,
                                    mClientInstallerProperties.Guid,
                                    mClientInstallerProperties.Channel,
                                    GetEnumStringFromIntErrorCode(stepResult),
                                    true,
                                    "",
                                    "",
                                    mClientInstallerProperties.CloudHost);
                        }
                        e.Result = stepResult;
                        ReportInstallFailure.ReportFailure(ConvertIntToEnum(stepResult), mClientInstallerProperties);
                        return;
                    }
                }
                else
                {
                    Logger.Info("Engine Directory already present, no need to extract engine.zip");
                }
                mCurrentSectionMaxProgress = 90;
                mBackgroundWorker.ReportProgress(70, LocaleStrings.GetLocalizedString("INSTALLING_ENGINE_TEXT"));
                // Runs the engine installer from the chosen folder. A failure sends fail stats and
                // then reports through SendEngineInstallFailReport, which reads
                // EngineInstallerExitCode.
                stepResult = engineInstall.RunEngineInstaller(mClientInstallerProperties, ExtractedEngineFolderPath);
                if (stepResult != (int)InstallerCodes.ClientCodes.SUCCESS)
                {
                    if (mClientInstallerProperties.IsUpgrade)
                    {
                        ClientEngineInstallUtils.SendInstallerStats(
                                "update",
                                "fail",
                                ClientStrings.EngineInstallUri,
                                mClientInstallerProperties.CampaignMD5,
                                mClientInstallerProperties.Guid,
                                mClientInstallerProperties.Channel,
                                GetEnumStringFromIntErrorCode(stepResult),
                                true,
                                App.sPreviousClientVersion,
                                App.sPreviousEngineVersion,
                                mClientInstallerProperties.CloudHost);
                    }
                    else
                    {
                        ClientEngineInstallUtils.SendInstallerStats(
                                "install",
                                "fail",
                                ClientStrings.EngineInstallUri,
                                mClientInstallerProperties.CampaignMD5,
                                mClientInstallerProperties.Guid,
                                mClientInstallerProperties.Channel,
                                GetEnumStringFromIntErrorCode(stepResult),
                                true,
                                "",
                                "",
                                mClientInstallerProperties.CloudHost);
                    }
                    e.Result = stepResult;
                    SendEngineInstallFailReport(stepResult);
                    return;
                }

                // The reinit must come before the two assignments, so the install ID and proposed
                // GUID captured in MainWindow_Loaded land in the fresh instance.
                RegistryManager.Instance.ReInit(null);//Instance cleaning from last client version
                RegistryManager.Instance.InstallID = mInstallID;//updating client with new uuid from backup before engine install
                RegistryManager.Instance.ProposedGUID = mProposedGUID;
                if (mClientInstallerProperties.IsUpgrade)
                {
                    ClientEngineInstallUtils.SendInstallerStats(
                            "update",
                            "success",
                            ClientStrings.EngineInstallUri,
                            mClientInstallerProperties.CampaignMD5,
                            mClientInstallerProperties.Guid,
                            mClientInstallerProperties.Channel,
                            "",
                            true,
                            App.sPreviousClientVersion,
                            App.sPreviousEngineVersion,
                            mClientInstallerProperties.CloudHost);
                }
                else
                {
                    ClientEngineInstallUtils.SendInstallerStats(
                            "install",
                            "success",
                            ClientStrings.EngineInstallUri,
                            mClientInstallerProperties.CampaignMD5,
                            mClientInstallerProperties.Guid,
                            mClientInstallerProperties.Channel,
                            "",
                            true,
                            "",
                            "",
                            mClientInstallerProperties.CloudHost);
                }
            }
            #endregion

            // The update flag is set before FeatureManager.Init. The feature flags read after the
            // init decide whether the shortcut and uninstall-entry steps run.
            ClientRegistryManager.Instance.FeatureFileUpdateNeeded = true;
            FeatureManager.Init(false);

            mCurrentSectionMaxProgress = 100;
            mBackgroundWorker.ReportProgress(90, LocaleStrings.GetLocalizedString("CREATE_SHORTCUT_TEXT"));
            ClientEngineInstallUtils.DeleteLibrary();
            if (FeatureManager.Instance.IsShortcutToBeHandled)
            {
                ClientEngineInstallUtils.CreateBrilalixShortcuts(mClientInstallerProperties.ClientInstallDir);
            }
            if (FeatureManager.Instance.IsUninstallEntryToBeHandled)
            {
                // The uninstall entry is deleted and then created anew rather than updated in
                // place.
                ClientEngineInstallUtils.DeleteControlPanelRegistry();
                ClientEngineInstallUtils.CreateControlPanelRegistry();
            }
            ClientEngineInstallUtils.CreatePartnerRegistryEntry();
            if (mClientInstallerProperties.IsUpgrade)
            {
                // Only upgrades go through the guest command runner check.
                RunGuestCommandRunnerConditionally();
            }
            // Installer files are cleaned up before the final 100% report; the rollback worker
            // calls the same cleanup on failure.
            CleanUpFiles cleanUpFiles = new CleanUpFiles();
            cleanUpFiles.CleanUpInstallerFilesAndFolder(mClientInstallerProperties);
            mBackgroundWorker.ReportProgress(100, LocaleStrings.GetLocalizedString("INSTALL_FINISH_TEXT"));
            if (mClientInstallerProperties.IsUpgrade)
            {
                ClientEngineInstallUtils.SendInstallerStats(
                        "update",
                        "success",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid,
                        mClientInstallerProperties.Channel,
                        "",
                        false,
                        App.sPreviousClientVersion,
                        App.sPreviousEngineVersion,
                        mClientInstallerProperties.CloudHost);
            }
            else
            {
                ClientEngineInstallUtils.SendInstallerStats(
                        "install",
                        "success",
                        ClientStrings.EmulatorInstallUri,
                        mClientInstallerProperties.CampaignMD5,
                        mClientInstallerProperties.Guid,
                        mClientInstallerProperties.Channel,
                        "",
                        false,
                        "",
                        "",
                        mClientInstallerProperties.CloudHost);
            }
            // Show finish so slow down a bit
            Thread.Sleep(1000);
            // The success code is set last. An exception anywhere above skips it and leaves
            // e.Error set for the completion handler.
            e.Result = (int)InstallerCodes.ClientCodes.SUCCESS;
        }

        /// <summary>
        /// Runs the guest command runner only when upgrading from versions without OTA support
        /// </summary>
        private void RunGuestCommandRunnerConditionally()
        {
            // Errors here are only logged, so this step never fails an upgrade.
            try
            {
                Logger.Info("Checking if GuestCommandRunner is to be run");

                //No OTA will be provided to this version
                string bs_3502_2528 = "3.50.60.2528";
                //No OTA will be provided to this version
                string bs_3502_2536 = "3.50.63.2536";
                //If shortcut version does not support OTA
                string oldEngineVersion = mClientInstallerProperties.OldBSVersion;

                // An exact match of OldBSVersion against the two fixed version strings; any other
                // old version skips the runner.
                if (string.Compare(bs_3502_2528, oldEngineVersion) == 0
                    || string.Compare(bs_3502_2536, oldEngineVersion) == 0)
                {
                    Logger.Info("Running GuestCommandRunner");
                    // Runs HD-GuestCommandRunner.exe with EngineInstallDir as working directory
                    // and no window, and waits for it on the install worker thread.
                    Process process = new Process();
                    process.StartInfo.FileName = "HD-GuestCommandRunner.exe";
                    process.StartInfo.WorkingDirectory = mClientInstallerProperties.EngineInstallDir;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Some error in running guestcommandrunner");
                Logger.Error(ex.ToString());
            }
        }


        #endregion
        /// <summary>
        /// Minimize button event to minimize into software traybar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mMinimizeButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Close button event to cancel the running installation of the software 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mCloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Once the install worker has finished, success or failure, close quits at once;
            // before that it asks first.
            if (mDontShowClosePopUp)
            {
                Application.Current.Shutdown();
                return;
            }

            CustomMessageWindow customMessageWindow = new CustomMessageWindow();
            // Yes shuts the application down through InstallCancelConfirmation; No is added with
            // no handler.
            customMessageWindow.AddButton(ButtonColors.Red, "YesText", InstallCancelConfirmation);
            customMessageWindow.AddButton(ButtonColors.White, "NoText", null);
            customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("ARE_YOU_SURE");
            customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("INSTALLATION_CANCEL_CONFIRMATION");
            customMessageWindow.Owner = this;
            customMessageWindow.ShowDialog();
        }

        /// <summary>
        /// Close the running instance the software on confirmation of cancel popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InstallCancelConfirmation(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
        private  void SendOsVerStats()
        {
            // The stats go out on a separate background thread, so the WMI query and the POST do
            // not hold up the install worker. IsBackground lets the process exit without waiting
            // for this thread.
            new Thread(() =>
            {
                try
                {
                    string engineVersion = ClientEngineInstallUtils.GetEngineVersion();
                    // Bytes per MB, so 8,589,934,592 bytes of RAM is sent as "8192".
                    ulong oneMb = 1048576;
                    // monitor is the size of the virtual screen spanning all displays, so two
                    // 1920x1080 screens side by side give 3840x1080. guid and engine_guid carry
                    // the same value.
                    Dictionary<string, string> kvPair = new Dictionary<string, string>
                    {
                        {"op", "osver"},
                        {"oem", Strings.OEM},
                        {"guid", mClientInstallerProperties.Guid},
                        {"engine_guid", mClientInstallerProperties.Guid},
                        {"client_ver", Strings.CurrentVersion},
                        {"engine_ver", engineVersion},
                        {"campaign_md5", mClientInstallerProperties.CampaignMD5},
                        {"campaign_name", mClientInstallerProperties.Channel},
                        {"os_ver", ClientEngineInstallUtils.OsVer},
                        {"memory", Convert.ToString(new ComputerInfo().TotalPhysicalMemory/oneMb)},
                        {"monitor", string.Format("{0}x{1}", SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight)},
                        {"bit_arch",ClientEngineInstallUtils.is64BitOperatingSystem?"64":"32"}
                    };

                    String cpu = "";
                    System.Management.ManagementObjectSearcher mos = new System.Management.ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
                    // With several processors, the name of the last one enumerated is sent.
                    foreach (System.Management.ManagementObject managementObject in mos.Get()) {
                     cpu = Convert.ToString(managementObject["Name"]);
                     }
                    kvPair.Add("cpu", cpu);
                    string requestUrl = string.Format("{0}/bs3/stats/general_json", Strings.ChannelsUrl);
                    // Posted to the general stats endpoint under Strings.ChannelsUrl. Any failure
                    // is caught and logged on this thread and never reaches the installer.
                    Client.Post(requestUrl, kvPair);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to send os version stats... Err : " + ex.ToString());
                        }
            })
                                                                            {
                                                                                IsBackground = true
                                                                            }.Start();
                    }
        /// <summary>
        /// Uses Client Install utils to get enum from int
        /// </summary>
        internal string GetEnumStringFromIntErrorCode(int errorCode)
        {
            // Round-trips the number through its string so Enum.Parse yields a ClientCodes value.
            // A numeric string parses even when no member has that value, such as 261, and
            // ConvertEnumToString then formats the result.
            return ClientEngineInstallUtils.ConvertEnumToString(ConvertStringToClientEnum(errorCode.ToString()));
        }
        /// <summary>
        /// Converts a string to ClientCodes type enum
        /// </summary>
        internal InstallerCodes.ClientCodes ConvertStringToClientEnum(string enumValue)
        {
            // Accepts a member name or a number; any other text throws.
            return (InstallerCodes.ClientCodes)System.Enum.Parse(typeof(InstallerCodes.ClientCodes), enumValue);
        }
        /// <summary>
        /// isEngine picks EngineCodes names, otherwise ClientCodes names. Numbers with no member
        /// come back as digits, e.g. "261".
        /// </summary>
        internal string ConvertIntToEnum(int enumValue, bool isEngine = false)
        {
            /*
            From isEngine flag we can decide that desired conversion is for Engine.
            Assumption that Engine cannot publish Client installer results
            and visa-versa
            */
            if (isEngine)
            {
                return ConvertIntToEngineEnum(enumValue);
            }
            return ConvertIntToClientEnum(enumValue);
        }
        /// <summary>
        /// Converts any int to EngineCodes type enum
        /// </summary>
        internal string ConvertIntToEngineEnum(int enumValue)
        {
            return Enum.Parse(typeof(InstallerCodes.EngineCodes), enumValue.ToString()).ToString();
        }
        /// <summary>
        /// Converts any int to ClientCodes type enum
        /// </summary>
        internal string ConvertIntToClientEnum(int enumValue)
        {
            return Enum.Parse(typeof(InstallerCodes.ClientCodes), enumValue.ToString()).ToString();
        }

        #region PreviousBuildCleanup
        /// <summary>
        /// Runs previous build cleanup
        /// </summary>
        internal void PreviousBuildCleanup()
        {
            // Silent runs skip both checks and their prompts entirely.
            if (!mClientInstallerProperties.IsRunInSilentMode)
            {
                // An old-version upgrade offers a clean through the events wired in the
                // constructor: cancel exits, and OK runs the cleaner, clears IsUpgrade and
                // reinitialises ClientRegistryManager.
                if (ClientEngineInstallUtils.IsUpgradeFromBrilaLixOne())
                {
                    Logger.Info("Upgrading from BS 0.x, showing cleaner window");
                    CustomMessageWindow customMessageWindow = new CustomMessageWindow();
                    customMessageWindow.AddButton(ButtonColors.White, "UPGRADE_FROM_BS1_CLEAN_CANCEL", this.UpgradeFromBrilaLixOneDeclinedHandler);
                    customMessageWindow.AddButton(ButtonColors.Blue, "UPGRADE_FROM_BS1_CLEAN_OK", this.UpgradeFromBrilaLixOneAcceptedHandler);
                    customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("UPGRADE_FROM_BS1_CLEAN_BODY");
                    customMessageWindow.mTitleText.Text = LocaleStrings.GetLocalizedString("UPGRADE_FROM_BS1_CLEAN_TITLE");
                    customMessageWindow.Owner = this;
                    customMessageWindow.ShowDialog();
                }
                else if (mClientInstallerProperties.IsFullInstall &&
                    IsPreviousInstallationCorrupt())
                {
                    // Only full installs are checked for damage. The prompt's force-install runs
                    // the cleaner and clears IsUpgrade, and its cancel exits.
                    ShowCleanupMessage();
                }
            }
        }
        /// <summary>
        /// Checks whether the previous installation is correct or corrupt
        /// </summary>
        private bool IsPreviousInstallationCorrupt()
        {
            Logger.Info("In IsPreviousInstallationCorrupt");

            // The checks run in a fixed order and stop at the first sign of damage: client install
            // dir, CEF data dir, install dir, data dir, then each VM's files. A missing registry
            // key or value gives no evidence, so a machine with nothing recorded returns false.
            string bgpKeyPath = ClientStrings.BgpKeyPath;
            string bStKeyPath = Strings.RegistryBaseKey;
            string bstConfigPath = string.Format(@"{0}\Config", bStKeyPath);
            RegistryKey bgpKey = null,
                        bstKey = null,
                        bstConfigKey = null;

            string clientInstallDirFromBgpRegistry = null,
                   cefDatDir = null,
                   installDirFromBsRegistry = null,
                   dataDir = null;
            string[] vmList = null;
            try
            {
                // Each registry read sits in its own try, so a failure only leaves that one value
                // null.
                bgpKey = Registry.LocalMachine.OpenSubKey(bgpKeyPath);
            }
            catch (Exception)
            {
                Logger.Error("Failed to get bgp registry");
            }
            try
            {
                bstKey = Registry.LocalMachine.OpenSubKey(bStKeyPath);
            }
            catch
            {
                Logger.Error("Failed to get brilalix registry");
            }
            try
            {
                if (bgpKey != null)
                {
                    clientInstallDirFromBgpRegistry = (string)bgpKey.GetValue("ClientInstallDir", null);
                    cefDatDir = (string)bgpKey.GetValue("CefDataPath", null);
                }
            }
            catch
            {
                Logger.Error("Failed to get client install dir registry");
            }
            // A path that is recorded but no longer exists counts as damage; an empty or missing
            // value is skipped.
            if (!string.IsNullOrEmpty(clientInstallDirFromBgpRegistry) &&
                !Directory.Exists(clientInstallDirFromBgpRegistry))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(cefDatDir) &&
                !Directory.Exists(cefDatDir))
            {
                return true;
            }
            try
            {
                if (bstKey != null)
                {
                    installDirFromBsRegistry = (string)bstKey.GetValue("InstallDir", null);
                }
            }
            catch
            {
                Logger.Error("Failed to get install dir");
            }
            if (!string.IsNullOrEmpty(installDirFromBsRegistry) &&
                !System.IO.Directory.Exists(installDirFromBsRegistry))
            {
                return true;
            }
            try
            {
                if (bstKey != null)
                {
                    dataDir = (string)bstKey.GetValue("DataDir", null);
                }
            }
            catch
            {
                Logger.Error("Failed to get data dir");
            }
            if (!string.IsNullOrEmpty(dataDir) &&
                !System.IO.Directory.Exists(dataDir))
            {
                return true;
            }

            try
            {
                bstConfigKey = Registry.LocalMachine.OpenSubKey(bstConfigPath);
            }
            catch
            {
                Logger.Error("Failed to get bst config key");
            }

            if (bstConfigKey != null)
            {
                try
                {
                    // A missing VmList value defaults to a single VM named Android.
                    vmList = (string[])bstConfigKey.GetValue("VmList", new string[] { "Android" });
                }
                catch
                {
                    Logger.Error("Failed to fetch vmlist");
                }
            }
            // The VM check needs both a list and an existing data dir.
            if (null != vmList && !string.IsNullOrEmpty(dataDir) && System.IO.Directory.Exists(dataDir))
            {
                try
                {
                    foreach (String vmName in vmList)
                    {

                        Logger.Info("Checking for vm : " + vmName);
                        string vmPath = Path.Combine(dataDir, vmName);

                        string bstkFilePath = System.IO.Path.Combine(vmPath, "Android.bstk");
                        string vmBstkFilePath = System.IO.Path.Combine(vmPath, vmName + ".bstk");
                        // If neither Android.bstk nor <vm>.bstk exists, a .orig copy is restored
                        // in place, preferring Android.bstk.orig, so this check can write files.
                        // With neither .orig file, or a failed copy, the install counts as
                        // damaged.
                        if (!System.IO.File.Exists(bstkFilePath) && !System.IO.File.Exists(vmBstkFilePath))
                        {
                            string origBstkFilePath = string.Format("{0}.orig", bstkFilePath);
                            string origVmBstkFilePath = string.Format("{0}.orig", vmBstkFilePath);

                            if (System.IO.File.Exists(origBstkFilePath))
                            {
                                //Make a copy of Android.bstk.orig to Android.bstk
                                try
                                {
                                    System.IO.File.Copy(origBstkFilePath, bstkFilePath, true);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error("Could not copy " + origBstkFilePath + " to " + bstkFilePath + "... Err : " + ex.ToString());
                                    return true;
                                }
                            }
                            else if (System.IO.File.Exists(origVmBstkFilePath))
                            {
                                //Make a copy of vmName.bstk.orig to vmName.bstk
                                try
                                {
                                    System.IO.File.Copy(origVmBstkFilePath, vmBstkFilePath, true);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Info("Could not copy " + origVmBstkFilePath + " to " + vmBstkFilePath + "... Err : " + ex.ToString());
                                    return true;
                                }
                            }
                            else
                            {
                                Logger.Info("Neither .bstk nor .bstk.orig file is present");
                                return true;
                            }
                        }

                        // Data.vdi is required only in the VM named Android: for VmList {Android,
                        // Android_1}, only dataDir\Android\Data.vdi is checked.
                        string dataDiskPath = System.IO.Path.Combine(vmPath, "Data.vdi");
                        if (!System.IO.File.Exists(dataDiskPath) && vmName == "Android")
                        {
                            Logger.Info("Data.vdi file is not present");
                            return true;
                        }

                    }
                }
                catch (Exception e)
                {
                    // Any other error inside the VM loop also counts as damage.
                    Logger.Error("Some unknown error\n" + e.ToString());
                    return true;
                }
            }
            // Reached only when no check found damage.
            return false;
        }
        /// <summary>
        /// Shows previous build cleanup message
        /// </summary>
        internal void ShowCleanupMessage()
        {
            Logger.Info("Showing cleanup message");
            CustomMessageWindow customMessageWindow = new CustomMessageWindow();
            // Cancel raises CleanPreviousBuildDeclinedHandler, which shuts down. Force install
            // raises CleanPreviousBuildAcceptedHandler, which runs the cleaner and on success
            // clears IsUpgrade.
            customMessageWindow.AddButton(ButtonColors.Red, "CANCEL_TEXT", this.CleanPreviousBuildDeclinedHandler);
            customMessageWindow.AddButton(ButtonColors.Blue, "FORCE_INSTALL", this.CleanPreviousBuildAcceptedHandler);
            customMessageWindow.mTitleText.Text = string.Format("{0} {1}", LocaleStrings.GetLocalizedString("Installation"),
                LocaleStrings.GetLocalizedString("ERROR_TEXT"));
            customMessageWindow.mBodyTextBlock.Text = LocaleStrings.GetLocalizedString("CLEAN_PREVIOUS_INSTALL_TEXT");
            customMessageWindow.Owner = this;
            customMessageWindow.ShowDialog();
        }
        #endregion PreviousBuildCleanup

        #region On_Fail
        private void SendEngineInstallFailReport(int retCode)
        {

            // Reports only when EngineInstallerExitCode differs from SUCCESS.
            if (mClientInstallerProperties.EngineInstallerExitCode != (int)InstallerCodes.ClientCodes.SUCCESS)
            {
                // For RESTART_REQUIRED the step code is reported under its EngineCodes name.
                if (mClientInstallerProperties.EngineInstallerExitCode == (int)InstallerCodes.EngineCodes.RESTART_REQUIRED)
                {
                    using (RegistryKey bsKey = Registry.CurrentUser.OpenSubKey(Strings.RegistryBaseKey))
                    {
                        ReportInstallFailure.ReportFailure(ConvertIntToEnum(retCode, true), mClientInstallerProperties);
                    }
                }
                else
                {
                    // For any other engine code, that code's EngineCodes name goes out as extra
                    // info, and the step code is reported under its ClientCodes name.
                    ReportInstallFailure.sInstallFailReasonExtraInfo = ConvertIntToEnum(mClientInstallerProperties.EngineInstallerExitCode, true);
                    ReportInstallFailure.ReportFailure(ConvertIntToEnum(retCode), mClientInstallerProperties);

                }
            }
        }
        #endregion

    }
}
