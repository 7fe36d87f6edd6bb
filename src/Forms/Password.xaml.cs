/*
 * Shows the password stored on a NextObject, lets the user regenerate it, and writes it back when
 * Apply is pressed. The constructor fills the text box from the object, or with a generated value,
 * then sets colours and translated labels.
 */
using Zenvelia.Data;
using System.Windows;
using System.Windows.Controls;

namespace Zenvelia.Forms
{
    public partial class Password : UserControl
    {
        /// <summary>
        /// The object whose Password is read when the control is built and overwritten on Apply.
        /// </summary>
        private NextObject _no;

        public Password(NextObject no)
        {
            InitializeComponent();
            _no = no;

            // Both null and empty passwords get a freshly generated value.
            if (string.IsNullOrEmpty(_no.Password))
            {
                tbPassword.Text = Data.Password.Generate();
            }
            else
            {
                tbPassword.Text = _no.Password;
            }
            // The colour setting string is parsed into a brush.
            btApply.Background = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
            btApply.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
            lblExplanation.Text = Data.Language.Translations.lblExplPass;
            btGenerate.Content = Data.Language.Translations.btGenerate;
            btApply.Content = Data.Language.Translations.btApply;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void btGenerate_Click(object sender, RoutedEventArgs e)
        {
            tbPassword.Text = Data.Password.Generate();
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            // This is stored before any check, so the object keeps the text even when validation
            // fails and the window stays open.
            _no.Password = tbPassword.Text;
            if (DynamicSettings.Settings.DefaultEnforcePassword)
            {
                // Empty text and text failing validation both show the same message.
                if (!string.IsNullOrEmpty(tbPassword.Text))
                {
                    if (Data.Password.Validate(tbPassword.Text))
                    {
                        Window.GetWindow(this).Close();
                    }
                    else
                    {
                        MessageBox.Show(Data.Language.Translations.passwordReq);
                    }
                }
                else
                {
                    MessageBox.Show(Data.Language.Translations.passwordReq);
                }
            }
            else
            {
                // Without enforcement, any text, even empty, is accepted.
                Window.GetWindow(this).Close();
            }
        }
    }
}
