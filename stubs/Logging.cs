// Stand-in for the maker's logging and dependency-container library (Zensaro.Core.Common), which can't
// be had here. The container holds one text logger, under the key "TextLoggerType", that writes each
// message as one line to standard error.
using System;
using System.Collections.Generic;

namespace Zensaro.Core.Common
{
    public enum Category
    {
        Information
    }

    public enum Severity
    {
        Error
    }

    public interface ILogger
    {
        void Write(string message, Category category, Severity severity);
    }

    public class TextLogger : ILogger
    {
        public void Write(string message, Category category, Severity severity)
        {
            Console.Error.WriteLine(string.Format("[{0}] [{1}] {2}", category, severity, message));
        }
    }

    public static class DIContainer
    {
        private static readonly Dictionary<string, object> registry = new Dictionary<string, object>
        {
            { "TextLoggerType", new TextLogger() }
        };

        /// <summary>
        /// Returns the object held under key; an unknown key throws.
        /// </summary>
        public static T Resolve<T>(string key)
        {
            return (T)registry[key];
        }
    }
}
