using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// This class archives files from the provided working directory
    /// into a subdirectory. The list of files that will be moved is
    /// determined by keys in the application config. Some keys lead
    /// to special archive paths for specific file lists.
    /// </summary>
    public static class FileArchive
    {
        // Special keys for File Archiving
        private const string ReportArchive = "ReportArchive";
        /// <summary>
        /// An app setting whose value is one of these marks its key as a file name to archive.
        /// </summary>
        private const string SilentArchive = "SilentArchive";

        /// <summary>
        /// Archive files with the provided archive path.
        /// </summary>
        /// <param name="archiveFilePath">where to archive the files from</param>
        /// <param name="archiveFolder">folder to archive</param>
        /// <param name="reportArchive">report archive</param>
        public static void ArchiveFiles(string archiveFilePath, ref string archiveFolder, ref List<string> reportArchive)
        {
            // The names of silently archived files are collected here and then dropped.
            var dummySilentArchive = new List<string>();
            ArchiveFiles(archiveFilePath, ref archiveFolder, ref reportArchive, ref dummySilentArchive);
        }

        /// <summary>
        /// Archive files with the provided archive path.
        /// </summary>
        /// <param name="archiveFilePath">where to archive the files from</param>
        /// <param name="archiveFolder">folder to archive</param>
        /// <param name="reportArchive">report archive</param>
        /// <param name="silentArchive">silent archive</param>
        public static void ArchiveFiles(string archiveFilePath, ref string archiveFolder, ref List<string> reportArchive, ref List<string> silentArchive)
        {
            // The folder is created only when the first listed file is found, so no folder is made
            // if none exists. Any error, including an unreadable config, is swallowed, and files
            // already moved stay moved.
            try
            {
                //open the config
                var configurationManager = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Each setting key is a file name relative to archiveFilePath.
                var appSetting = (AppSettingsSection)configurationManager.GetSection("appSettings");
                var fullArchiveFilePath = string.Empty;
                //get the files to archive from the config by reading the app settings
                if (appSetting.Settings.Count != 0)
                {
                    foreach (var archiveFileName in appSetting.Settings.AllKeys)
                    {
                        if (appSetting.Settings[archiveFileName].Value != ReportArchive && appSetting.Settings[archiveFileName].Value != SilentArchive) continue;
                        //get the full path of the file to archive
                        fullArchiveFilePath = Path.Combine(archiveFilePath, archiveFileName);
                        //create the archive folder
                        if (!File.Exists(fullArchiveFilePath)) continue;
                        // A folder passed in by the caller is reused, and a newly created one is
                        // returned through archiveFolder.
                        if (string.IsNullOrEmpty(archiveFolder))
                        {
                            // If no folder can be created, the method stops and later files stay
                            // in place.
                            if (!CreateArchiveFolder(archiveFilePath, ref archiveFolder)) return;
                        }
                        //move the files; a locked file is skipped and the others are still archived
                        try
                        {
                            // Directory.Move moves files as well. Only an IOException skips a
                            // single file; any other exception ends the loop.
                            Directory.Move(fullArchiveFilePath, Path.Combine(archiveFolder, Path.GetFileName(fullArchiveFilePath)));
                        }
                        catch (IOException)
                        {
                            continue;
                        }
                        //set the archive paths used to remove the files or copy to outputs
                        if (appSetting.Settings[archiveFileName].Value == SilentArchive)
                        {
                            // A name is recorded only after its move has succeeded.
                            silentArchive.Add(archiveFileName);
                        }
                        else if (appSetting.Settings[archiveFileName].Value == ReportArchive)
                        {
                            reportArchive.Add(archiveFileName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing, likely the application settings could not be read
            }
        }


        /// <summary>
        /// Archive Workflow Scripts
        /// </summary>
        /// <param name="oldWorkflows">scripts to archive</param>
        /// <param name="archivePath">path to archive</param>
        /// <param name="archiveFolder">folder to archive</param>
        /// <returns>bool indicating success</returns>
        public static bool ArchiveWorkflowScripts(List<KeyValuePair<string, string>> oldWorkflows, string archivePath, ref string archiveFolder)
        {
            //create the archive folder
            if (string.IsNullOrEmpty(archiveFolder) && !CreateArchiveFolder(archivePath, ref archiveFolder))
            {
                return false;
            }

            //cycle through each workflow to move
            try
            {
                // Each Key is a full source path and Values are unused. The first failed move
                // returns false, and earlier moves are kept.
                foreach (var workflowItem in oldWorkflows)
                {
                    Directory.Move(workflowItem.Key, Path.Combine(archiveFolder, Path.GetFileName(workflowItem.Key)));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Create an archive folder
        /// </summary>
        /// <param name="archivePath">path to folder</param>
        /// <param name="archiveFolder">folder name to create</param>
        /// <returns>bool indicating success</returns>
        private static bool CreateArchiveFolder(string archivePath, ref string archiveFolder)
        {
            // The name is "WorkflowArchive_" plus the timestamp. If that exists, "(2)" to "(9)"
            // are tried. When false is returned, archiveFolder may still hold the last name tried.
            archiveFolder = string.Empty;
            var folderName = "WorkflowArchive_";
            try
            {
                //create the archive folder
                int versionNum = 1;
                var timestamp = DateTime.Now.ToString(IxmelorResource.TimestampFormat);
                archiveFolder = Path.Combine(archivePath, folderName + timestamp);
                // versionNum is increased before the comparison, so the first suffix is "(2)". For
                // example, if the plain name and "(2)" exist, "(3)" is created. If all nine exist,
                // false is returned.
                var origArchiveFolder = archiveFolder;
                //Account for multiple archives on the same day
                while (Directory.Exists(archiveFolder) && ++versionNum < 10)
                {
                    archiveFolder = origArchiveFolder + "(" + versionNum + ")";
                }
                if (Directory.Exists(archiveFolder)) return false;
                Directory.CreateDirectory(archiveFolder);
                UtilitiesHelper.AddUserDirectoryReadWriteAccess(archiveFolder);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
