using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Utilities;

namespace Zensaro.WorkflowFramework
{
    public class DelimitedFileWriter
    {
        // Properties
        /// <summary>
        /// Write the delimited file to the working 
        /// project folder.
        /// 
        /// The equivalent to the parameter FileFullName.
        /// </summary>
        public string FileFullName { private get; set; }
        public string Message { get; private set; }

        // Constructor
        public DelimitedFileWriter(string wfParamFileName = null)
        {
            FileFullName = wfParamFileName;
        }


        /// <summary>
        /// Given a list of what will become the columns (in order) with lists for each
        /// column write a tab delimited file to the provided location.
        /// </summary>
        public bool Write(IList<KeyValuePair<string, IList<string>>> filesTable)
        {
            // Writes a header row of column names and then one row per value of the first column.
            // A shorter later column throws and is reported as DelimitedWriteError, while extra
            // values in longer columns are dropped.
            try
            {
                if (string.IsNullOrWhiteSpace(FileFullName))
                {
                    Message = MessageResource.DelimitedNoFileName;
                    return false;
                }


                // Checked before opening, so a missing permission is reported with the folder name
                // instead of as a general write error.
                if (!UtilitiesHelper.CheckUserHasWriteAccess(FileFullName))
                {
                    Message = string.Format(MessageResource.DelimitedNoWriteAccess,
                        Path.GetDirectoryName(FileFullName));
                    return false;
                }


                using (var propertyTableStream = new StreamWriter(FileFullName, false, Encoding.Default))
                {
                    var sb = new StringBuilder();

                    sb.AppendLine(string.Join("\t", filesTable.Select(kvp => kvp.Key)));
                    // The file has already been created or emptied by this point, so zero columns
                    // leaves an empty file.
                    if (filesTable.Count <= 0) throw new Exception(MessageResource.DelimitedNoColumns);
                    var length = filesTable[0].Value.Count;
                    for (var i = 0; i < length; i++)
                    {
                        // Null, empty or whitespace cells are written as a single space.
                        sb.AppendLine(string.Join("\t", filesTable.Select(kvp =>
                                string.IsNullOrWhiteSpace(kvp.Value[i])?
                                " " : kvp.Value[i])));
                    }

                    // Because the last row already ends with a line break, WriteLine leaves a
                    // blank line at the end of the file.
                    propertyTableStream.WriteLine(sb.ToString());
                    return true;
                }

            }
            catch (Exception)
            {
                Message = MessageResource.DelimitedWriteError;
                return false;
            }
        }

    }
}
