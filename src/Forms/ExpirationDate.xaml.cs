/*
 * A panel where the user picks an expiry date for the share. The date goes into the NextObject
 * passed in, which OutlookMail reads when it fills in the mail; on Apply the panel closes the
 * window that hosts it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zenvelia.Data;

namespace Zenvelia.Forms
{
    public partial class ExpirationDate : UserControl
    {
        private NextObject _no;

        public ExpirationDate(NextObject no)
        {
            InitializeComponent();
            _no = no;

            // No past day is offered, and a date picked before is shown again.
            dpExpiration.DisplayDateStart = DateTime.Today;
            if (_no.ExpirationDate != default(DateTime))
            {
                dpExpiration.SelectedDate = _no.ExpirationDate;
            }

            // The colours are read from the settings as strings that BrushConverter parses, such
            // as "#rrggbb".
            btApply.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
            btApply.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
            lblExplanation.Text = Data.Language.Translations.lblExplExpDate;
            btApply.Content = Data.Language.Translations.btApply;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            // With no date picked the expiry stays unset.
            if (dpExpiration.SelectedDate.HasValue)
            {
                _no.ExpirationDate = dpExpiration.SelectedDate.Value;
            }
            // Closes the hosting window whether or not a date was picked.
            Window.GetWindow(this).Close();
        }
    }
}
