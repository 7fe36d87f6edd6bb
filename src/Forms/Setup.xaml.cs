/*
 * Setup control that pre-fills the server address and username from stored settings and colours
 * and labels its controls from the settings and translations. When Connect is clicked with all
 * three fields filled and an absolute URL, it checks the credentials on a background thread while
 * a progress bar shows. On success it starts creating the remote folders in the background and
 * closes the host window. On failure it hides the progress bar and shows a translated message.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenvelia.Forms
{
    /// <summary>
    /// Interaction logic for Setup.xaml
    /// </summary>
    public partial class Setup : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Setup"/> class.
        /// </summary>
        public Setup()
        {
            InitializeComponent();

            tbUrl.Text = Data.DynamicSettings.Settings.Url;
            tbUsername.Text = Data.DynamicSettings.Settings.Username;
            // BrushConverter turns the stored colour string, such as "#FF336699" or a named
            // colour, into a brush.
            btConnect.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(Data.DynamicSettings.Settings.BackgroundColor);
            btConnect.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(Data.DynamicSettings.Settings.TextColor);
            btConnect.Content = Data.Language.Translations.btConnect;
            lblUsername.Content = Data.Language.Translations.lblUsername;
            lblUrl.Content = Data.Language.Translations.lblUrl;
            lblPassword.Content = Data.Language.Translations.lblPassword;
        }

        #region Connect
        private async void btConnect_Click(object sender, RoutedEventArgs e)
        {
            // If any field is empty, the click does nothing and shows no message.
            if (!string.IsNullOrEmpty(tbUrl.Text) && !string.IsNullOrEmpty(tbUsername.Text) && !string.IsNullOrEmpty(tbPassword.Password))
            {
                var url = tbUrl.Text;
                var username = tbUsername.Text;
                var password = tbPassword.Password;

                // A URL without a scheme, such as "example.com", is not absolute, so it is also
                // ignored without a message.
                if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    pgBar.Visibility = Visibility.Visible;

                    url = Data.ValidateUrl.Format(url);
                    var apiResult = new Data.ZenveliaApiResult(url, username, password);
                    // The check runs off the UI thread so the window stays responsive and the
                    // progress bar can appear.
                    var okay = await Task.Run(() => apiResult.GetConfiguration());

                    if (okay == true)
                    {
                        // The result is discarded, so the window closes without waiting for the
                        // folders to be created.
                        _ = Task.Run(() => CreateDirs(url, username, password));
                        Window.GetWindow(this).Close();
                    }
                    else
                    {
                        pgBar.Visibility = Visibility.Collapsed;
                        MessageBox.Show(Data.Language.Translations.setupIncorrect);
                    }
                }
            }
        }
        #endregion

        #region CreateDirs
        /// <summary>
        /// Creates the dirs.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        private async void CreateDirs(string url, string username, string password)
        {
            var wd = new Data.WebDav(url, Data.DynamicSettings.Settings.WebDav, username, password);

            // The "Outlook" folder is created at the root before the two subfolders that go inside
            // it.
            wd.ExecuteCreateDir("", "Outlook");
            wd.ExecuteCreateDir("/Outlook/", "Upload-Files");
            wd.ExecuteCreateDir("/Outlook/", "Public-Share");
        }
        #endregion
    }
}
