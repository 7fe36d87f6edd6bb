/*
 * Shows and edits the advanced options held in the shared DynamicSettings.Settings object inside a
 * user control. The constructor fills a language combo box, loads labels from the current
 * translations, paints each on/off button green or red from its stored flag, and copies the
 * attachment size and two HTML texts into text boxes. The four toggle handlers flip their flag on
 * the shared settings at click time. Apply checks the size, copies the text boxes back, switches
 * language if needed, calls SaveProperties and closes the host window. Close only closes the
 * window.
 */
using Zenvelia.Data;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenvelia.Forms
{
	/// <summary>
	/// This class represents the Advanced Settings window
	/// </summary>
	public partial class SettingsAdvanced : UserControl
	{
		/// <summary>
		/// Display strings backing cbLanguages, one per available language, in the form "name |
		/// code ".
		/// </summary>
		public ObservableCollection<string> list = new ObservableCollection<string>();

		/// <summary>
		/// Set up the initial window state
		/// </summary>
		public SettingsAdvanced()
		{
			InitializeComponent();

			list.Clear();
			foreach (string[] availableLanguage in Zenvelia.Data.Language.AvailableLanguages)
			{
				// Element 1 goes before the bar and element 0 after it; with {"en", "English"} the
				// entry is "English | en ", which btApply_Click later parses back to "en".
				this.list.Add($"{availableLanguage[1]} | {availableLanguage[0]} ");
			}

			cbLanguages.ItemsSource = this.list;

			// A stored value such as "en-US" is cut to "en" before matching.
			string lang = DynamicSettings.Settings.SetLanguage;
			lang = lang.Split('-')[0];
			// First picks the earliest entry containing the code anywhere in its text, name
			// included, and throws InvalidOperationException if no entry contains it.
			cbLanguages.SelectedItem = list.First(x => x.Contains(lang));

			// BrushConverter parses the stored colour string, and the cast assumes it yields a
			// solid colour.
			btApply.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);

			lblDialogSF.Content = Zenvelia.Data.Language.Translations.settingsAdvancedSF;
			lblDialogFU.Content = Zenvelia.Data.Language.Translations.settingsAdvancedFU;
			btClose.Content = Zenvelia.Data.Language.Translations.btClose;
			btApply.Content = Zenvelia.Data.Language.Translations.btApply;
			lblLanguage.Content = Zenvelia.Data.Language.Translations.lblLanguage;
			lblToggleOverride.Content = Zenvelia.Data.Language.Translations.lblOverridePP;


			lblOutlookAttachment.Content = Zenvelia.Data.Language.Translations.OutlookAttachmentEnable;
			lblOutlookAttachmentAsk.Content = Zenvelia.Data.Language.Translations.OutlookAttachmentEnforce;
			lblOutlookAttachmentSize.Content = Zenvelia.Data.Language.Translations.OutlookAttachmentFileSize;

			//Configure Override Controls
			if (DynamicSettings.Settings.DefaultEnforcePassword)
				btToggle.IsEnabled = false;

			// Each toggle uses the same pair of looks: green (49, 147, 4) with the "enabled" text,
			// or red (255, 0, 0) with the "disabled" text.
			if (DynamicSettings.Settings.OverridePP != false)
			{
				btToggle.Content = Zenvelia.Data.Language.Translations.enabled;
				btToggle.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
			}
			else
			{
				btToggle.Content = Zenvelia.Data.Language.Translations.disabled;
				btToggle.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
			}


			//Configure Debug Controls
			if (DynamicSettings.Settings.DebugMode != false)
			{
				btDebug.Content = Zenvelia.Data.Language.Translations.enabled;
				btDebug.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
			}
			else
			{
				btDebug.Content = Zenvelia.Data.Language.Translations.disabled;
				btDebug.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
			}

			//Configure OLAttachment Controls
			if (DynamicSettings.Settings.AttachmentEnable != false)
			{
				btOutlookAttachment.Content = Zenvelia.Data.Language.Translations.enabled;
				btOutlookAttachment.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
			}
			else
			{
				btOutlookAttachment.Content = Zenvelia.Data.Language.Translations.disabled;
				btOutlookAttachment.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));

			}


			//Configure OLAttachmentEnforce Controls
			if (DynamicSettings.Settings.AttachmentEnforce != false)
			{
				btOutlookAttachmentEnforce.Content = Zenvelia.Data.Language.Translations.enabled;
				btOutlookAttachmentEnforce.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
			}
			else
			{
				btOutlookAttachmentEnforce.Content = Zenvelia.Data.Language.Translations.disabled;
				btOutlookAttachmentEnforce.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));

			}


			//Configure Settings
			tbASize.Text = DynamicSettings.Settings.AttachmentSize.ToString();
			tbDialogSF.Text = DynamicSettings.Settings.ShareFolderHtml;
			tbDialogFU.Text = DynamicSettings.Settings.UploadFilesHtml;

		}

		/// <summary>
		/// Set up all the settings from the internal state of the form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btApply_Click(object sender, RoutedEventArgs e)
		{
			// A non-numeric size stops here before any field is written, though toggles clicked
			// earlier have already changed the shared settings; negative numbers pass this check.
			if (!int.TryParse(tbASize.Text, out int size))
			{
				MessageBox.Show("Attachment Size is not a number!");
				return;
			}

			DynamicSettings.Settings.ShareFolderHtml = tbDialogSF.Text;
			DynamicSettings.Settings.UploadFilesHtml = tbDialogFU.Text;
			DynamicSettings.Settings.AttachmentSize = size;



			// Taking the part after the bar turns "English | en " into " en ".
			string language = cbLanguages.SelectedItem.ToString().Split('|')[1];
			// Index 0 is the leading space, so characters 1 and 2 give "en"; this relies on the
			// code being exactly two characters.
			language = language[1] + "" + language[2];
			// A stored value with a region, such as "en-US", never equals the two-letter code, so
			// it is replaced by "en" here even when the same language stays selected.
			if (language != DynamicSettings.Settings.SetLanguage)
			{
				DynamicSettings.Settings.SetLanguage = language;
				Zenvelia.Data.Language.Init(DynamicSettings.Settings.SetLanguage);
			}





			// Saving happens before the window closes, so the flags changed by the toggle handlers
			// are saved here as well.
			DynamicSettings.SaveProperties();
			Window.GetWindow(this).Close();
		}

		/// <summary>
		/// Close the window
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btClose_Click(object sender, RoutedEventArgs e)
		{
			// Only closes the window; flags already flipped by the toggle buttons stay changed on
			// the shared settings object, because this handler does not reset them.
			Window.GetWindow(this).Close();
		}

		/// <summary>
		/// Toggle debug mode
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btDebug_Click(object sender, RoutedEventArgs e)
		{
			// The branch is chosen by the stored flag rather than the button text, so the button
			// always shows the value just written.
			if (DynamicSettings.Settings.DebugMode == false)
			{
				btDebug.Content = Zenvelia.Data.Language.Translations.enabled;
				btDebug.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
				DynamicSettings.Settings.DebugMode = true;
			}
			else
			{
				btDebug.Content = Zenvelia.Data.Language.Translations.disabled;
				btDebug.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
				DynamicSettings.Settings.DebugMode = false;
			}
		}

		/// <summary>
		/// Toggle the password override
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btToggle_Click(object sender, RoutedEventArgs e)
		{
			// Like the other toggles, this writes OverridePP at once instead of waiting for Apply.
			if (DynamicSettings.Settings.OverridePP == false)
			{
				btToggle.Content = Zenvelia.Data.Language.Translations.enabled;
				btToggle.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
				DynamicSettings.Settings.OverridePP = true;
			}
			else
			{
				btToggle.Content = Zenvelia.Data.Language.Translations.disabled;
				btToggle.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
				DynamicSettings.Settings.OverridePP = false;
			}
		}




		/// <summary>
		/// Switches the Outlook attachment feature on or off, using the same flag-then-recolour
		/// pattern.
		/// </summary>
		private void btOutlookAttachment_Click(object sender, RoutedEventArgs e)
		{
			if (DynamicSettings.Settings.AttachmentEnable == false)
			{
				btOutlookAttachment.Content = Zenvelia.Data.Language.Translations.enabled;
				btOutlookAttachment.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
				DynamicSettings.Settings.AttachmentEnable = true;
			}
			else
			{
				btOutlookAttachment.Content = Zenvelia.Data.Language.Translations.disabled;
				btOutlookAttachment.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
				DynamicSettings.Settings.AttachmentEnable = false;
			}
		}

		/// <summary>
		/// Switches AttachmentEnforce, independently of AttachmentEnable; neither handler changes
		/// the other flag.
		/// </summary>
		private void btOutlookAttachmentEnforce_Click(object sender, RoutedEventArgs e)
		{
			if (DynamicSettings.Settings.AttachmentEnforce == false)
			{
				btOutlookAttachmentEnforce.Content = Zenvelia.Data.Language.Translations.enabled;
				btOutlookAttachmentEnforce.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(49, 147, 4));
				DynamicSettings.Settings.AttachmentEnforce = true;
			}
			else
			{
				btOutlookAttachmentEnforce.Content = Zenvelia.Data.Language.Translations.disabled;
				btOutlookAttachmentEnforce.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
				DynamicSettings.Settings.AttachmentEnforce = false;
			}
		}
	}
}
