// Stand-in for the maker's configuration library (Zensaro.Common.Data.Configurations), which can't be
// had here. It reads an XML file in .NET's appSettings layout:
// <configuration><appSettings><add key="..." value="..." /></appSettings></configuration>
using System.Collections.Generic;
using System.Xml.Linq;

namespace Zensaro.Common.Data.Configurations
{
    public interface IConfigurationAccess
    {
        string GetValue(string key);
    }

    public class ConfigurationAccess : IConfigurationAccess
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private ConfigurationAccess(string path)
        {
            XDocument document = XDocument.Load(path);
            foreach (XElement add in document.Root.Elements("appSettings").Elements("add"))
            {
                values[(string)add.Attribute("key")] = (string)add.Attribute("value");
            }
        }

        /// <summary>
        /// Loads the file at path; a missing or unreadable file throws. The flag is taken and not used.
        /// </summary>
        public static IConfigurationAccess GetConfigurationInstance(string path, bool readOnly)
        {
            return new ConfigurationAccess(path);
        }

        /// <summary>
        /// Returns the value, or null where the key is missing.
        /// </summary>
        public string GetValue(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
