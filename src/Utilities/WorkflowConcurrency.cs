/*
 * Loads a workflow concurrency limit from a configuration file into a shared static field, and
 * falls back to 1 when the key is absent or any step fails.
 */
using System;

using Zensaro.Common.Data.Configurations;


namespace Utilities
{
    public static class WorkflowConcurrency
    {
        /// <summary>
        /// Stays 0 until GetConcurrencyLimit runs; a non-numeric stored value throws and the catch
        /// sets 1.
        /// </summary>
        public static int m_concurrencyLimit;

        public static void GetConcurrencyLimit(string analysisAppConfigPath)
        {
            try
            {
                IConfigurationAccess configuration = ConfigurationAccess.GetConfigurationInstance(analysisAppConfigPath, false);
                string strConcurNum = configuration.GetValue(IxmelorResource.WorkflowConcurrencyLimitKey);
                m_concurrencyLimit = Convert.ToInt32(strConcurNum ?? "1");
            }
            catch
            {
                m_concurrencyLimit = 1;
            }
        }
    }
}
