/*
 * A WPF user control lets the user pick files, lists them in a grid and uploads them through
 * ViewExtend. Its shared state is _no.Files: every grid row is named with its index in that list,
 * so the remove, progress and completion handlers map controls back to list positions. A normal
 * run goes btFiles_Click to add paths, then btUpload_Click, which may run the setup dialog first,
 * then startUpload and StartUploading. StartUploading subscribes FileProgress and FileDone to a
 * new ViewExtend and awaits it. The static IsCanceled flag, set by the cancel button, makes the
 * next FileDone close the window.
 */
using Zenvelia.Data;
using Zenvelia.Data.Logging;
using Zenvelia.Data.MimeSharp;
using Zenvelia.Data.MimeTranslate;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;
using System.IO;

namespace Zenvelia.Forms
{
	/// <summary>
	/// Interaction logic for FileUpload.xaml
	/// </summary>
	public partial class FileUpload : System.Windows.Controls.UserControl
	{
		#region Variables
		/// <summary>
		/// Created anew on each StartUploading call; its progress and completion events drive
		/// FileProgress and FileDone.
		/// </summary>
		ViewExtend _ve;
		/// <summary>
		/// The same instance is passed to the Password and ExpirationDate dialogs and to
		/// ViewExtend, and its Files list is what the grid rows index into.
		/// </summary>
		NextObject _no;
		#endregion

		#region Constructor, Load
		public FileUpload(NextObject no)
		{
			InitializeComponent();

			// From here on Files is non-null, so the later Count, AddRange and RemoveAt calls need
			// no null checks.
			if(no.Files == null)
			{
				no.Files = new List<string>();
			}

			_no = no;

			// Colours come from settings as strings, and BrushConverter parses them into brushes,
			// as it does with "#ff0000" below.
			btUpload.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
			btUpload.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
			pgBar.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
			btFiles.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
			btFiles.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);
			lblExplanation.Text = Zenvelia.Data.Language.Translations.lblExplFU;
			btFiles.Content = Zenvelia.Data.Language.Translations.btFiles;
			btPassword.Content = Zenvelia.Data.Language.Translations.btPassword;
			btExpire.Content = Zenvelia.Data.Language.Translations.btExpire;
			btUpload.Content = Zenvelia.Data.Language.Translations.btUploadFU;

			// A control opened with files already in the list shows them at once; an empty list
			// leaves the grid unbuilt until files are chosen.
			if(_no.Files != null && _no.Files.Count() != 0)
			{
				GenerateFileGrid(false);
			}
		}
		#endregion

		#region GenerateFileGrid
		/// <summary>
		/// Rebuilds every row from _no.Files. Passing true leaves the upload button's visibility as
		/// it is, which the cancel path relies on.
		/// </summary>
		private void GenerateFileGrid(bool wasCanceled)
		{
			this.Dispatcher.Invoke(() =>
			{
				pgBar.Value = 0;
			});

			FileGrid.Children.Clear();

			// Each row takes 28 pixels, so three files give a MaxHeight of 84.
			FileGrid.MaxHeight = (28 * _no.Files.Count);
			// With nothing to send, the grid gets a fixed height and the upload button is hidden.
			if(_no.Files.Count == 0)
			{
				FileGrid.Height = 128;
				btUpload.Visibility = Visibility.Hidden;
			}
			else if(!wasCanceled)
			{
				btUpload.Visibility = Visibility.Visible;
			}

			for(int j = 0; j < _no.Files.Count; j++)
			{
				RowDefinition trow = new RowDefinition();
				trow.Height = new GridLength(28, GridUnitType.Auto);
				// Height grows with each row and ends at 28 times the file count, which matches
				// MaxHeight.
				FileGrid.Height = (28 * (j + 1));
				FileGrid.RowDefinitions.Add(trow);
				
				// The MIME type found from the path is mapped to an icon name, which becomes a PNG
				// under Resources/Images/FileTypes.
				string mime = Mime.Lookup(_no.Files[j]);
				string mimeFilename = ImageTranslation.Get(mime);
				Logger.TraceLine($"{mime} - {mimeFilename}");

				Button btRemove = new Button();
				btRemove.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				btRemove.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				btRemove.Margin = new Thickness(0, 3, 0, 0);
				btRemove.Content = "X";
				btRemove.FontFamily = new FontFamily("Calibri Light");
				btRemove.FontWeight = System.Windows.FontWeights.Bold;
				btRemove.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff0000");
				btRemove.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
				btRemove.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");
				btRemove.Width = 20;
				btRemove.Click += btRemove_Click;
				// The index suffix is parsed back by btRemove_Click. FileDone finds the spinner in
				// the same row through its matching "fileGridImg_" name. These indexes stay valid
				// only until the list changes, which is why every change rebuilds the grid.
				btRemove.Name = "fileGridButton_" + j.ToString();

				Label lbFile = new Label();
				lbFile.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				lbFile.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				lbFile.FontFamily = new FontFamily("Calibri Light");
				lbFile.Width = 280;
				lbFile.Name = "fileGridLabel_" + j.ToString();
				lbFile.Content = System.IO.Path.GetFileName(_no.Files[j]);

				System.Windows.Controls.Image imageFile = new System.Windows.Controls.Image();
				imageFile.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				imageFile.Margin = new System.Windows.Thickness(0, 3, 0, 0);
				imageFile.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				imageFile.Width = 20;
				imageFile.Source = new BitmapImage(new Uri(string.Format(AppDomain.CurrentDomain.BaseDirectory + "/Resources/Images/FileTypes/{0}.png", mimeFilename)));
				imageFile.Name = "fileGridMime_" + j.ToString();
				imageFile.Visibility = System.Windows.Visibility.Visible;

				System.Windows.Controls.Image imageProcess = new System.Windows.Controls.Image();
				imageProcess.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				imageProcess.Margin = new System.Windows.Thickness(0, 3, 0, 0);
				imageProcess.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				imageProcess.Width = 20;
				imageProcess.Name = "fileGridImg_" + j.ToString();
				// The spinner stays hidden until FileDone first reports this file with Visible
				// set.
				imageProcess.Visibility = System.Windows.Visibility.Hidden;

				BitmapImage bitmap = new BitmapImage();
				bitmap.BeginInit();
				bitmap.UriSource = new Uri(System.AppDomain.CurrentDomain.BaseDirectory + "/Resources/Images/loading.gif");
				bitmap.EndInit();

				ImageBehavior.SetAnimatedSource(imageProcess, bitmap);

				// Column layout is icon 0, name 1, remove button 2 and spinner 3.
				imageFile.SetValue(Grid.ColumnProperty, 0);
				btRemove.SetValue(Grid.ColumnProperty, 2);
				lbFile.SetValue(Grid.ColumnProperty, 1);
				imageProcess.SetValue(Grid.ColumnProperty, 3);

				imageFile.SetValue(Grid.RowProperty, j);
				btRemove.SetValue(Grid.RowProperty, j);
				lbFile.SetValue(Grid.RowProperty, j);
				imageProcess.SetValue(Grid.RowProperty, j);

				FileGrid.Children.Add(imageFile);
				FileGrid.Children.Add(btRemove);
				FileGrid.Children.Add(lbFile);
				FileGrid.Children.Add(imageProcess);
			}
		}
		#endregion

		#region btClose, btPassword, btExpire, btFiles, btUpload, btRemove_Click
		private async void btUpload_Click(object sender, RoutedEventArgs e)
		{
			// With an empty list the click does nothing.
			if (_no.Files.Count == 0)
			{
				return;
			}

			// A SetupState of SaveOnly runs the setup dialog first. The upload starts only if setup
			// leaves the state at Upload.
			if(DynamicSettings.Settings.SetupState == (int)Method.SaveOnly)
			{
				MainWindow _mwin = new MainWindow("Setup", null);
				_mwin.ShowDialog();

				if(DynamicSettings.Settings.SetupState == (int)Method.Upload)
				{
					startUpload();
				}
			}
			else
			{
				startUpload();
			}
		}

		private void startUpload()
		{
			tbBar.Text = Zenvelia.Data.Language.Translations.btSetup;
			Logger.TraceLine("Uploading...");
			pgBar.Value = 0.1;

			btCancel.Visibility = Visibility.Visible;

			// Remove buttons are hidden so the list indexes cannot shift while files are being
			// sent.
			foreach (Button x in FileGrid.Children.OfType<Button>().Where(x => x.Name.Contains("fileGridButton_")).ToList())
			{
				x.Visibility = Visibility.Hidden;
			}

			StartUploading();
		}

		private void btRemove_Click(object sender, RoutedEventArgs e)
		{
			// A name such as "fileGridButton_2" splits on '_' to "2", which removes the third
			// file. The rebuild then renumbers the remaining rows from 0.
			int id = Convert.ToInt32(((System.Windows.Controls.Button)sender).Name.Split('_')[1]);
			_no.Files.RemoveAt(id);
			GenerateFileGrid(false);
		}

		private void btPassword_Click(object sender, RoutedEventArgs e)
		{
			MainWindow _mwin = new MainWindow("Password", _no);
			_mwin.ShowDialog();
		}

		private void btExpire_Click(object sender, RoutedEventArgs e)
		{
			MainWindow _mwin = new MainWindow("ExpirationDate", _no);
			_mwin.ShowDialog();
		}

		//Currently not used
		private void btClose_Click(object sender, RoutedEventArgs e)
		{
			Window.GetWindow(this).Close();
		}

		private void btFiles_Click(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
			openFileDialog.Multiselect = true;
			openFileDialog.ShowDialog();

			// The dialog result isn't checked; the selected names are appended and the grid is
			// rebuilt either way.
			_no.Files.AddRange(openFileDialog.FileNames);
			tbBar.Text = Zenvelia.Data.Language.Translations.btSetup;
			GenerateFileGrid(false);
		}
		#endregion
		
		#region FileProgress
		public void FileProgress(object sender, ProgressEventArgs e)
		{
			// Invoke runs the update on the control's UI thread, so the handler can be raised from
			// any thread.
			this.Dispatcher.Invoke(() =>
			{
				// A result of 0 shows the setup text. A result of 45 shows the uploading text
				// followed by "45%" and sets the bar to 45.
				if(e.Result == 0)
				{
					tbBar.Text = Zenvelia.Data.Language.Translations.btSetup;
				}
				else
				{
					tbBar.Text = string.Format("{0} {1}", Zenvelia.Data.Language.Translations.UploadingFiles, e.Result.ToString() + "%");
				}
				
				// The first positive value ends the indeterminate state that StartUploading turned
				// on.
				if (e.Result > 0)
				{
					pgBar.IsIndeterminate = false;
				}

				pgBar.Value = Convert.ToDouble(e.Result);
			});
		}
		#endregion

		#region FileDone
		/// <summary>
		/// Each file can be reported twice. A call with Visible set while the spinner is still
		/// hidden only shows the spinner. Any other call swaps the spinner for a checkmark. After a
		/// cancel, any report closes the window instead.
		/// </summary>
		private void FileDone(object sender, CurrentFileEventArgs e)
		{
			try
			{
				if (!IsCanceled)
				{
					this.Dispatcher.Invoke(() =>
					{
						// The spinner is found by the row name built in GenerateFileGrid. If no
						// row matches, nothing happens.
						System.Windows.Controls.Image imageProcess = FileGrid.Children.OfType<System.Windows.Controls.Image>().Where(x => x.Name == "fileGridImg_" + e.CurrentFileId.ToString()).FirstOrDefault();

						if (imageProcess != null)
						{
							if (e.Visible)
							{
								if(imageProcess.Visibility == Visibility.Hidden)
								{
									imageProcess.Visibility = Visibility.Visible;
									return;
								}
							}
							
							BitmapImage bitmap = new BitmapImage();
							bitmap.BeginInit();
							bitmap.UriSource = new Uri(System.AppDomain.CurrentDomain.BaseDirectory + "/Resources/Images/checkmark.png");
							bitmap.EndInit();

							ImageBehavior.SetAnimatedSource(imageProcess, bitmap);

							// The window closes when the last index reports done; with three files
							// that is id 2.
							if (_no.Files.Count() - 1 == e.CurrentFileId)
							{
								Logger.TraceLine($"Uploading FileDone Event Close Window... (upload finished - match file count file upload id)");
								Window.GetWindow(this).Close();
							}
						}
					});
				}
				else
				{
					Logger.TraceLine($"Uploading FileDone Event Close Window... (upload canceled)");
					this.Dispatcher.Invoke(() => Window.GetWindow(this).Close());
				}
			}
			catch (Exception ex)
			{
				// Exceptions from the handler, such as a failed window lookup, are logged rather
				// than rethrown.
				Logger.TraceLine(ex.ToString());
			}
		}
		#endregion

		#region StartUploading
		private async void StartUploading()
		{
			// Controls are disabled before the upload begins, and the cancel flag is cleared so a
			// new run is not treated as canceled.
			BlockControls();
			IsCanceled = false;

			// With DefaultAlways on and no date chosen, the expiry becomes now plus DefaultDays;
			// "7" gives seven days from now. A date set through the ExpirationDate dialog is kept.
			if(DynamicSettings.Settings.DefaultAlways)
			{
				if(_no.ExpirationDate == default(DateTime))
				{
					_no.ExpirationDate = DateTime.Now.AddDays(Convert.ToInt32(DynamicSettings.Settings.DefaultDays));
				}
			}

			btUpload.Visibility = Visibility.Hidden;
			pgBar.Visibility = Visibility.Visible;
			tbBar.Visibility = Visibility.Visible;
			pgBar.IsIndeterminate = true;

			_ve = new ViewExtend(_no);

			_ve.FileTransferProgress += new EventHandler<ProgressEventArgs>(FileProgress);
			_ve.FileDone += new EventHandler<CurrentFileEventArgs>(FileDone);
			// On true the window closes. On false the controls are re-enabled and the progress
			// display is hidden, so the user can try again.
			bool result = await _ve.Start(NextType.ShareFiles);

			if (result)
			{
				Logger.TraceLine($"Uploading succesful: {result.ToString()}");
				Window.GetWindow(this).Close();
			}
			else
			{
				EnableControls();
			}
		}

		/// <summary>
		/// Turns off every action that could change the file list or settings during an upload,
		/// including the per-row remove buttons.
		/// </summary>
		private void BlockControls()
		{
			btUpload.IsEnabled = false;
			btExpire.IsEnabled = false;
			btPassword.IsEnabled = false;
			btExpire.IsEnabled = false;
			btFiles.IsEnabled = false;

			foreach (Button x in FileGrid.Children.OfType<Button>().Where(x => x.Name.Contains("fileGridButton_")).ToList())
			{
				x.IsEnabled = false;
			}
		}

		/// <summary>
		/// Restores the main buttons and hides the progress bar and text. The remove buttons, which
		/// startUpload hid, are left as they are.
		/// </summary>
		private void EnableControls()
		{
			btUpload.IsEnabled = true;
			btExpire.IsEnabled = true;
			btPassword.IsEnabled = true;
			btExpire.IsEnabled = true;
			btFiles.IsEnabled = true;

			btUpload.Visibility = Visibility.Visible;
			pgBar.Visibility = Visibility.Hidden;
			tbBar.Visibility = Visibility.Hidden;
		}
		#endregion

		#region btCancel_Click
		/// <summary>
		/// Sets the flag that FileDone checks, so the next file report closes the window.
		/// Rebuilding the grid clears the spinners and checkmarks, and passing true leaves the
		/// upload button's visibility unchanged.
		/// </summary>
		private void btCancel_Click(object sender, RoutedEventArgs e)
		{
			IsCanceled = true;
			btCancel.Visibility = Visibility.Hidden;

			GenerateFileGrid(true);
			tbBar.Text = Zenvelia.Data.Language.Translations.UploadingFilesCancel;
		}
		#endregion

		#region Handlers
		/// <summary>
		/// Static, so one flag is shared by every instance of this control; StartUploading resets
		/// it to false at the start of each run.
		/// </summary>
		public static bool IsCanceled = false;
		#endregion
	}
}
