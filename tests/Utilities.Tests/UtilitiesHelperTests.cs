/*
 * Checks the static helpers for schema version comparison, numeric string checks, wide-character
 * detection, file name length limits, the number culture, and file and folder access probes. The
 * culture test changes the current thread's cultures and restores them in a finally block, so
 * later tests on the thread are unaffected. The access tests run inside a temporary folder and
 * check that the probes leave no files behind.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;
using Zensaro.WorkflowFramework;

namespace Utilities.Tests
{
    public class UtilitiesHelperTests
    {
        [Fact]
        public void SchemaVersionsCompare()
        {
            // By default only the part before the dot decides the result. 2.1 against 2.9 is
            // Supported, 3.0 against 2.9 is Older, and 1.9 against 2.0 is Newer.
            Assert.Equal(UtilitiesHelper.VersionStatus.Supported, UtilitiesHelper.CompareSchemaVersion("2.1", "2.9"));
            Assert.Equal(UtilitiesHelper.VersionStatus.Older, UtilitiesHelper.CompareSchemaVersion("3.0", "2.9"));
            Assert.Equal(UtilitiesHelper.VersionStatus.Newer, UtilitiesHelper.CompareSchemaVersion("1.9", "2.0"));
            // A non-numeric or empty version gives Invalid in either position.
            Assert.Equal(UtilitiesHelper.VersionStatus.Invalid, UtilitiesHelper.CompareSchemaVersion("two", "2.0"));
            Assert.Equal(UtilitiesHelper.VersionStatus.Invalid, UtilitiesHelper.CompareSchemaVersion("2.0", ""));

            // With false the minor part also counts. Equal versions give Supported, 2.2 against
            // 2.1 gives Older, and 2.1 against 2.9 gives Newer.
            Assert.Equal(UtilitiesHelper.VersionStatus.Supported, UtilitiesHelper.CompareSchemaVersion("2.1", "2.1", false));
            Assert.Equal(UtilitiesHelper.VersionStatus.Older, UtilitiesHelper.CompareSchemaVersion("2.2", "2.1", false));
            Assert.Equal(UtilitiesHelper.VersionStatus.Newer, UtilitiesHelper.CompareSchemaVersion("2.1", "2.9", false));
        }

        [Fact]
        public void NumbersWideCharactersAndFileNameLengthsAreChecked()
        {
            // A leading sign and a leading dot are allowed; a second dot or a letter is not.
            Assert.True(UtilitiesHelper.NumberIsValid("-12"));
            Assert.True(UtilitiesHelper.NumberIsValid("+.5"));
            Assert.False(UtilitiesHelper.NumberIsValid("1.2.3"));
            Assert.False(UtilitiesHelper.NumberIsValid("12a"));

            // An accented Latin letter is not wide, a CJK ideograph is, and null gives false
            // instead of throwing.
            Assert.False(UtilitiesHelper.StringHasWideCharacters("café"));
            Assert.True(UtilitiesHelper.StringHasWideCharacters("gene\u4e00"));
            Assert.False(UtilitiesHelper.StringHasWideCharacters(null));

            // The limit is inclusive: 1024 characters passes and 1025 fails.
            Assert.True(UtilitiesHelper.FileLengthOk(new string('a', 1024)));
            Assert.False(UtilitiesHelper.FileLengthOk(new string('a', 1025)));
            // Both ref values start out stale, to show that the call replaces them rather than
            // adding to them.
            List<int> longNames = new List<int> { 9 };
            int longest = 7;
            // Indexes 1 (1030 characters) and 3 (1100 characters) are over the limit, and the
            // longest of those, 1100, is reported.
            Assert.False(UtilitiesHelper.FileLengthOk(new List<string> { "short", new string('a', 1030), "ok", new string('a', 1100) }, ref longNames, ref longest));
            Assert.Equal(new[] { 1, 3 }, longNames);
            Assert.Equal(1100, longest);
            // A list with no long names empties the index list and resets the longest length to 0.
            Assert.True(UtilitiesHelper.FileLengthOk(new List<string> { "short" }, ref longNames, ref longest));
            Assert.Empty(longNames);
            Assert.Equal(0, longest);
        }

        [Fact]
        public void NumberCultureIsCheckedAndSet()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
                Assert.True(UtilitiesHelper.CultureSettingIsOk());

                // en-US passes the check and de-DE fails it. SetCurrentCulture then switches the
                // thread, including its UI culture, to en-US.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE", false);
                Assert.False(UtilitiesHelper.CultureSettingIsOk());
                Assert.True(UtilitiesHelper.SetCurrentCulture());
                Assert.True(UtilitiesHelper.CultureSettingIsOk());
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void WriteAccessIsProbed()
        {
            using (TempFolder folder = new TempFolder())
            {
                string missingFolder = Path.Combine(folder.Path, "missing");
                // A folder and a not-yet-written file inside it both report write access; a file
                // in a missing folder does not.
                Assert.True(UtilitiesHelper.CheckUserHasWriteAccess(folder.Path));
                Assert.True(UtilitiesHelper.CheckUserHasWriteAccess(Path.Combine(folder.Path, "new.txt")));
                Assert.False(UtilitiesHelper.CheckUserHasWriteAccess(Path.Combine(missingFolder, "new.txt")));
                Assert.True(UtilitiesHelper.AddUserDirectoryReadWriteOnlyAccess(folder.Path));
                Assert.False(UtilitiesHelper.AddUserDirectoryReadWriteOnlyAccess(missingFolder));
                // The probes and grants must leave the folder empty.
                Assert.Empty(Directory.GetFileSystemEntries(folder.Path));
            }
        }

        [Fact]
        public void AccessRightsForFilesNotYetWrittenDependOnTheirFolder()
        {
            using (TempFolder folder = new TempFolder())
            {
                string missingFolder = Path.Combine(folder.Path, "missing");
                // For a file that does not exist yet, the read-write grants succeed when its
                // folder exists. The read-only grant returns false, and the folder grants fail on
                // a missing folder.
                Assert.True(UtilitiesHelper.AddUserFileReadWriteAccess(Path.Combine(folder.Path, "new.txt")));
                Assert.False(UtilitiesHelper.AddUserFileReadWriteAccess(Path.Combine(missingFolder, "new.txt")));
                Assert.True(UtilitiesHelper.AddUserFileReadWriteOnlyAccess(Path.Combine(folder.Path, "new.txt")));
                Assert.False(UtilitiesHelper.AddUserFileReadAccess(Path.Combine(folder.Path, "new.txt")));
                Assert.False(UtilitiesHelper.AddUserDirectoryReadWriteAccess(missingFolder));
                Assert.False(UtilitiesHelper.AddUserDirectoryReadAccess(missingFolder));
            }
        }
    }
}
