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
        /// <summary>
        /// Colours are read once here from DynamicSettings, so a theme change after construction is
        /// not reflected until a new FreeEdition is created.
        /// </summary>
        public FreeEdition()
        {
            InitializeComponent();
            // ConvertFrom throws if the setting string is not a colour BrushConverter understands,
            // which aborts construction of the panel.
            tb.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
            tb1.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.ButtonTextColor);
            button1.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.ButtonTextColor);
            button1.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.ButtonColor);
            tb.Content = Data.Language.Translations.lblFreeEdition;
            tb1.Text = Data.Language.Translations.txtFreeEdition;
            button1.Content = Data.Language.Translations.btFreeEditionQuote;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Spaces in the subject must stay percent-encoded as %20 for the mailto URI to be
            // parsed correctly.
            System.Diagnostics.Process.Start("mailto:sales@vendor.example?Subject=Quote%20for%20Zenvelia%20Outlook%20Addin");
        }
    }
}
