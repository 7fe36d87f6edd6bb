/*
 * Shows a panel that takes its colours from the shared DynamicSettings.Settings object and its
 * text from the translation tables, and whose button starts a new mail message with a set subject.
 */
using Zenvelia.Data;
using System.Windows;
using System.Windows.Controls;

namespace Zenvelia.Forms
{
    /// <summary>
    /// Interaction logic for FreeEdition.xaml
    /// </summary>
    public partial class FreeEdition : UserControl
    {
        public FreeEdition()
        {
            // InitializeComponent must run first, since it creates the named controls that the
            // following lines set.
            InitializeComponent();
            // BrushConverter parses each colour string, and a string it cannot parse makes the
            // constructor throw.
            lblFreeEdition.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
            tbFreeEdition.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.ButtonTextColor);
            btFreeEditionQuote.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.ButtonTextColor);
            btFreeEditionQuote.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.ButtonColor);
            lblFreeEdition.Content = Data.Language.Translations.lblFreeEdition;
            tbFreeEdition.Text = Data.Language.Translations.txtFreeEdition;
            btFreeEditionQuote.Content = Data.Language.Translations.btFreeEditionQuote;
        }

        private void btFreeEditionQuote_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the mailto URI to the shell, which opens the registered mail
            // client.
            System.Diagnostics.Process.Start("mailto:sales@vendor.example?Subject=Quote%20for%20Zenvelia%20Outlook%20Addin");
        }
    }
}
