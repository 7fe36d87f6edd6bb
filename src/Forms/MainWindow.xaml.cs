using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zenvelia.Data;
using Zenvelia.Data.Logging;

namespace Zenvelia.Forms
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private UserControl _UCview;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class. -> Mainwindow
        /// </summary>
        public MainWindow(NextObject no = null)
        {
            // This constructor never sets UCview, so the content row stays empty and closing skips
            // the upload check.
            InitializeComponent();

            // load background color from settings
            gridTop.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// Mainwindow with control. - > Mainwindow
        /// </summary>
        /// <param name="internalname">The usercontrol as string, in which you want to load</param>
        public MainWindow(string internalname, NextObject no = null)
        {
            InitializeComponent();

            // load background color from settings
            gridTop.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.BackgroundColor);
            
            imageHeader.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("https://cdn.example/promo/logo-64x48.png"));
            
            Wrapper wrapper = Wrapper.InitControl(internalname, no);
            
            // set the usercontrols title
            lblTitle.Text = wrapper.Title;

            // load foregound color from settings
            lblTitle.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DynamicSettings.Settings.TextColor);

            // load the usercontrol into the mainwindow
            UCview = wrapper.UCview;

            // set mainwindow size according to usercontrols size
            UCview.Width = wrapper.Width;
            UCview.Height = wrapper.Height;
            // The window is 100 larger than the control in each direction to fit the header row; a
            // 400 x 300 control gives a 500 x 400 window.
            this.Height = wrapper.Height + 100;
            this.Width = wrapper.Width + 100;
            // The ContentControl's UCview binding resolves against the window itself.
            this.DataContext = this;
        }

        public List<UserControl> UCs { get; set; }

        /// <summary>
        /// Gets or sets the usercontrol.
        /// </summary>
        /// <value>The usercontrol.</value>
        public UserControl UCview
        {
            get => _UCview;
            set
            {
                _UCview = value;
                // This notification lets the ContentControl pick up a control that is swapped in
                // later.
                OnPropertyChanged(nameof(UCview));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Logs are flushed before the upload check, so they are written even when the user then
        /// cancels the close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // flush last logs, if debugging
            if (DynamicSettings.Settings.DebugMode)
                Logger.ForceFlush();
            
            // check if usercontrol is fileupload and still progressless
            if (UCview != null && UCview.GetType().Name == "FileUpload") 
            {
                // The upload control must contain a ProgressBar named "pgBar"; otherwise the cast
                // or the Value read throws. Convert.ToInt32 rounds the double to the nearest
                // integer, with halves going to the even one, so 98.5 becomes 98.
                int progress = Convert.ToInt32(((ProgressBar)UCview.FindName(name: "pgBar")).Value);
                
                // cancel the upload on right X
                if (FileUpload.IsCanceled)
                {
                    progress = 0;
                }
                
                // The prompt appears only for 1 to 98 after rounding. Zero counts as not started
                // or cancelled, and 99 or more counts as finished, so both close without asking.
                if (progress != 0 && progress < 99)
                {
                    if (MessageBox.Show(
                            messageBoxText: Zenvelia.Data.Language.Translations.mainFileUploadCancelTxt + " - " + progress.ToString(),
                            caption: Zenvelia.Data.Language.Translations.mainFileUploadCancelTit, button: MessageBoxButton.YesNo,
                            icon: MessageBoxImage.Exclamation) == MessageBoxResult.No)
                    {
                        // Cancel
                        e.Cancel = true;
                    }
                }
            } 
        }

        private void gridTop_MouseLeftButtonDown(Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Process.Start("https://vendor.example/outlook/");
        }

        [AttributeUsage(AttributeTargets.Method)]
        public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
        {
            public NotifyPropertyChangedInvocatorAttribute()
            {
            }

            public NotifyPropertyChangedInvocatorAttribute(string parameterName)
            {
                ParameterName = parameterName;
            }

            public string ParameterName { get; private set; }
        }
    }
}
