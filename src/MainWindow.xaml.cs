/*
 * Main window that lets the user set the IDPhoto number stored in the card's config file, open the
 * restore form, or exit. The config field is built when the window is created, so the card is
 * searched and read at startup.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Resources;
using Microsoft.Win32;
using System.Diagnostics;



namespace SDRecovery
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
        public string titleBar { get; set; }
		public MainWindow()
		{
            titleBar = "SDRecovery Tool " + FileVersionInfo.GetVersionInfo(Path.GetFullPath(Process.GetCurrentProcess().MainModule.FileName)).ProductVersion;
            InitializeComponent();
            // Setting the DataContext to the window itself lets the XAML bind to titleBar.
            this.DataContext = this;
		}
        /// <summary>
        /// Field initializers run before the constructor body, so Config's search and any "not
        /// found" box appear before InitializeComponent.
        /// </summary>
        Config config = new Config();
        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txIDPhoto.Text))
            {
                System.Windows.Forms.MessageBox.Show("You must enter a value");
                return;
            }
            try
            {
                // The same fixed network key is written on every change, replacing whatever value
                // the card held.
                config["APPNETWORKKEY"] = "NETWORK_KEY_PLACEHOLDER"; //Backup Key
                config["APPSSID"] = ("idPhoto_" + txIDPhoto.Text);
                // UpdateConfigFile finds the card again, so a card inserted after startup can
                // still be written. It reports its own errors and returns false.
                if (config.UpdateConfigFile())
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Successfully updated idPhoto to idPhoto_{0}", txIDPhoto.Text));
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("An error was encountered when editing the value!","ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(1);
        }

        private void btnRepair_Click(object sender, RoutedEventArgs e)
        {
            // The form is built only to count removable drives; its constructor has already listed
            // them once.
            BackupForm wForm = new BackupForm();
            if (wForm.GetDrives().Count <= 0)
            {
                System.Windows.Forms.MessageBox.Show("No removable drives found - please insert your IDW500 SD Card.", "Info",MessageBoxButtons.OK,MessageBoxIcon.Information);
            }
            else
            {
                wForm.ShowDialog();
            }

        }


       
      
    }
}
