/*
 * Hosts the folder-sharing panel: the constructor colors the upload button from the saved settings
 * and fills the labels with translated text. The upload click may first run the setup dialog;
 * StartUploading then locks the buttons, fills in a default expiry and hands the shared object to
 * ViewExtend. The password and expiry buttons open dialogs that receive the same object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zenvelia.Data;

namespace Zenvelia.Forms
{
    public partial class ShareFolder : UserControl
    {
        /// <summary>
        /// The one instance shared by the password dialog, the expiry dialog and ViewExtend.
        /// </summary>
        private NextObject _no;

        public ShareFolder(NextObject no)
        {
            InitializeComponent();

            _no = no;
            // BrushConverter parses the color strings stored in settings into brushes for the
            // upload button.
            btUpload.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
            btUpload.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
            btUpload.Content = Zenvelia.Data.Language.Translations.btUploadSF;
            lblExplanation.Text = Zenvelia.Data.Language.Translations.lblExplSF;
            btPassword.Content = Zenvelia.Data.Language.Translations.btPassword;
            btExpire.Content = Zenvelia.Data.Language.Translations.btExpire;
        }

        private void btClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // GetWindow finds whichever window hosts this control, so closing it ends the whole
            // share dialog.
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            window.Close();
        }

        private async void btUpload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // SetupState SaveOnly means first-time setup is still pending; sharing starts only if
            // the setup dialog leaves the state at Upload, so cancelling setup leaves the dialog open.
            if (DynamicSettings.Settings.SetupState == (int)Method.SaveOnly)
            {
                MainWindow mainWindow = new MainWindow("Setup", null);
                mainWindow.ShowDialog();

                if (DynamicSettings.Settings.SetupState == (int)Method.Upload)
                    StartUploading();
            }
            else { StartUploading(); }
        }

        private async void StartUploading()
        {
            BlockControls();

            // Only an unset date (default(DateTime)) gets the default, so a date chosen through
            // the expiry dialog is kept; with DefaultDays "7" the date becomes now plus seven
            // days.
            if (DynamicSettings.Settings.DefaultAlways == true)
            {
                if (_no.ExpirationDate == default(DateTime))
                    _no.ExpirationDate = DateTime.Now.AddDays(Convert.ToInt32(DynamicSettings.Settings.DefaultDays));
            }

            var viewExtend = new ViewExtend(_no);
            // A true result closes the host window; any other result re-enables the buttons so the
            // user can retry.
            var result = await viewExtend.Start(NextType.ShareFolder);

            if (result == true)
                System.Windows.Window.GetWindow(this).Close();
            else
                EnableControls();
        }

        /// <summary>
        /// Keeps the user from starting a second upload or changing password or expiry while Start
        /// is awaited.
        /// </summary>
        private void BlockControls()
        {
            btUpload.IsEnabled = false;
            btExpire.IsEnabled = false;
            btPassword.IsEnabled = false;
            btExpire.IsEnabled = false;
        }

        private void EnableControls()
        {
            btUpload.IsEnabled = true;
            btExpire.IsEnabled = true;
            btPassword.IsEnabled = true;
            btExpire.IsEnabled = true;
            btUpload.Visibility = Visibility.Visible;
        }

        private void btPassword_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets _no, the same object the upload later sends.
            MainWindow mainWindow = new MainWindow("Password", _no);
            mainWindow.ShowDialog();
        }

        private void btExpire_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow("ExpirationDate", _no);
            mainWindow.ShowDialog();
        }
    }
}
