using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Zensaro.Core.Common;
using Zensaro.Data.Calvin;
using Zensaro.WorkflowFramework;

namespace Utilities
{
    /// <summary>
    /// Static helpers that read header parameters from a Calvin file. A read failure is logged and
    /// returned as an empty result, not thrown.
    /// </summary>
    public class CalvinFileReader
    {
        /// <summary>
        /// Resolved from the container on the first failure and then shared by all calls.
        /// </summary>
        private static ILogger m_Logger;

        /// <summary>
        /// Retrieve the array type value from a CalvinData CHP file.
        /// </summary>
        /// <param name="file">file path</param>
        /// <returns>array type value</returns>
        public static string GetArrayType(string file)
        {
            CalvinData calvinData = GetCalvinData(file);
            if (null == calvinData)
            {
                return string.Empty;
            }

            return GetParameterValue(calvinData, "zensaro-array-type");
        }

        /// <summary>
        /// Retrieve the header parameter value from a CalvinData CHP file.
        /// </summary>
        /// <param name="file">file path</param>
        /// <param name="headerParam">key to retrieve</param>
        /// <returns>array type value</returns>
        public static string GetParameterValue(string file, string headerParam)
        {
            CalvinData calvinData = GetCalvinData(file);
            if (null == calvinData)
            {
                return string.Empty;
            }

            return GetParameterValue(calvinData, headerParam);
        }
        /// <summary>
        /// Retrieve the header parameters from a CalvinData CHP file.
        /// </summary>
        /// <param name="file">file path</param>
        /// <returns>dictionary of header strings</returns>
        public static Dictionary<string, string> GetAllHeaderParameters(string file)
        {
            // Returns an empty dictionary when the file cannot be read.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            CalvinData calvinData = GetCalvinData(file);
            if (null == calvinData)
            {
                return dict;
            }

            DataHeader dataHeader = calvinData.DataHeader;
            // Only the first parent is followed at each level. A name repeated in a parent header
            // overwrites the value from the child.
            while (null != dataHeader)
            {
                foreach (Parameter param in dataHeader.Parameters)
                {
                    dict[param.Name] = param.ValueString;
                }

                dataHeader = dataHeader.ParentDataHeaders.FirstOrDefault();
            }

            return dict;
        }

        /// <summary>
        /// Get a Calvin object from an open stream. Based on the file extension, the Calvin data can be in a few different 
        /// places.
        /// </summary>
        /// <param name="file">file path</param>
        /// <returns>the Calvin data, or null when the file could not be read</returns>
        private static CalvinData GetCalvinData(string file)
        {
            // Returns null after logging any exception from opening or reading the file; the
            // public callers turn null into an empty result.
            CalvinData calvinData;
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    CalvinProcessor.OpenCalvinData(fs, out calvinData);
                }
                return calvinData;
            }
            catch (Exception ex)
            {
                if (object.Equals(m_Logger, null))
                {
                    m_Logger = DIContainer.Resolve<ILogger>(IxmelorResource.TextLoggerKey);
                }
                string message = string.Format(IxmelorResource.LogFormat, MethodBase.GetCurrentMethod().Name, ex.Message, ex.Source, ex.StackTrace);
                m_Logger.Write(message, Category.Information, Severity.Error);
            }
            return null;
        }

        /// <summary>
        /// Retrieve the header parameter value from calvinData CHP file.
        /// </summary>
        /// <param name="calvinData">Calvin data object</param>
        /// <param name="headerParam">key to retrieve</param>
        /// <returns>array type value</returns>
        private static string GetParameterValue(CalvinData calvinData, string headerParam)
        {
            // Searches the header and then its first-parent chain, stopping at the first non-empty
            // value.
            string headerValue;
            try
            {
                headerValue = string.Empty;

                DataHeader dataHeader = calvinData.DataHeader;
                while (null != dataHeader)
                {
                    foreach (Parameter param in dataHeader.Parameters)
                    {
                        // Names are compared ignoring case, and the first match in a header wins.
                        // An empty value counts as not found, so the search moves on to the
                        // parent.
                        if (param.Name.Equals(headerParam, StringComparison.OrdinalIgnoreCase))
                        {
                            headerValue = param.ValueString;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(headerValue))
                    {
                        return headerValue;
                    }
                    dataHeader = dataHeader.ParentDataHeaders.FirstOrDefault();
                }
                return string.Empty;
            }
            catch (ThreadAbortException)
            {
                //swallow these exceptions
                return string.Empty;
            }
            catch (Exception ex)
            {
                if (object.Equals(m_Logger, null))
                {
                    m_Logger = DIContainer.Resolve<ILogger>(IxmelorResource.TextLoggerKey);
                }
                string message = string.Format(IxmelorResource.LogFormat, MethodBase.GetCurrentMethod().Name, ex.Message, ex.Source, ex.StackTrace);
                m_Logger.Write(message, Category.Information, Severity.Error);
            }
            return string.Empty;
        }
    }
}
