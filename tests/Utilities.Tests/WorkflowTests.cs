/*
 * Checks the tab-delimited column writer and its failure messages, round trips through the
 * encryption helpers, archiving of result files and old workflow scripts, and reading the NA
 * version from a workflow script. The archive test adds entries to the test executable's app
 * settings, saves them, and removes them again in a finally block. Those entries map file names to
 * archive categories.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using Xunit;
using Zensaro.WorkflowFramework;

namespace Utilities.Tests
{
    public class WorkflowTests
    {
        [Fact]
        public void DelimitedFileIsWrittenFromColumns()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = Path.Combine(folder.Path, "table.txt");
                DelimitedFileWriter writer = new DelimitedFileWriter(file);
                // Columns are given as name and values pairs. The writer emits a header row of
                // names, then one row per value index.
                Assert.True(writer.Write(new List<KeyValuePair<string, IList<string>>>
                {
                    new KeyValuePair<string, IList<string>>("Name", new List<string> { "a", "b" }),
                    new KeyValuePair<string, IList<string>>("Value", new List<string> { "1", "" })
                }));

                // Cells are tab-separated, an empty value is written as a single space, and the
                // file ends with an extra blank line. Line endings are normalised first, so the
                // check holds under either newline convention.
                Assert.Equal("Name\tValue\na\t1\nb\t \n\n", File.ReadAllText(file).Replace("\r\n", "\n"));
            }
        }

        [Fact]
        public void DelimitedFileFailuresGiveTheirMessages()
        {
            using (TempFolder folder = new TempFolder())
            {
                // With no file name, Write returns false and leaves the reason in Message instead
                // of throwing.
                DelimitedFileWriter writer = new DelimitedFileWriter();
                Assert.False(writer.Write(new List<KeyValuePair<string, IList<string>>>()));
                Assert.Equal(MessageResource.DelimitedNoFileName, writer.Message);

                string missingFolder = Path.Combine(folder.Path, "missing");
                writer = new DelimitedFileWriter(Path.Combine(missingFolder, "table.txt"));
                Assert.False(writer.Write(new List<KeyValuePair<string, IList<string>>>()));
                // A path in a missing folder is reported as having no write access to that folder.
                Assert.Equal(string.Format("There is no write access to the folder {0}.", missingFolder), writer.Message);

                writer = new DelimitedFileWriter(Path.Combine(folder.Path, "table.txt"));
                // An empty column list with a valid path still fails, with the general write
                // error.
                Assert.False(writer.Write(new List<KeyValuePair<string, IList<string>>>()));
                Assert.Equal(MessageResource.DelimitedWriteError, writer.Message);
            }
        }

        [Fact]
        public void TextAndBytesRoundTripThroughEncryption()
        {
            // Without a key argument a default key is used, and a different key gives different
            // ciphertext for the same text.
            string encrypted = Encryption.Encrypt("genome data");
            Assert.NotEqual("genome data", encrypted);
            Assert.Equal("genome data", Encryption.Decrypt(encrypted));
            Assert.Equal("genome data", Encryption.Decrypt(Encryption.Encrypt("genome data", "other key"), "other key"));
            Assert.NotEqual(encrypted, Encryption.Encrypt("genome data", "other key"));

            byte[] bytes = { 1, 2, 3, 4, 5 };
            // The byte overloads also round-trip, and the MD5 digest is 16 bytes, as that
            // algorithm always produces.
            Assert.Equal(bytes, Encryption.Decrypt(Encryption.Encrypt(bytes)));
            Assert.Equal(16, Encryption.MakeMD5(bytes).Length);
        }

        [Fact]
        public void ResultFilesNamedInTheSettingsAreArchived()
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            configuration.AppSettings.Settings.Add("report.txt", "ReportArchive");
            configuration.AppSettings.Settings.Add("silent.log", "SilentArchive");
            configuration.AppSettings.Settings.Add("kept.txt", "Other");
            configuration.Save();
            try
            {
                using (TempFolder folder = new TempFolder())
                {
                    folder.Write("report.txt", "r");
                    folder.Write("silent.log", "s");
                    folder.Write("kept.txt", "k");
                    string archiveFolder = null;
                    List<string> reportArchive = new List<string>();
                    List<string> silentArchive = new List<string>();

                    // A null archive folder makes the call create one, named with the
                    // WorkflowArchive_ prefix, and return it. Files mapped to ReportArchive and
                    // SilentArchive go into their own lists and into the archive folder. The file
                    // mapped to Other stays where it is.
                    FileArchive.ArchiveFiles(folder.Path, ref archiveFolder, ref reportArchive, ref silentArchive);

                    Assert.StartsWith("WorkflowArchive_", Path.GetFileName(archiveFolder));
                    Assert.Equal(new[] { "report.txt" }, reportArchive);
                    Assert.Equal(new[] { "silent.log" }, silentArchive);
                    Assert.True(File.Exists(Path.Combine(archiveFolder, "report.txt")));
                    Assert.True(File.Exists(Path.Combine(archiveFolder, "silent.log")));
                    Assert.True(File.Exists(Path.Combine(folder.Path, "kept.txt")));

                    folder.Write("report.txt", "r2");
                    string firstArchive = archiveFolder;
                    archiveFolder = null;
                    reportArchive = new List<string>();
                    // The overload without a silent list also works. With the folder reset to
                    // null, the second call creates a new archive folder instead of reusing the
                    // first.
                    FileArchive.ArchiveFiles(folder.Path, ref archiveFolder, ref reportArchive);
                    Assert.NotEqual(firstArchive, archiveFolder);
                    Assert.Equal(new[] { "report.txt" }, reportArchive);
                }
            }
            finally
            {
                configuration.AppSettings.Settings.Remove("report.txt");
                configuration.AppSettings.Settings.Remove("silent.log");
                configuration.AppSettings.Settings.Remove("kept.txt");
                configuration.Save();
            }
        }

        [Fact]
        public void OldWorkflowScriptsAreArchived()
        {
            using (TempFolder folder = new TempFolder())
            {
                string script = folder.Write("old.wfs", "w");
                string archiveFolder = string.Empty;

                // The script is moved, not copied: it is gone from its place and present in the
                // returned archive folder.
                Assert.True(FileArchive.ArchiveWorkflowScripts(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(script, "old") }, folder.Path, ref archiveFolder));
                Assert.False(File.Exists(script));
                Assert.True(File.Exists(Path.Combine(archiveFolder, "old.wfs")));

                // Archiving a script that no longer exists returns false.
                Assert.False(FileArchive.ArchiveWorkflowScripts(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(script, "old") }, folder.Path, ref archiveFolder));
            }
        }

        [Fact]
        public void NAVersionIsReadFromTheWorkflowScript()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The script is a database with an Information table of key and value rows.
                // GetNAVersion returns the value stored under NAVersion.
                string script = AnnotationFileReaderTests.CreateDatabase(folder.Path, "workflow.wfs",
                    "create table Information (Key text, Value text)",
                    "insert into Information values ('SchemaVersion', '1.4'), ('NAVersion', 'na36')");
                Assert.Equal("na36", UtilitiesHelper.GetNAVersion(script));

                // A missing script makes GetNAVersion throw, with a non-empty message.
                Exception ex = Assert.Throws<Exception>(() => UtilitiesHelper.GetNAVersion(Path.Combine(folder.Path, "missing.wfs")));
                Assert.NotEmpty(ex.Message);
            }
        }
    }
}
