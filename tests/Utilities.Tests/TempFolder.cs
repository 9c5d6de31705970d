using System;
using System.IO;

namespace Utilities.Tests
{
    /// <summary>
    /// A new folder under the system's temporary folder, removed with its files on Dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public string Path { get; private set; }

        public TempFolder()
        {
            Path = Directory.CreateTempSubdirectory("utilities-tests-").FullName;
        }

        /// <summary>
        /// Writes text to a file in the folder and returns its full path.
        /// </summary>
        public string Write(string name, string text)
        {
            string file = System.IO.Path.Combine(Path, name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// Writes a configuration file in the appSettings layout from key/value pairs.
        /// </summary>
        public string WriteConfig(string name, params string[] keysAndValues)
        {
            string settings = string.Empty;
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                settings += string.Format("<add key=\"{0}\" value=\"{1}\" />", keysAndValues[i], keysAndValues[i + 1]);
            }
            return Write(name, string.Format("<configuration><appSettings>{0}</appSettings></configuration>", settings));
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
