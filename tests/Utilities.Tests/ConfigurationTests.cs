/*
 * Tests configuration lookups on appSettings XML files written through TempFolder.WriteConfig as
 * key/value pairs. They cover the WorkflowConcurrency limit with its fallback, UtilitiesHelper
 * paths joined to a base folder named under a companion key ending in
 * IxmelorResource.RelativeType, and direct key reads from a path or an IConfigurationAccess. They
 * also cover the library-path flag and the check for whether the download tool is running.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using Zensaro.Common.Data.Configurations;
using Zensaro.WorkflowFramework;

namespace Utilities.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ConcurrencyLimitIsReadAndFallsBackToOne()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The limit is kept in a static field, so each call overwrites the last one and
                // the assertions must follow the calls in this order.
                WorkflowConcurrency.GetConcurrencyLimit(folder.WriteConfig("with.config", IxmelorResource.WorkflowConcurrencyLimitKey, "4"));
                Assert.Equal(4, WorkflowConcurrency.m_concurrencyLimit);

                // A file without the key falls back to a limit of 1.
                WorkflowConcurrency.GetConcurrencyLimit(folder.WriteConfig("without.config", "other", "4"));
                Assert.Equal(1, WorkflowConcurrency.m_concurrencyLimit);

                // A value that is not a number also falls back to 1, not to the previous 4.
                WorkflowConcurrency.GetConcurrencyLimit(folder.WriteConfig("text.config", IxmelorResource.WorkflowConcurrencyLimitKey, "many"));
                Assert.Equal(1, WorkflowConcurrency.m_concurrencyLimit);
            }
        }

        [Fact]
        public void ConfiguredPathsAreJoinedToTheirBaseFolder()
        {
            using (TempFolder folder = new TempFolder())
            {
                // "temp" names a base folder, which matches PathBaseType.TEMP regardless of case;
                // "Elsewhere" names none, so that value is expected back unchanged.
                string config = folder.WriteConfig("system.config",
                    "Results", "results", "ResultsRelative", "temp",
                    "Stored", "/data/stored", "StoredRelative", "Elsewhere",
                    IxmelorResource.ConfigUserConfigurableLibPath, "True");

                // The path overload loads the file itself; the next line passes an already loaded
                // IConfigurationAccess instead.
                Assert.Equal(Path.Combine(Path.GetTempPath(), "results"), UtilitiesHelper.GetFilePathFromConfigDB(config, "Results"));
                Assert.Equal("/data/stored", UtilitiesHelper.GetFilePathFromConfigDB(ConfigurationAccess.GetConfigurationInstance(config, false), "Stored"));
                // The name is matched without regard to case against COMMONAPPLICATIONDATA.
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), UtilitiesHelper.CovnertPathBaseType("CommonApplicationData"));
                Assert.Equal("True", UtilitiesHelper.GetConfigValueByKey(config, IxmelorResource.ConfigUserConfigurableLibPath));
                // A missing file gives an empty string from this call, while the call on the next
                // line throws.
                Assert.Equal(string.Empty, UtilitiesHelper.GetConfigValueByKey(Path.Combine(folder.Path, "missing.config"), "Results"));
                Assert.Throws<FileNotFoundException>(() => UtilitiesHelper.GetAnalysisSettingByKey(Path.Combine(folder.Path, "missing.config"), "Results"));

                bool configurable;
                // The return value means the read succeeded, and the out flag carries the setting;
                // a file without the key still returns true but sets the flag to false.
                Assert.True(UtilitiesHelper.LibraryPathIsConfigurable(config, out configurable));
                Assert.True(configurable);
                Assert.True(UtilitiesHelper.LibraryPathIsConfigurable(folder.WriteConfig("empty.config"), out configurable));
                Assert.False(configurable);
            }
        }

        [Fact]
        public void EachConfiguredPathIsReadUnderItsKey()
        {
            using (TempFolder folder = new TempFolder())
            {
                string[] keys =
                {
                    IxmelorResource.WorkFlowLibraryFilePath, IxmelorResource.ConfigUserPath, IxmelorResource.ConfigLogPath,
                    IxmelorResource.ConfigLocalWorkFolder, IxmelorResource.ConfigTempPath, IxmelorResource.ConfigAnalysisAppPath,
                    IxmelorResource.AWSettingPath, IxmelorResource.CustomQcConfigPath, IxmelorResource.ConfigWorkflowDBPath,
                    IxmelorResource.ConfigUsersettingsPath, IxmelorResource.ConfigHelpFilePath
                };
                // Each key takes four slots (key, "value" plus its index, the companion key,
                // "none"), and two more slots hold the QC extension: 11 keys times 4, plus 2,
                // gives 46.
                string[] settings = new string[keys.Length * 4 + 2];
                for (int i = 0; i < keys.Length; i++)
                {
                    settings[i * 4] = keys[i];
                    settings[i * 4 + 1] = "value" + i;
                    settings[i * 4 + 2] = keys[i] + IxmelorResource.RelativeType;
                    // "none" names no base folder, so each getter should return its raw value.
                    settings[i * 4 + 3] = "none";
                }
                settings[keys.Length * 4] = IxmelorResource.ConfigQCConfigExt;
                settings[keys.Length * 4 + 1] = ".qc";
                string file = folder.WriteConfig("all.config", settings);
                IConfigurationAccess configuration = ConfigurationAccess.GetConfigurationInstance(file, false);

                // The first five getters are called through both overloads, which is why their
                // values appear twice. GetUserSettingPath is expected to read the AWSettingPath
                // key (value6), and the last two calls both read the library key (value0).
                Assert.Equal(new[] { "value0", "value0", "value1", "value1", "value2", "value2", "value3", "value3", "value4", "value4", "value5", "value6", "value7", "value8", "value9", "value10", ".qc", "value0", "value0" }, new[]
                {
                    UtilitiesHelper.GetConfigLibraryPath(file), UtilitiesHelper.GetConfigLibraryPath(configuration),
                    UtilitiesHelper.GetConfigUserPath(file), UtilitiesHelper.GetConfigUserPath(configuration),
                    UtilitiesHelper.GetConfigLogPath(file), UtilitiesHelper.GetConfigLogPath(configuration),
                    UtilitiesHelper.GetgLocalWorkFolder(file), UtilitiesHelper.GetgLocalWorkFolder(configuration),
                    UtilitiesHelper.GetConfigTempPath(file), UtilitiesHelper.GetConfigTempPath(configuration),
                    UtilitiesHelper.GetConfigAnalysisappPath(file), UtilitiesHelper.GetUserSettingPath(file),
                    UtilitiesHelper.GetCustomQcConfigPath(file), UtilitiesHelper.GetConfigWorkflowDBPath(file),
                    UtilitiesHelper.GetConfigUsersettingsPath(configuration), UtilitiesHelper.GetHelpFilePath(file),
                    UtilitiesHelper.GetQCConfigExt(file),
                    UtilitiesHelper.GetAnalysisSettingByKey(file, IxmelorResource.WorkFlowLibraryFilePath),
                    UtilitiesHelper.GetAnalysisAppConfigrationByKey(file, IxmelorResource.WorkFlowLibraryFilePath)
                });
            }
        }

        [Fact]
        public void DownloadToolIsRunningOnlyWhileItsProgramRuns()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The tool file takes the name of the process running the tests, so a process with
                // that name is running while the check is made.
                string tool = folder.Write(Process.GetCurrentProcess().ProcessName + ".exe", "");
                string running = folder.WriteConfig("running.config", IxmelorResource.ConfigNetIxmelorDownloadToolPath, tool, IxmelorResource.ConfigNetIxmelorDownloadToolPath + IxmelorResource.RelativeType, "none");
                Assert.True(UtilitiesHelper.DownloadToolIsRunning(running));

                // No process named "absent" is expected to run, so the check returns false.
                string absent = folder.WriteConfig("absent.config", IxmelorResource.ConfigNetIxmelorDownloadToolPath, Path.Combine(folder.Path, "absent.exe"), IxmelorResource.ConfigNetIxmelorDownloadToolPath + IxmelorResource.RelativeType, "none");
                Assert.False(UtilitiesHelper.DownloadToolIsRunning(absent));
            }
        }
    }
}
