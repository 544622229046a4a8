/*
 * Restores a removable SD card to a default layout for a chosen W version. The constructor fills
 * the drive list with the removable drives. The restore handler then works in this order: it
 * checks the drive and version selections, quick-formats the drive as FAT32 through cmd, recreates
 * a fixed set of folders, copies the bundled resource tree for that version onto the card, and
 * finally hides some folders and files. If FormatDrive returns false, nothing is written to the
 * card. MainWindow also calls GetDrives to decide whether to show this form. Failures are shown in
 * message boxes instead of being thrown to callers.
 */
using Microsoft.Win32;
using SDRecovery.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using SDRecovery;
using MessageBox = System.Windows.Forms.MessageBox;


namespace SDRecovery
{
    /// <summary>
    /// Interaction logic for BackupForm.xaml
    /// </summary>
    public partial class BackupForm : Window
    {
        /// <summary>
        /// Window caption that holds the product version of the running executable; it is set in
        /// the constructor before InitializeComponent runs.
        /// </summary>
        public string titleBar { get; set; }
        public BackupForm()
        {
            // The version comes from the executable's own file version resource, so the caption
            // follows the build's ProductVersion.
            titleBar = "SDRecovery Tool " + FileVersionInfo.GetVersionInfo(Path.GetFullPath(Process.GetCurrentProcess().MainModule.FileName)).ProductVersion;
            // Drives are listed before InitializeComponent but assigned to driveList only
            // afterwards, because controls named in XAML are null until InitializeComponent has
            // run.
            List<DriveName> Drives = GetDrives();
            InitializeComponent();
            driveList.ItemsSource = Drives;
            driveList.Items.Refresh();
        }

        /// <summary>
        /// Quick-formats drive letter drive as FAT32 with allocation unit size aSize (for example
        /// "32K") and returns whether it succeeded. Every failure path shows an error box and
        /// returns false, so the caller skips the copy.
        /// </summary>
        public Boolean FormatDrive(String drive,String aSize)
        {
            try
            {
                // Only a single letter such as "E" is accepted; "E:", "" or null is rejected here
                // before anything is added to the cmd argument string.
                if (drive == null || drive.Length != 1 || !char.IsLetter(drive[0]))
                {
                    MessageBox.Show("Error formatting drive " + drive + ":. Recovery will not continue.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // For drive "E" and aSize "32K" this builds "/C Format E: /FS:FAT32 /Q /a:32K"; /C
                // makes cmd exit when the command ends, which lets WaitForExit return.
                String strCmdText = "/C Format " + drive + ": /FS:FAT32 /Q /a:"+aSize;
                var proc = new ProcessStartInfo();
                proc.FileName = Environment.ExpandEnvironmentVariables("%SystemRoot%") + @"\System32\cmd.exe";
                proc.Arguments = strCmdText;
                // The runas verb asks Windows to start cmd elevated, since formatting a volume
                // needs administrator rights.
                proc.Verb = "runas";
                Process process = new Process { StartInfo = proc };
                process.Start();
                // This blocks the UI thread until the format finishes; ExitCode can only be read
                // after the process has exited.
                process.WaitForExit();
                // Any nonzero exit code from cmd counts as a failed format.
                if(process.ExitCode != 0)
                {
                    MessageBox.Show("Error formatting drive " + drive + ":. Recovery will not continue.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }
            catch(Exception ex)
            {
                MessageBox.Show("Error formatting drive " + drive + ": : " + ex.Message + "\r\n Recovery will not continue.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns a new list of the root names of removable drives, such as "E:\". If enumeration
        /// throws, it shows the error and returns whatever was collected so far. The result may be
        /// empty but is never null.
        /// </summary>
        public List<DriveName> GetDrives()
        {
            List<DriveName> drvList = new List<DriveName>();
            try
            {
                
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.DriveType == DriveType.Removable)
                    {
                       drvList.Add(new DriveName { Name = drive.Name });
                    }
                }
                return drvList;
            }
            catch (Exception x)
            {
                MessageBox.Show("Error enumerating drives: " + x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return drvList;
            }
        }


        /// <summary>
        /// Validates the selections, then formats, fills and hides items on the card for the chosen
        /// version. The three version cases differ only in resource folder and message text, so any
        /// change to one branch must be repeated in the other two.
        /// </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                String wSource = "";
                // driveList.Text is a root name such as "E:\". It is compared with the root of the
                // system directory (for example "C:\") so the system drive is refused even though
                // only removable drives are listed.
                if (driveList.SelectedIndex == -1 || driveList.Text == Path.GetPathRoot(Environment.SystemDirectory))
                {
                    MessageBox.Show("Invalid selection. Please select a different drive. DO NOT select your system drive."
                        , "Invalid Drive Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (wVersionList.SelectedIndex == -1)
                {
                    MessageBox.Show("Invalid selection. Please select a W Version."
                        , "Invalid W Version Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Splitting "E:\" on ':' gives "E" and "\"; element 0 is the bare letter that
                // FormatDrive expects, and it is also the prefix of every target path below.
                String[] wOutDestinations = driveList.Text.Split(':');
                // The string form of SelectedValue picks the case below; any value other than the
                // three known names falls to default.
                String wVersion = wVersionList.SelectedValue.ToString();

                FileInfo[] files;

                switch (wVersion)
                {
                    case "W-02":
                        // The source is resolved against the current working directory, not the
                        // executable's folder, so starting the tool from another directory changes
                        // where resources are read from.
                        wSource = Environment.CurrentDirectory + "\\Resources\\W-02";
                        // The format must succeed first; if it fails, this case writes nothing and
                        // falls through to break.
                        if (FormatDrive(wOutDestinations[0], "32K"))
                        {
                            // These folders are created whether or not the resource tree contains
                            // them; CreateDirectory does nothing for a folder that already exists.
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\DCIM");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MISC");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MP_ROOT");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MP_ROOT\\101ANV01");


                            DirectoryInfo info = new DirectoryInfo(wSource);
                            // Collects every file under the version's resource folder, at any
                            // depth.
                            files = info.GetFiles("*", SearchOption.AllDirectories);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo file = files[i];
                                // Removing the source prefix from the file's folder gives its
                                // relative path. For example, source "...\Resources\W-02" and
                                // folder "...\Resources\W-02\MISC" give "\MISC", which becomes
                                // "E:\MISC".
                                if (!Directory.Exists(wOutDestinations[0] + ":" + file.DirectoryName.Substring(wSource.Length)))
                                {
                                    Directory.CreateDirectory(wOutDestinations[0] + ":" + file.DirectoryName.Substring(wSource.Length));
                                }
                                // File.Copy without the overwrite flag throws if the target
                                // exists; the outer catch then reports it and the remaining files
                                // are not copied.
                                File.Copy(file.FullName, wOutDestinations[0] + ":" + file.FullName.Substring(wSource.Length));
                            }



                            DirectoryInfo root = new DirectoryInfo(wOutDestinations[0] + ":\\");
                            // Lists every folder on the card after copying, including the fixed
                            // ones created above. Files that sit directly in the card's root are
                            // not examined by the loop below.
                            DirectoryInfo[] dirs = root.GetDirectories("*", SearchOption.AllDirectories);

                            for (int i = 0; i < dirs.Length; i++)
                            {
                                DirectoryInfo folder = dirs[i];
                                // This is a substring match on the folder name. Assigning Hidden
                                // replaces the folder's other attributes instead of adding to
                                // them.
                                if (folder.Name.Contains("GUPIXINF"))
                                {
                                    folder.Attributes = FileAttributes.Hidden;
                                }

                                if (folder.Name.Contains("SD_WLAN"))
                                {
                                    folder.Attributes = FileAttributes.Hidden;
                                }

                                // Because each folder is searched recursively, a nested file is
                                // visited once for each folder above it; setting the same
                                // attributes again changes nothing.
                                files = folder.GetFiles("*", SearchOption.AllDirectories);
                                for (int j = 0; j < files.Length; j++)
                                {
                                    FileInfo _file = files[j];
                                    if (_file.Name.Contains("CONFIG"))
                                    {
                                        // Any file whose name contains "CONFIG" gets Hidden plus
                                        // Archive, the same attributes Config.UpdateConfigFile
                                        // restores after it rewrites the config file.
                                        _file.Attributes = (FileAttributes.Hidden | FileAttributes.Archive);
                                    }
                                }
                            }
                            // MainWindow's change button rewrites the APPSSID entry that carries
                            // this number.
                            MessageBox.Show("W-02 SD Card restored to default. " + 
                                            "Remember to set your IDPhoto number again."
                                            ,"Information",MessageBoxButtons.OK,MessageBoxIcon.Information);
                        }
                        break;
                    // Same steps as W-02, using the W-03 resource folder.
                    case "W-03":
                        wSource = Environment.CurrentDirectory + "\\Resources\\W-03";
                        if (FormatDrive(wOutDestinations[0], "32K"))
                        {
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\DCIM");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MISC");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MP_ROOT");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MP_ROOT\\101ANV01");


                            DirectoryInfo info = new DirectoryInfo(wSource);
                            files = info.GetFiles("*", SearchOption.AllDirectories);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo file = files[i];
                                if (!Directory.Exists(wOutDestinations[0] + ":" + file.DirectoryName.Substring(wSource.Length)))
                                {
                                    Directory.CreateDirectory(wOutDestinations[0] + ":" + file.DirectoryName.Substring(wSource.Length));
                                }
                                File.Copy(file.FullName, wOutDestinations[0] + ":" + file.FullName.Substring(wSource.Length));
                            }



                            DirectoryInfo root = new DirectoryInfo(wOutDestinations[0] + ":\\");
                            DirectoryInfo[] dirs = root.GetDirectories("*", SearchOption.AllDirectories);

                            for (int i = 0; i < dirs.Length; i++)
                            {
                                DirectoryInfo folder = dirs[i];
                                if (folder.Name.Contains("GUPIXINF"))
                                {
                                    folder.Attributes = FileAttributes.Hidden;
                                }

                                if (folder.Name.Contains("SD_WLAN"))
                                {
                                    folder.Attributes = FileAttributes.Hidden;
                                }

                                files = folder.GetFiles("*", SearchOption.AllDirectories);
                                for (int j = 0; j < files.Length; j++)
                                {
                                    FileInfo _file = files[j];
                                    if (_file.Name.Contains("CONFIG"))
                                    {
                                        _file.Attributes = (FileAttributes.Hidden | FileAttributes.Archive);
                                    }
                                }
                            }
                            MessageBox.Show("W-03 SD Card restored to default. " +
                                            "Remember to set your IDPhoto number again."
                                            , "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                    // Same steps as W-02, using the W-04 resource folder.
                    case "W-04":
                        wSource = Environment.CurrentDirectory + "\\Resources\\W-04";
                        if (FormatDrive(wOutDestinations[0], "32K"))
                        {
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\DCIM");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MISC");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MP_ROOT");
                            Directory.CreateDirectory(wOutDestinations[0] + ":\\MP_ROOT\\101ANV01");


                            DirectoryInfo info = new DirectoryInfo(wSource);
                            files = info.GetFiles("*", SearchOption.AllDirectories);
                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo file = files[i];
                                if (!Directory.Exists(wOutDestinations[0] + ":" + file.DirectoryName.Substring(wSource.Length)))
                                {
                                    Directory.CreateDirectory(wOutDestinations[0] + ":" + file.DirectoryName.Substring(wSource.Length));
                                }
                                File.Copy(file.FullName, wOutDestinations[0] + ":" + file.FullName.Substring(wSource.Length));
                            }



                            DirectoryInfo root = new DirectoryInfo(wOutDestinations[0] + ":\\");
                            DirectoryInfo[] dirs = root.GetDirectories("*", SearchOption.AllDirectories);

                            for (int i = 0; i < dirs.Length; i++)
                            {
                                DirectoryInfo folder = dirs[i];
                                if (folder.Name.Contains("GUPIXINF"))
                                {
                                    folder.Attributes = FileAttributes.Hidden;
                                }

                                if (folder.Name.Contains("SD_WLAN"))
                                {
                                    folder.Attributes = FileAttributes.Hidden;
                                }

                                files = folder.GetFiles("*", SearchOption.AllDirectories);
                                for (int j = 0; j < files.Length; j++)
                                {
                                    FileInfo _file = files[j];
                                    if (_file.Name.Contains("CONFIG"))
                                    {
                                        _file.Attributes = (FileAttributes.Hidden | FileAttributes.Archive);
                                    }
                                }
                            }
                            MessageBox.Show("W-04 SD Card restored to default. " +
                                            "Remember to set your IDPhoto number again."
                                            , "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                    default:
                        MessageBox.Show("Invalid selection. Please select a different W Version."
                        , "Invalid W Version Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Returning here skips Close, so the window stays open for another choice.
                        return;
                }
               
                // Reached after any of the three cases, whether or not the format succeeded; only
                // validation failures and exceptions keep the window open.
                Close();
            }
            catch(Exception x)
            {
                // Exceptions from copying or setting attributes land here, so the card may be left
                // partly restored; the window stays open.
                MessageBox.Show("Error restoring drive: " + x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Item type for the drive list; Name holds a drive root such as "E:\", which the restore
        /// handler reads back through driveList.Text.
        /// </summary>
        public class DriveName
        {
            public String Name { get; set; }
        }

    }

    


}
