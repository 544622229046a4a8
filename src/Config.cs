/*
 * Loads and rewrites the key=value settings in a file named "Config" on a removable drive; the
 * class itself is the dictionary of settings. The constructor finds the first matching file, sets
 * ConfigFile and parses the file into entries. UpdateConfigFile finds the file again, writes a
 * "[Vendor]" header followed by every entry, and then hides the file again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

namespace SDRecovery
{
    public class Config : Dictionary<string, string>
    {
        /// <summary>
        /// Also used as the search pattern; it has no wildcard, so only files named exactly
        /// "Config" match.
        /// </summary>
        private const string ConfigFileName = "Config";
        public FileInfo ConfigFile { get; set; }
        public Config()
        {
            GetConfigFile();
        }
        /// <summary>
        /// Scans removable drives in DriveInfo order and stops at the first "Config" file found
        /// anywhere below a drive root, returning true only in that case. If nothing is found,
        /// ConfigFile is left pointing at a candidate path in the root of the last drive scanned.
        /// </summary>
        private bool GetConfigFile()
        {
            // iterate through each removable drive to find the idphoto config file
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Removable)
                {
                    try
                    {
                        ConfigFile = new FileInfo(Path.Combine(drive.Name, ConfigFileName));
                        var root = new DirectoryInfo(drive.Name);
                        // A recursive search can throw on a folder it cannot read; that ends the
                        // scan of this drive only, and the next drive is still tried.
                        foreach (var file in root.GetFiles(ConfigFileName, SearchOption.AllDirectories))
                        {
                            ConfigFile = file;
                            GetSettings();
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show("Error reading file: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    
                }
            }
            System.Windows.Forms.MessageBox.Show("Failed to find config file.\n\rPlease insert the SD card", "File not found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }
        private void GetSettings()
        {
            try
            {
                var sr = new StreamReader(ConfigFile.FullName);
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    // Any line that contains '[' anywhere is skipped, including a value line that
                    // happens to contain one.
                    if (!line.Contains('['))
                    {
                        try
                        {
                            // Limiting the split to 2 keeps '=' inside values: "APPSSID=a=b" gives
                            // key "APPSSID" and value "a=b". A line with no '=' gives one element,
                            // so split[1] throws and the inner catch ignores the line.
                            var split = line.Split(new[] {'='}, 2);
                            // Add also throws for a key that is already present. When
                            // UpdateConfigFile reads the file again, values already held in memory
                            // are kept and the file's values for those keys are ignored.
                            Add(split[0], split[1]);
                        }
                        catch
                        {
                            // ignore separators
                        }
                    }
                }
                sr.Close();
                sr.Dispose();
            }
            catch (Exception e)
            {

                System.Windows.Forms.MessageBox.Show("Error reading file: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns false without writing if no config file is found. The search also calls
        /// GetSettings, which adds any keys not yet in the dictionary.
        /// </summary>
        public bool UpdateConfigFile()
        {
            try
            {
                if (!GetConfigFile())
                {
                    return false;
                }
                // Hidden is cleared first because StreamWriter replaces the file, which Windows
                // refuses for an existing hidden file.
                ConfigFile.Attributes = FileAttributes.Archive;
                // The whole file is rewritten: all entries go under a single [Vendor] header, and
                // any other section headers are dropped.
                var sw = new StreamWriter(ConfigFile.FullName);
                sw.WriteLine("[Vendor]");
                foreach (var kvp in this)
                {
                    sw.WriteLine(kvp.Key + "=" + kvp.Value);
                }
                sw.Close();
                sw.Dispose();
                // Reset to hidden
                ConfigFile.Attributes = (FileAttributes.Hidden | FileAttributes.Archive);
                return true;
            }
            catch (Exception e)
            {

                System.Windows.Forms.MessageBox.Show("Error writing file: " + e.Message + "\n\rIf problems persist, close the tool,\n\rreinsert the card and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

        }
    }

}
