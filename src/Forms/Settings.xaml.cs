/*
 * The Settings panel gives its three buttons the configured colours and translated labels. Each
 * click opens a MainWindow as a modal dialog on the named panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zenvelia.Data;

namespace Zenvelia.Forms
{
    /// <summary>
    /// The panel of the ribbon's Settings button; each button opens one of the other panels.
    /// </summary>
    public partial class Settings : UserControl
    {
        public Settings()
        {
            InitializeComponent();

            // Only the buttons listed in this array get the configured colours, so a new button
            // must be added here as well.
            foreach (Button button in new[] { btSetup, btAdvanced, btFreeEdition })
            {
                button.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
                button.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
            }
            btSetup.Content = Data.Language.Translations.titleSetup;
            btAdvanced.Content = Data.Language.Translations.titleAdvanced;
            btFreeEdition.Content = Data.Language.Translations.btFreeEdition;
        }

        private void btSetup_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the opened window closes, so only one of these panels is
            // open at a time from here.
            new MainWindow("Setup", null).ShowDialog();
        }

        private void btAdvanced_Click(object sender, RoutedEventArgs e)
        {
            new MainWindow("SettingsAdvanced", null).ShowDialog();
        }

        private void btFreeEdition_Click(object sender, RoutedEventArgs e)
        {
            new MainWindow("FreeEdition", null).ShowDialog();
        }
    }
}
