/*
 * Adds the add-in's buttons to the Outlook mail compose ribbon, on its own tab and inside the
 * built-in new-message tab, with both copies of each share button wired to the same handler. On
 * load it hands the shared NextObject to Forms.Wrapper, applies translated labels, pre-builds the
 * two share windows and loads the server logo. Each share click starts a background configuration
 * request, then either brings the open window forward or clears the share fields on No and opens a
 * fresh window. Settings opens a modal window without the shared object.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Microsoft.Office.Tools.Ribbon;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Drawing;

namespace Zenvelia
{
    public partial class MainRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// One instance is shared by Wrapper and every share window, so any field reset here is
        /// seen by those windows.
        /// </summary>
        public Data.NextObject No = new Data.NextObject();

        private System.ComponentModel.IContainer components;

        // Main Ribbon
        private void MainRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            // Captures the mail item held by ThisAddIn when the ribbon loads.
            No.CurrentMail = ThisAddIn.theCurrentMail;

            Forms.Wrapper.Init(No);

            btSettings.Label = Data.Language.Translations.btSettings;
            btShareFiles.Label = Data.Language.Translations.btShareFiles;
            btShareFilesMessage.Label = Data.Language.Translations.btShareFiles;
            btSharePublicFolder.Label = Data.Language.Translations.btSharePublicFolder;
            btSharePublicFolderMessage.Label = Data.Language.Translations.btSharePublicFolder;

            gpZenvelia.Label = Data.Language.Translations.gpZenvelia;
            gpSettings.Label = Data.Language.Translations.gpSettings;
            gpUpload.Label = Data.Language.Translations.gpUpload;

            // These windows are built but not shown, so IsLoaded stays false and the first click
            // replaces them.
            No.TempFileUpload = new Forms.MainWindow("FileUpload", No);
            No.TempShareFolder = new Forms.MainWindow("ShareFolder", No);

            // Appends the theming path to the configured Url, so a Url ending in a slash yields a
            // double slash.
            No.Logo = new BitmapImage(new Uri(string.Format("{0}{1}", Data.DynamicSettings.Settings.Url, "/index.php/apps/theming/logo")));
        }

        private void btSettings_Click(object sender, RibbonControlEventArgs e)
        {
            // Passes null because the settings window works from DynamicSettings rather than the
            // shared object.
            Forms.MainWindow mainWindow = new Forms.MainWindow("Settings", null);
            mainWindow.ShowDialog();
        }

        // Test connection
        private void TestConnection()
        {
            // Get Configuration
            Data.ZenveliaApiResult apiResult = new Data.ZenveliaApiResult(Data.DynamicSettings.Settings.Url, Data.DynamicSettings.Settings.Username, Data.DynamicSettings.Settings.Password);
            // Started without waiting, so the share window opens before the request finishes.
            Task.Run(() => apiResult.GetConfiguration());
        }

        private void btShareFiles_Click(object sender, RibbonControlEventArgs e)
        {
            TestConnection();

            // IsLoaded is true while the window is shown; activating it keeps its current state.
            if (No.TempFileUpload.IsLoaded)
            {
                No.TempFileUpload.Activate();
                return;
            }

            // Clears the previous share before the new window reads No; new DateTime() is
            // DateTime.MinValue.
            No.ShareUrl = "";
            No.Password = "";
            No.Files = null;
            No.ExpirationDate = new DateTime();
            No.TempFileUpload = new Forms.MainWindow("FileUpload", No);
            No.TempFileUpload.Show();
        }

        private void btSharePublicFolder_Click(object sender, RibbonControlEventArgs e)
        {
            TestConnection();

            if (No.TempShareFolder.IsLoaded)
            {
                No.TempShareFolder.Activate();
                return;
            }

            No.ShareUrl = "";
            No.Password = "";
            No.Files = null;
            No.ExpirationDate = new DateTime();
            No.TempShareFolder = new Forms.MainWindow("ShareFolder", No);
            No.TempShareFolder.Show();
        }

        public MainRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Releases the designer container only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainRibbon));
            this.tabZenvelia = this.Factory.CreateRibbonTab();
            this.gpUpload = this.Factory.CreateRibbonGroup();
            this.btShareFiles = this.Factory.CreateRibbonButton();
            this.btSharePublicFolder = this.Factory.CreateRibbonButton();
            this.gpSettings = this.Factory.CreateRibbonGroup();
            this.btSettings = this.Factory.CreateRibbonButton();
            this.tabMessage = this.Factory.CreateRibbonTab();
            this.gpZenvelia = this.Factory.CreateRibbonGroup();
            this.btShareFilesMessage = this.Factory.CreateRibbonButton();
            this.btSharePublicFolderMessage = this.Factory.CreateRibbonButton();
            this.tabZenvelia.SuspendLayout();
            this.gpUpload.SuspendLayout();
            this.gpSettings.SuspendLayout();
            this.tabMessage.SuspendLayout();
            this.gpZenvelia.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabZenvelia
            // 
            this.tabZenvelia.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tabZenvelia.Groups.Add(this.gpUpload);
            this.tabZenvelia.Groups.Add(this.gpSettings);
            this.tabZenvelia.Label = "Zenvelia";
            this.tabZenvelia.Name = "tabZenvelia";
            // 
            // gpUpload
            // 
            this.gpUpload.Items.Add(this.btShareFiles);
            this.gpUpload.Items.Add(this.btSharePublicFolder);
            this.gpUpload.Label = "Upload";
            this.gpUpload.Name = "gpUpload";
            // 
            // btShareFiles
            // 
            this.btShareFiles.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btShareFiles.Image = ((System.Drawing.Image)(resources.GetObject("btShareFiles.Image")));
            this.btShareFiles.Label = "Share Files";
            this.btShareFiles.Name = "btShareFiles";
            this.btShareFiles.ShowImage = true;
            this.btShareFiles.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(btShareFiles_Click);
            // 
            // btSharePublicFolder
            // 
            this.btSharePublicFolder.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btSharePublicFolder.Image = ((System.Drawing.Image)(resources.GetObject("btSharePublicFolder.Image")));
            this.btSharePublicFolder.Label = "Share Public Folder";
            this.btSharePublicFolder.Name = "btSharePublicFolder";
            this.btSharePublicFolder.ShowImage = true;
            this.btSharePublicFolder.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(btSharePublicFolder_Click);
            // 
            // gpSettings
            // 
            this.gpSettings.Items.Add(this.btSettings);
            this.gpSettings.Label = "Settings";
            this.gpSettings.Name = "gpSettings";
            // 
            // btSettings
            // 
            this.btSettings.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btSettings.Image = ((System.Drawing.Image)(resources.GetObject("btSettings.Image")));
            this.btSettings.Label = "Settings";
            this.btSettings.Name = "btSettings";
            this.btSettings.ShowImage = true;
            this.btSettings.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(btSettings_Click);
            // 
            // tabMessage
            // 
            this.tabMessage.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tabMessage.ControlId.OfficeId = "TabNewMailMessage";
            this.tabMessage.Groups.Add(this.gpZenvelia);
            this.tabMessage.Label = "TabNewMailMessage";
            this.tabMessage.Name = "tabMessage";
            // 
            // gpZenvelia
            // 
            this.gpZenvelia.Items.Add(this.btShareFilesMessage);
            this.gpZenvelia.Items.Add(this.btSharePublicFolderMessage);
            this.gpZenvelia.Label = "Zenvelia";
            this.gpZenvelia.Name = "gpZenvelia";
            // 
            // btShareFilesMessage
            // 
            this.btShareFilesMessage.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btShareFilesMessage.Image = ((System.Drawing.Image)(resources.GetObject("btShareFilesMessage.Image")));
            this.btShareFilesMessage.Label = "Share Files";
            this.btShareFilesMessage.Name = "btShareFilesMessage";
            this.btShareFilesMessage.ShowImage = true;
            this.btShareFilesMessage.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btShareFiles_Click);
            // 
            // btSharePublicFolderMessage
            // 
            this.btSharePublicFolderMessage.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btSharePublicFolderMessage.Image = ((System.Drawing.Image)(resources.GetObject("btSharePublicFolderMessage.Image")));
            this.btSharePublicFolderMessage.Label = "Share Public Folder";
            this.btSharePublicFolderMessage.Name = "btSharePublicFolderMessage";
            this.btSharePublicFolderMessage.ShowImage = true;
            this.btSharePublicFolderMessage.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btSharePublicFolder_Click);
            this.Name = "MainRibbon";
            this.RibbonType = "Microsoft.Outlook.Mail.Compose";
            this.Tabs.Add(this.tabZenvelia);
            this.Tabs.Add(this.tabMessage);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.MainRibbon_Load);
            this.tabZenvelia.ResumeLayout(false);
            this.tabZenvelia.PerformLayout();
            this.gpUpload.ResumeLayout(false);
            this.gpUpload.PerformLayout();
            this.gpSettings.ResumeLayout(false);
            this.gpSettings.PerformLayout();
            this.tabMessage.ResumeLayout(false);
            this.tabMessage.PerformLayout();
            this.gpZenvelia.ResumeLayout(false);
            this.gpZenvelia.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Created in InitializeComponent; the message tab buttons reuse the upload handlers.
        /// </summary>
        internal RibbonTab tabZenvelia;
        internal RibbonGroup gpUpload;
        internal RibbonTab tabMessage;
        internal RibbonGroup gpZenvelia;
        internal RibbonGroup gpSettings;
        internal RibbonButton btShareFiles;
        internal RibbonButton btSharePublicFolder;
        internal RibbonButton btSettings;
        internal RibbonButton btShareFilesMessage;
        internal RibbonButton btSharePublicFolderMessage;
    }
}
