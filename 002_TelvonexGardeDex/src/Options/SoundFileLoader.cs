/*
 * Keeps one static ringtone path shared by all callers, seeded from the config store when the
 * class is first used. Load lets the user pick a file and stores it; SetDefault stores the
 * "default" marker instead. GetFilePath returns the stored path only while that file exists,
 * otherwise the marker.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Telvonex.GardeDex.Properties;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Options
{
    public class SoundFileLoader
    {
        private static string filepath = GardeDexDefinition.ConfigStore.GetRingtonePath();

        [Localizable(false)]
        public static string DefaultPath
        {
            get { return "default"; }
        }

        public static void Load()
        {
            OpenFileDialog();
        }

        public static string GetFilePath()
        {
            if (!DoesFileExist(filepath))
                return DefaultPath;

            return filepath;
        }

        /// <summary>
        /// Besides testing, an existing path overwrites the stored ringtone path, so any found file
        /// changes what GetFilePath returns.
        /// </summary>
        public static bool DoesFileExist(string path)
        {
            if (File.Exists(path))
            {
                filepath = path;
                return true;
            }

            return false;
        }

        public static void SetDefault()
        {
            filepath = DefaultPath;
        }

        [Localizable(false)]
        private static void OpenFileDialog()
        {
            Tracker.Instance.TrackEvent("User Changed Default Ringtone");

            // The marker is not a real file, so the dialog starts in the user's Music folder;
            // otherwise it opens in the current file's folder.
            var folder = filepath == DefaultPath
                ? new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic))
                : new FileInfo(filepath).Directory;

            using OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = folder.FullName,
                Filter = Resources.FileFilterWav,
                FilterIndex = 0,
                RestoreDirectory = true,
            };

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Opening and at once closing the chosen file makes an unopenable file throw here,
                // before it is stored.
                openFileDialog.OpenFile().Dispose();
                filepath = openFileDialog.FileName;
            }
        }
    }
}
