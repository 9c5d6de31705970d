/*
 * Static helpers for a workflow framework. They resolve Windows account names from SID strings
 * through advapi32, grant a cached users group rights on files and directories, and probe write
 * access by creating and deleting a randomly named file. They also compare numeric schema
 * versions, validate number strings and culture separators, and read paths and values from
 * configuration files. Methods that add access rules fill the shared usersName field first and
 * turn any exception into false, and directory grants put the DACL into canonical order before
 * adding a rule. The path getters delegate to GetFilePathFromConfigDB, which prefixes a stored
 * value with a special folder named by a companion key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using System.ComponentModel;

using Zensaro.Common.Data.Configurations;
using Utilities;


namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// Every member is static, so instances carry no state of their own.
    /// </summary>
    public class UtilitiesHelper
    {
        #region Fields

        /// <summary>
        /// Cached users group name shared by every method that adds an access rule; empty means it
        /// has not been resolved yet.
        /// </summary>
        private static string usersName = string.Empty;

        #endregion

        #region  Enums

        /// <summary>
        /// Result of CompareSchemaVersion: Older means the app version is greater than the file
        /// version, Newer the reverse, and Invalid that either string failed to parse. None is not
        /// produced by CompareSchemaVersion.
        /// </summary>
        public enum VersionStatus
        {
            None,
            Supported,
            Older,
            Newer,
            Invalid
        };

        #endregion

        #region Methods

        #region Private Methods

        /// <summary>
        /// Win32 call that turns a textual SID into a binary SID and writes its pointer to sid;
        /// GetName releases that pointer after use.
        /// </summary>
        [SuppressMessage("Microsoft.Interoperability", "CA1402:AvoidNamespacesWithFewTypes", Justification = "To marshall unmanaged code.")]
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern Boolean ConvertStringSidToSid(
           [In, MarshalAs(UnmanagedType.LPTStr)] string pStringSid,
           ref IntPtr sid
           );

        /// <summary>
        /// Win32 lookup from a binary SID to account and domain names; a null systemName searches
        /// the local computer, and cbName and cbReferencedDomainName are in-out character counts.
        /// </summary>
        [SuppressMessage("Microsoft.Interoperability", "CA1402:AvoidNamespacesWithFewTypes", Justification = "To marshall unmanaged code.")]
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool LookupAccountSid(
            [In, MarshalAs(UnmanagedType.LPTStr)] string systemName,
            IntPtr sid,
            [Out, MarshalAs(UnmanagedType.LPTStr)] StringBuilder name,
            ref int cbName,
            StringBuilder referencedDomainName,
            ref int cbReferencedDomainName, out int use);

        /// <summary>
        /// Resolves a SID string to an account name by converting it to a binary SID and then
        /// calling LookupAccountSid twice: once with empty buffers to learn their sizes, then again
        /// to fill them. A failure in the conversion or in the second lookup is rethrown as a plain
        /// Exception carrying the system error text.
        /// </summary>
        private static string GetName(string sid, bool includeDomain)
        {
            IntPtr sidPointer = IntPtr.Zero;
            int nameSize = 0;
            int domainNameSize = 0;
            StringBuilder domainName = new StringBuilder();
            StringBuilder name = new StringBuilder();
            int err = 0;
            Boolean ret = false;
            int peUse;

            ret = ConvertStringSidToSid(sid, ref sidPointer);

            if (!ret)
            {
                err = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(sidPointer);
                throw new Exception(new Win32Exception(err).Message);
            }

            // Call Lookup to get the buffer sizes
            bool status = LookupAccountSid(
               null,   // Computer name
               sidPointer,
               name,
               ref nameSize,
               domainName,
               ref domainNameSize,
               out peUse);

            // Allocate buffers
            domainName = new StringBuilder(domainNameSize);
            name = new StringBuilder(nameSize);

            // Make the lookup call
            status = LookupAccountSid(
               null,   // Computer name
               sidPointer,
               name,
               ref nameSize,
               domainName,
               ref domainNameSize,
               out peUse);

            // Only this second call decides success; the first call's status is overwritten
            // without being checked, because that call only serves to fill nameSize and
            // domainNameSize.
            if (!status)
            {
                err = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(sidPointer);
                throw new Exception(new Win32Exception(err).Message);
            }

            // The SID buffer is released on the success path as well, before the result is
            // formatted.
            Marshal.FreeHGlobal(sidPointer);

            // With includeDomain the result joins both parts with a backslash, so domain D and
            // name N give D\N.
            if (!includeDomain)
                return name.ToString();
            else
                return (domainName.ToString() + "\\" + name.ToString());
        }

        /// <summary>
        /// Returns the bare name, without domain, for the SID string held in
        /// AuthenticatedUsersNameString; GetName errors reach the caller.
        /// </summary>
        public static string GetAuthenticatedUsersName()
        {
            return GetName(IxmelorResource.AuthenticatedUsersNameString, false);
        }

        /// <summary>
        /// Resolves usersName once; later calls skip the lookup because the field is no longer
        /// empty.
        /// </summary>
        private static void CacheWindowsUsersName()
        {
            if (string.IsNullOrEmpty(usersName))
            {
                try
                {
                    usersName = GetName(IxmelorResource.WindowsUsersNameString, false);
                }
                catch //give up and use name in English
                {
                    usersName = "Users";
                }
            }
        }

        /// <summary>
        /// Grants the users group Modify rights on an existing file by reading its ACL, adding an
        /// allow rule and writing it back. For a file not yet created, it grants directory rights
        /// on the parent folder instead and returns true whatever that call reports. A missing
        /// parent folder or any exception gives false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Does not matter if it succeeds or fails")]
        public static bool AddUserFileReadWriteAccess(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    FileInfo fileInfo = new FileInfo(file);

                    if (!Directory.Exists(fileInfo.DirectoryName))
                    {
                        return false;
                    }

                    AddUserDirectoryReadWriteAccess(fileInfo.DirectoryName);

                    return true;
                }

                // Must run before the rule is built so that usersName holds a group name.
                CacheWindowsUsersName();

                // The rule only takes effect once SetAccessControl writes the changed ACL back to
                // the file.
                FileSecurity fSecurity = new FileInfo(file).GetAccessControl();
                fSecurity.AddAccessRule(new FileSystemAccessRule(usersName, FileSystemRights.Modify, AccessControlType.Allow));
                new FileInfo(file).SetAccessControl(fSecurity);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts a directory or a file path: an existing directory is probed itself, anything
        /// else has its parent directory probed. Any exception gives false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Does not matter if it succeeds or fails")]
        public static bool CheckUserHasWriteAccess(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // Listing first makes a directory that cannot be read throw here, so it
                    // reports false before any write probe runs.
                    Directory.GetFiles(path);
                    return CanWriteToDirectory2(path);
                }

                // For a file path such as C:\data\out.txt the probe runs in C:\data; a parent that
                // does not exist gives false.
                return CanWriteToDirectory2(Path.GetDirectoryName(path));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Narrower counterpart of AddUserFileReadWriteAccess. It grants read, write and append
        /// data, attribute and extended-attribute access and read permissions, without delete or
        /// change-permission rights. For a file not yet created it calls
        /// AddUserDirectoryReadWriteOnlyAccess on the parent folder and returns true regardless of
        /// that call's result.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Does not matter if it succeeds or fails")]
        public static bool AddUserFileReadWriteOnlyAccess(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    FileInfo fileInfo = new FileInfo(file);

                    if (!Directory.Exists(fileInfo.DirectoryName))
                    {
                        return false;
                    }

                    AddUserDirectoryReadWriteOnlyAccess(fileInfo.DirectoryName);
                    return true;
                }

                CacheWindowsUsersName();

                FileSecurity fSecurity = new FileInfo(file).GetAccessControl();
                fSecurity.AddAccessRule(new FileSystemAccessRule(usersName,
                                                                 FileSystemRights.ReadData |
                                                                 FileSystemRights.WriteData |
                                                                 FileSystemRights.AppendData |
                                                                 FileSystemRights.ReadExtendedAttributes |
                                                                 FileSystemRights.WriteExtendedAttributes |
                                                                 FileSystemRights.ReadAttributes |
                                                                 FileSystemRights.WriteAttributes |
                                                                 FileSystemRights.ReadPermissions,
                                                                 AccessControlType.Allow));
                new FileInfo(file).SetAccessControl(fSecurity);

                // The rule has already been saved at this point, yet a file carrying the ReadOnly
                // attribute still reports false, since that attribute blocks writes whatever the
                // ACL allows.
                bool isReadOnly = (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                if (isReadOnly) return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Grants the users group Read rights on an existing file; unlike the read-write variants,
        /// a missing file returns false and its folder is left untouched.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Does not matter if it succeeds or fails")]
        public static bool AddUserFileReadAccess(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    return false;
                }

                CacheWindowsUsersName();

                FileSecurity fSecurity = new FileInfo(file).GetAccessControl();
                fSecurity.AddAccessRule(new FileSystemAccessRule(usersName, FileSystemRights.Read, AccessControlType.Allow));
                new FileInfo(file).SetAccessControl(fSecurity);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Grants the users group read, write, append, execute, attribute, delete and
        /// delete-children rights on an existing directory. The rule has no inheritance flags, so
        /// it applies to the directory itself and not to the files or subfolders under it. A
        /// missing directory or any exception gives false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Does not matter if it succeeds or fails")]
        public static bool AddUserDirectoryReadWriteAccess(string dir)
        {
            try
            {
                if (!Directory.Exists(dir))
                {
                    return false;
                }

                CacheWindowsUsersName();

                DirectorySecurity dSecurity = new DirectoryInfo(dir).GetAccessControl();
                // Without this step a non-canonical DACL would make SetAccessControl throw, and
                // the catch would turn that into false.
                CanonicalizeDacl(dSecurity);
                dSecurity.AddAccessRule(new FileSystemAccessRule(usersName,
                                                                 FileSystemRights.ReadData |
                                                                 FileSystemRights.WriteData |
                                                                 FileSystemRights.AppendData |
                                                                 FileSystemRights.ReadExtendedAttributes |
                                                                 FileSystemRights.WriteExtendedAttributes |
                                                                 FileSystemRights.ExecuteFile |
                                                                 FileSystemRights.DeleteSubdirectoriesAndFiles |
                                                                 FileSystemRights.ReadAttributes |
                                                                 FileSystemRights.WriteAttributes |
                                                                 FileSystemRights.Delete |
                                                                 FileSystemRights.ReadPermissions,
                                                                 AccessControlType.Allow));
                new DirectoryInfo(dir).SetAccessControl(dSecurity);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds no access rule; the result only says whether CanWriteToDirectory could create a
        /// probe file in dir.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Does not matter if it succeeds or fails")]
        public static bool AddUserDirectoryReadWriteOnlyAccess(string dir)
        {
            return CanWriteToDirectory(dir);
        }

        /// <summary>
        /// Canonicalizes the DACL, then adds read-only rules for the users group that subfolders
        /// and files inherit. A missing directory or any exception gives false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "Does not matter if it succeeds or fails")]
        public static bool AddUserDirectoryReadAccess(string dir)
        {
            try
            {
                if (!Directory.Exists(dir))
                {
                    return false;
                }

                CacheWindowsUsersName();

                DirectoryInfo dInfo = new DirectoryInfo(dir);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                CanonicalizeDacl(dSecurity);
                // Two separate rules give inheritance to subfolders and to files. Both grant
                // read rights only.
                dSecurity.AddAccessRule(new FileSystemAccessRule(usersName, FileSystemRights.Read, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                // Neither InheritOnly nor NoPropagateInherit is set, so each rule also applies to
                // the directory itself and keeps propagating to deeper levels.
                dSecurity.AddAccessRule(new FileSystemAccessRule(usersName, FileSystemRights.Read, InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                // This single DirectoryInfo both reads and writes the ACL.
                dInfo.SetAccessControl(dSecurity);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This code sets the order of ACEs in a Dacl in canonical form.  It is modeled on the code in SetNamedSecurityInfoW.c 
        /// that converts an ACL to canonical form.
        ///
        /// Canonical form simply means that all deny ACEs appear before all allow ACEs, all inherited deny ACEs appear before
        /// all inherited allow ACEs and that all object specific ACEs are kept together in the same order as if those ACEs 
        /// were not object specific.
        /// 
        /// This method can be used to correct ACLs in .NET where the AreAccessRulesCanonical property indicates that the 
        /// DACL is not in canonical form. If the DACL is not in correct canonical form, calling SetAccessControl will throw.
        /// 
        /// A complete description can be found at http://msdn.microsoft.com/en-us/library/aa379298(VS.85).aspx
        /// </summary>
        /// <param name="objectSecurity"></param>
        private static void CanonicalizeDacl(NativeObjectSecurity objectSecurity)
        {
            // Only changes the in-memory security object; the caller must still call
            // SetAccessControl to store the result.
            if (objectSecurity == null)
                throw new ArgumentNullException("objectSecurity");

            if (objectSecurity.AreAccessRulesCanonical)
                return; // not much to do if it's canonical already.

            // Works on a copy made by round-tripping only the access section through SDDL, so
            // owner and group data are not involved.
            RawSecurityDescriptor descriptor = new RawSecurityDescriptor(objectSecurity.GetSecurityDescriptorSddlForm(AccessControlSections.Access));
            List<CommonAce> implicitDenyDacl = new List<CommonAce>();
            List<CommonAce> implicitDenyObjectDacl = new List<CommonAce>();
            List<CommonAce> inheritedAllowDacl = new List<CommonAce>();
            List<CommonAce> implicitAllowDacl = new List<CommonAce>();
            List<CommonAce> implicitAllowObjectDacl = new List<CommonAce>();

            // Sorts the entries into buckets by inherited flag and type; each bucket keeps the
            // entries in their original relative order.
            foreach (CommonAce ace in descriptor.DiscretionaryAcl)
            {
                if ((ace.AceFlags & AceFlags.Inherited) == AceFlags.Inherited)
                {
                    // Every inherited entry, allow or deny, lands in this one bucket, so inherited
                    // entries keep their existing relative order and are placed last.
                    inheritedAllowDacl.Add(ace);
                }

                else
                {
                    // An explicit entry whose type matches none of these cases is not copied,
                    // which makes the count check below abandon the reordering.
                    switch (ace.AceType)
                    {
                        case AceType.AccessAllowed:
                            implicitAllowDacl.Add(ace);
                            break;
                        case AceType.AccessDenied:
                            implicitDenyDacl.Add(ace);
                            break;
                        case AceType.AccessAllowedObject:
                            implicitAllowObjectDacl.Add(ace);
                            break;
                        case AceType.AccessDeniedObject:
                            implicitDenyObjectDacl.Add(ace);
                            break;
                    }
                }
            }

            // the new RawAcl created below will be re-ordered correctly per http://msdn.microsoft.com/en-us/library/aa379298(VS.85).aspx for a description of order:
            int aceIndex = 0;

            // copy all the ACEs into the new DACL they need to appear in canonical order
            RawAcl newDacl = new RawAcl(descriptor.DiscretionaryAcl.Revision, descriptor.DiscretionaryAcl.Count);

            // Final order is explicit deny, explicit deny-object, explicit allow, explicit
            // allow-object, then all inherited entries; for example [allow A, deny B, inherited C]
            // becomes [deny B, allow A, inherited C].
            implicitDenyDacl.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            implicitDenyObjectDacl.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            implicitAllowDacl.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            implicitAllowObjectDacl.ForEach(x => newDacl.InsertAce(aceIndex++, x));
            inheritedAllowDacl.ForEach(x => newDacl.InsertAce(aceIndex++, x));

            // For example, a DACL of 5 entries in which one matched no case gives aceIndex 4, and
            // the object is left as it was.
            if (aceIndex != descriptor.DiscretionaryAcl.Count)
            {
                // we missed an ACE somewhere. return, making no changes.
                return;
            }

            descriptor.DiscretionaryAcl = newDacl;
            // Writes back only the access section.
            objectSecurity.SetSecurityDescriptorSddlForm(descriptor.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
        }

        /// <summary>
        /// Test the directory to see if the current user has permissions to write
        /// </summary>
        /// <param name="directory">full path to directory to test</param>
        private static bool CanWriteToDirectory(string directory)
        {
            // This method will does not test permissions; instead, it tests
            // to see if the directory can be accessed through .NET 
            // with proper authentication
            try
            {
                // A directory that does not exist gives false at once.
                if (!Directory.Exists(directory))
                {
                    return false;
                }

                // Any existing path of exactly three characters returns true without a probe; that
                // also covers a three-letter relative folder name found under the working
                // directory.
                if (directory.Length == 3)
                {
                    // C:\ or similar root.
                    return true;
                }

                string testFile = string.Empty;
                Random r = new Random();
                // The probe name is a random non-negative integer inside the directory, such as
                // dir\12345; the loop draws again while that name exists, so no existing file is
                // overwritten or deleted.
                testFile = Path.Combine(directory, r.Next().ToString());

                while (File.Exists(testFile))
                {
                    testFile = Path.Combine(directory, r.Next().ToString());
                }

                try
                {
                    // Creating and writing the probe is the actual test; a failure throws into the
                    // outer catch and gives false.
                    using (TextWriter tw = new StreamWriter(testFile))
                    {
                        tw.WriteLine(System.DateTime.Now);
                    }
                }
                finally
                {
                    // The probe is removed whether or not the write succeeded; if the delete
                    // itself throws, the result is false.
                    File.Delete(testFile);
                }
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Same random-file probe as CanWriteToDirectory but without the three-character shortcut,
        /// so a drive root is actually written to. CheckUserHasWriteAccess relies on it.
        /// </summary>
        private static bool CanWriteToDirectory2(string directory)
        {
            // Refactor of the original CanWriteToDirectory method
            // We want to be able to pass a file name and path in order to determine if user has access to write to the directory
            string testFile = string.Empty;

            try
            {
                if (!Directory.Exists(directory))
                {
                    return false;
                }

                Random r = new Random();
                testFile = Path.Combine(directory, r.Next().ToString());

                while (File.Exists(testFile))
                {
                    testFile = Path.Combine(directory, r.Next().ToString());
                }

                try
                {
                    using (TextWriter tw = new StreamWriter(testFile))
                    {
                        tw.WriteLine(DateTime.Now);
                    }
                }
                finally
                {
                    // Runs even when the write failed, so no probe file is left behind; an
                    // exception here also yields false.
                    File.Delete(testFile);
                }
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Defaults to comparing only the whole-number parts of the two versions.
        /// </summary>
        public static VersionStatus CompareSchemaVersion(string appSchema, string fileSchema)
        {
            return CompareSchemaVersion(appSchema, fileSchema, true);
        }

        /// <summary>
        /// Parses both strings as doubles using the current culture's number format; if either
        /// fails to parse, the result is Invalid.
        /// </summary>
        public static VersionStatus CompareSchemaVersion(string appSchema, string fileSchema, bool pointVersionOk)
        {
            double appVersion;
            bool ret = double.TryParse(appSchema, out appVersion);
            if (!ret)
            {
                return VersionStatus.Invalid;
            }

            double fileVersion;
            ret = double.TryParse(fileSchema, out fileVersion);
            if (!ret)
            {
                return VersionStatus.Invalid;
            }

            // With pointVersionOk false the full values are compared, so app 2.1 against file 2.0
            // gives Older.
            if (!pointVersionOk)
            {
                if ((fileVersion - appVersion) == 0)
                {
                    return VersionStatus.Supported;
                }
                else if (appVersion > fileVersion)
                {
                    return VersionStatus.Older;
                }
                else
                {
                    return VersionStatus.Newer;
                }
            }

            // Otherwise fractions are truncated toward zero, so app 2.1 against file 2.9 gives
            // Supported (both become 2), while file 3.0 gives Newer.
            int appVersionI = (int)appVersion;
            int fileVersionI = (int)fileVersion;
            if ((appVersionI - fileVersionI) == 0)
            {
                return VersionStatus.Supported;
            }
            else if (appVersionI > fileVersionI)
            {
                return VersionStatus.Older;
            }
            else
            {
                return VersionStatus.Newer;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// True only when the current number format uses the WFDot resource string as decimal
        /// separator and a comma as group separator.
        /// </summary>
        public static bool CultureSettingIsOk()
        {
            if ((NumberFormatInfo.CurrentInfo.NumberDecimalSeparator == IxmelorResource.WFDot) &&
                (NumberFormatInfo.CurrentInfo.NumberGroupSeparator == ","))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Changes only the current thread's culture and UI culture to en-US, and only when
        /// CultureSettingIsOk fails. Returns false only if creating or assigning a culture throws.
        /// </summary>
        public static bool SetCurrentCulture()
        {
        	bool fOk = true;
			if (!CultureSettingIsOk())
			{
				try
				{
					// Passing useUserOverride false ignores user-customized regional settings, so
					// the standard en-US separators apply.
					Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
					Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);
				}
				catch (Exception)
				{
					fOk = false;
				}
			}

        	return fOk;
        }

        /// <summary>
        /// Null or empty text gives false; otherwise the first character whose code is above 255
        /// returns true at once.
        /// </summary>
        public static bool StringHasWideCharacters(string text)
        {
            // [FileIO] string contains invalid characters
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            try
            {
                // For example "café" gives false since é is 233, while "€" at 8364 gives true.
                for (int i = 0; i < text.Length; i++)
                {
                    // character code is greater than latin1  - i.e.: more than one byte
                    if (Convert.ToInt32(text[i]) > 255)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                // An exception during the scan is treated as if wide characters were found.
                return true;
            }
        }

        /// <summary>
        /// Accepts an optional sign followed by either a decimal with up to 19 digits before the
        /// point and any number after it, or an integer of 1 to 19 digits. A null argument throws
        /// from Regex.IsMatch.
        /// </summary>
        public static bool NumberIsValid(string number)
        {
            // First check is for positive and negative decimal numbers
            const string decimalPattern = "^[+-]?\\d{0,19}\\.\\d*$";
            // Both sides of the point may be empty, so ".", "+." and "5." all match, while "1e5"
            // and "1,000" match neither pattern.
            bool ret = Regex.IsMatch(number, decimalPattern);

            // Second check is for positive and negative integers
            const string integerPattern = "^[+-]?\\d{1,19}$";
            // Either match is enough; for example "-42" fails the decimal pattern and passes this
            // one.
            ret = Regex.IsMatch(number, integerPattern) ? true : ret;

            return ret;
        }

		/// <summary>
		/// Reads the download tool path from the system config and returns true when at least one
		/// process is running under that file's name. A missing value, a path that does not exist,
		/// or any exception gives false.
		/// </summary>
		public static bool DownloadToolIsRunning(string systemConfigFile)
		{
			string downloadToolPath = string.Empty;

			try
			{
				downloadToolPath = GetFilePathFromConfigDB(systemConfigFile, IxmelorResource.ConfigNetIxmelorDownloadToolPath);
				// If the download tool path is empty or does not exist, don't bother going any further
				if (string.IsNullOrEmpty(downloadToolPath) || !File.Exists(downloadToolPath))
				{
					return false;
				}

				// We have a valid file, look for a process of that name running
				downloadToolPath = Path.GetFileNameWithoutExtension(downloadToolPath);

				// Process names carry no extension, so a path ending in tool.exe is matched
				// against processes named tool.
				Process[] processes = Process.GetProcessesByName(downloadToolPath);
				// If the download tool is not running then our job is done, return false
				if (processes.Count() > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

        /// <summary>
        /// Returns true once the lookup has run, with the parsed flag in userConfigurablePath.
        /// bool.TryParse ignores case, so "True" gives true, while an empty or non-boolean value
        /// such as "yes" leaves it false.
        /// </summary>
        public static bool LibraryPathIsConfigurable(string systemConfigDB, out bool userConfigurablePath)
        {
            userConfigurablePath = false;

            try
            {
                bool.TryParse(GetConfigValueByKey(systemConfigDB, IxmelorResource.ConfigUserConfigurableLibPath), out userConfigurablePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the configuration at configFilePath and returns the value for key. Any failure,
        /// including a file that cannot be read, yields an empty string instead of an exception.
        /// </summary>
        public static string GetConfigValueByKey(string configFilePath, string key)
        {
            try
            {
                IConfigurationAccess configuration = ConfigurationAccess.GetConfigurationInstance(configFilePath, false);
                return configuration.GetValue(key);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike GetConfigValueByKey, errors from opening the configuration propagate to the
        /// caller.
        /// </summary>
        public static string GetFilePathFromConfigDB(string configFile, string key)
        {
            IConfigurationAccess configuration =ConfigurationAccess.GetConfigurationInstance(configFile, false);

            return GetFilePathFromConfigDB(configuration, key);
        }
        
        /// <summary>
        /// Builds a path from two entries: key holds the path, and key followed by the RelativeType
        /// suffix names a base folder type. For example, base type TEMP with a stored value
        /// logs\run resolves to the temp folder joined with logs\run; an unrecognized base type
        /// returns the value as stored.
        /// </summary>
        public static string GetFilePathFromConfigDB(IConfigurationAccess configuration, string key)
        {
            // If GetValue returns null for the base-type key, CovnertPathBaseType throws when it
            // lowercases it.
            string baseName = CovnertPathBaseType(configuration.GetValue(key + IxmelorResource.RelativeType));

            string path = configuration.GetValue(key);
            if (!string.IsNullOrEmpty(baseName))
            {
                // Path.Combine returns path unchanged when path is already rooted, so an absolute
                // stored value overrides the base folder.
                return Path.Combine(baseName, path);
            }

            return path;
        }

        /// <summary>
        /// Returns the raw value with no base-folder handling; errors from opening the file
        /// propagate.
        /// </summary>
        public static string GetAnalysisSettingByKey(string chASAppSettingFullPath, string key)
        {
            IConfigurationAccess configuration = ConfigurationAccess.GetConfigurationInstance(chASAppSettingFullPath, false);
            return configuration.GetValue(key);
        }
        
        /// <summary>
        /// Same raw lookup as GetAnalysisSettingByKey, applied to the configuration file passed as
        /// chASAppConfigFullPath.
        /// </summary>
        public static string GetAnalysisAppConfigrationByKey(string chASAppConfigFullPath, string key)
        {
            IConfigurationAccess configuration = ConfigurationAccess.GetConfigurationInstance(chASAppConfigFullPath, false);
            return configuration.GetValue(key);
        }

		/// <summary>
		/// Each getter from here on resolves one fixed resource key through
		/// GetFilePathFromConfigDB. Overloads taking IConfigurationAccess reuse an open
		/// configuration, while those taking a path open the file again on every call.
		/// </summary>
		public static string GetConfigLibraryPath(IConfigurationAccess configuration)
		{
			return GetFilePathFromConfigDB(configuration, IxmelorResource.WorkFlowLibraryFilePath);
		}

		public static string GetConfigLibraryPath(string chASSysConfigFullPath)
		{
			return GetFilePathFromConfigDB(chASSysConfigFullPath, IxmelorResource.WorkFlowLibraryFilePath);
		}

		public static string GetConfigUserPath(IConfigurationAccess configuration)
		{
			return GetFilePathFromConfigDB(configuration, IxmelorResource.ConfigUserPath);
		}

		public static string GetConfigUserPath(string chASSysConfigFullPath)
		{
			return GetFilePathFromConfigDB(chASSysConfigFullPath, IxmelorResource.ConfigUserPath);
		}

		public static string GetConfigLogPath(IConfigurationAccess configuration)
		{
			return GetFilePathFromConfigDB(configuration, IxmelorResource.ConfigLogPath);
		}

		public static string GetConfigLogPath(string chASSysConfigFullPath)
		{
			return GetFilePathFromConfigDB(chASSysConfigFullPath, IxmelorResource.ConfigLogPath);
		}

		/// <summary>
		/// Both overloads resolve ConfigLocalWorkFolder, so they agree whenever they read the same
		/// configuration.
		/// </summary>
		public static string GetgLocalWorkFolder(IConfigurationAccess configuration)
		{
			return GetFilePathFromConfigDB(configuration, IxmelorResource.ConfigLocalWorkFolder);
		}

		public static string GetgLocalWorkFolder(string chASSysConfigFullPath)
		{
			return GetFilePathFromConfigDB(chASSysConfigFullPath, IxmelorResource.ConfigLocalWorkFolder);
		}

		public static string GetConfigTempPath(IConfigurationAccess configuration)
		{
			return GetFilePathFromConfigDB(configuration, IxmelorResource.ConfigTempPath);
		}

		public static string GetConfigTempPath(string chASSysConfigFullPath)
		{
			return GetFilePathFromConfigDB(chASSysConfigFullPath, IxmelorResource.ConfigTempPath);
		}

		/// <summary>
		/// Resolves the ConfigAnalysisAppPath key from the system configuration file.
		/// </summary>
		public static string GetConfigAnalysisappPath(string chASSysConfigFullPath)
		{
			return GetFilePathFromConfigDB(chASSysConfigFullPath, IxmelorResource.ConfigAnalysisAppPath);
		}

        /// <summary>
        /// Resolves AWSettingPath from the configuration passed as awConfigFullPath rather than
        /// from the system config.
        /// </summary>
        public static string GetUserSettingPath(string awConfigFullPath)
        {
            return GetFilePathFromConfigDB(awConfigFullPath, IxmelorResource.AWSettingPath);
        }

		public static string GetCustomQcConfigPath(string chasSysConfigFullPath)
		{
			return GetFilePathFromConfigDB(chasSysConfigFullPath,IxmelorResource.CustomQcConfigPath);
		}

		/// <summary>
		/// Reads the workflow database path from the configuration passed as chASAppConfigFullPath.
		/// </summary>
		public static string GetConfigWorkflowDBPath(string chASAppConfigFullPath)
        {
            return GetFilePathFromConfigDB(chASAppConfigFullPath, IxmelorResource.ConfigWorkflowDBPath);
        }

		public static string GetConfigUsersettingsPath(IConfigurationAccess configuration)
		{
			return GetFilePathFromConfigDB(configuration, IxmelorResource.ConfigUsersettingsPath);
		}

        /// <summary>
        /// Returns the raw value with no base-folder handling; through GetConfigValueByKey, any
        /// error gives an empty string.
        /// </summary>
        public static string GetQCConfigExt(string systemConfig)
        {
            return GetConfigValueByKey(systemConfig, IxmelorResource.ConfigQCConfigExt);
        }
        /// <summary>
        /// Resolves ConfigHelpFilePath like the other path getters, so it may be prefixed with a
        /// special folder.
        /// </summary>
        public static string GetHelpFilePath(string chASSysConfigFullPath)
        {
            return GetFilePathFromConfigDB(chASSysConfigFullPath, IxmelorResource.ConfigHelpFilePath);
        }
		/// <summary>
		/// Maps a PathBaseType name, ignoring case, to a folder: COMMONAPPLICATIONDATA and
		/// PROGRAMFILES to those special folders, and TEMP to the temp path, which ends in a
		/// separator. Anything else, including an empty string, gives an empty string, which
		/// GetFilePathFromConfigDB treats as having no base.
		/// </summary>
		public static string CovnertPathBaseType(string baseType)
		{
			if (baseType.ToLower().Equals(PathBaseType.COMMONAPPLICATIONDATA.ToString().ToLower()))
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			}
			else if (baseType.ToLower().Equals(PathBaseType.PROGRAMFILES.ToString().ToLower()))
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}
			else if (baseType.ToLower().Equals(PathBaseType.TEMP.ToString().ToLower()))
			{
				return Path.GetTempPath();
			}

			return string.Empty;
		}


        /// <summary>
        /// Checks each name against the MaxFileLength resource. Indices of names that exceed it go
        /// into longNames, and the longest such length goes into longestLength; both are reset
        /// first. With a limit of 10 and names of lengths 8, 12 and 15, longNames becomes [1, 2],
        /// longestLength is 15 and the result is false.
        /// </summary>
        public static bool FileLengthOk(List<string> fileNames, ref List<int> longNames, ref int longestLength)
        {
            longNames.Clear();
            longestLength = 0;
            // A non-numeric resource value throws FormatException to the caller.
            int maxLength = Convert.ToInt32(IxmelorResource.MaxFileLength);

            for (int i = 0; i < fileNames.Count; i++)
            {
                if (fileNames[i].Length > maxLength)
                {
                    // longestLength stays 0 when no name exceeds the limit.
                    if (fileNames[i].Length > longestLength)
                    {
                        longestLength = fileNames[i].Length;
                    }
                    longNames.Add(i);
                }
            }

            return longNames.Count == 0;
        }

		/// <summary>
		/// Single-name form: a name exactly at the limit passes, and one character longer fails.
		/// </summary>
		public static bool FileLengthOk(string fileName)
		{
			return (fileName.Length <= Convert.ToInt32(IxmelorResource.MaxFileLength));
		}

        /// <summary>
        /// Loads template information for the workflow script through DBWorkflowDataAccess and
        /// returns its NAVersion. Any exception is rethrown as a plain Exception with the same
        /// message, so callers see only the text and not the original exception type.
        /// </summary>
        public static string GetNAVersion(string workflowscript)
        {
            DBWorkflowDataAccess dbAccess = new DBWorkflowDataAccess();
            WorkflowDBInformation template = new WorkflowDBInformation();

            try
            {
                dbAccess.GetWorkflowTemplateInformation(workflowscript, ref template, false);
                return template.NAVersion;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        #endregion

        #endregion
  
    }
}
