/*
 * Reads a tab-separated AED file one line at a time. It keeps "#%" lines as comments, requires a
 * fixed four-column header, and turns each data row into a region stored in a GenomeData instance.
 * Open and ValidateFile both run OpenFile: ValidateFile skips storing regions but still sets
 * hasData, GenomeVersion and the metadata lists. Header columns after the fourth become
 * GenomeProperty entries whose Index matches the position of that column's value in each region's
 * property list. Rows with empty start and end columns carry metadata instead of regions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Utilities
{
    public class AEDFileReader : IGenomeFileReader
    {
        public string FileName { get; private set; }
        public string ArrayType { get; private set; }
        public string GenomeVersion { get; private set; }
        public string Species { get; private set; }
        public List<string> Comments { get; private set; }
        public List<string> MetaDataProperties { get; private set; }
        public GenomeData Data { get; private set; }
        /// <summary>
        /// Set once the header line passes VerifyHeader. Until then, every line that is not a "#%"
        /// comment or blank is treated as the header, so the first such line must be the header.
        /// </summary>
        private bool colHeaderFound;
        /// <summary>
        /// Set when a row starting with "chr" is read, whether or not regions are stored;
        /// GenomeFileUtilities reads it to decide whether the file holds any data.
        /// </summary>
        public bool hasData = false;


        /// <summary>
        /// Open the file an read the contents.
        /// </summary>
        /// <param name="fileName">The full path for the file</param>
        /// <returns>true when the file was read</returns>
        public bool Open(string fileName)
        {
            try
            {
                OpenFile(fileName, true);
                return true;
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception that carries only the message built in OpenFile,
                // which already names the file.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Runs the same parse with storeData false. The header, metadata rows, column counts and
        /// the "chr" prefix are checked, but coordinates are not converted to integers, so
        /// non-numeric positions only fail in Open.
        /// </summary>
        public void ValidateFile(string fileName)
        {
            OpenFile(fileName, false);
        }

        private void OpenFile(string fileName, bool storeData)
        {
            // These are recreated on every call, so a reader used for a second file does not keep
            // the first file's regions, comments or properties.
            Data = new GenomeData();
            Comments = new List<string>();
            MetaDataProperties = new List<string>();
            colHeaderFound = false;
            if (!File.Exists(fileName))
            {
                throw new Exception(string.Format("The file {0} does not exist", fileName));
            }

            FileName = fileName;
            string line = string.Empty;

            StreamReader reader = null;
            string chr = string.Empty;

            try
            {
                using (reader = new StreamReader(FileName, Encoding.Default))
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Only lines starting with "#%" are comments; a line starting with a
                        // single "#" and some other character goes on to the header or data
                        // branches below.
                        if (line.StartsWith("#%"))
                        {
                            Comments.Add(line);
                        }
                        else if (String.IsNullOrWhiteSpace(line))
                        {
                            //blank lines hold no regions
                        }
                        else if (!colHeaderFound)
                        {
                            // A header mismatch throws here, and the general catch below wraps the
                            // error with the file name.
                            colHeaderFound = VerifyHeader(line);
                            if (!colHeaderFound)
                            {
                                throw new Exception("The specific column headers expected in AED files were not found.");
                            }
                            // Property columns must be registered before any data row, because
                            // each row's values are matched to them by position.
                            AddPropertyDetails(line);
                        }
                        else
                        {
                            //threre should be at least one property plus the 4 required columns for each line
                            //AED lines can end in '\t' resulting in an extra empty value in the last position END
                            string[] values = line.Split('\t');

                            // A metadata row has at least five values with empty start and end
                            // columns; values[3] is the key and values[4] the value. For example,
                            // the row "\t\t\tsomeKey\tx" adds "someKey: x" to MetaDataProperties.
                            // The version key is matched with Contains, not equality.
                            if (values.Count() >= 5 && (String.IsNullOrEmpty(values[1])) && String.IsNullOrEmpty(values[2]))
                            {
                                if (values[3].Contains(IxmelorResource.APTUSCSGenomeVersionKey))
                                {
                                    GenomeVersion = values[4];
                                }
                                else
                                {
                                    MetaDataProperties.Add(values[3] + ": " + values[4]);
                                }
                            }
                            else
                            {
                                // A data row with exactly four values is accepted and gets an
                                // empty property list.
                                if (values.Count() < 4)
                                {
                                    throw new Exception(string.Format("AED files must have at least four columns for each data line. A line with {0} columns was detected.", values.Count().ToString()));
                                }

                                chr = values[0];
                                // The first data row that does not begin with "chr" ends the read.
                                // Every later line is ignored, including lines that begin with
                                // "chr" again; the finally block still runs.
                                if (!chr.StartsWith("chr"))
                                {
                                    return; //no more valid regions for mapping.
                                }
                                hasData = true;
                                if (storeData)
                                {
                                    // Everything from the first underscore on is dropped, so
                                    // "chr1_random" is converted as "chr1".
                                    if (chr.Contains("_"))
                                    {
                                        chr = chr.Substring(0, chr.IndexOf("_"));
                                    }

                                    List<string> properties = new List<string>();
                                    // Values are copied from the fifth column on, so properties[k]
                                    // lines up with the GenomeProperty whose Index is k. A
                                    // trailing tab adds an empty last value.
                                    for (int i = 4; i < values.Length; i++)
                                    {
                                        properties.Add(values[i]);
                                    }
                                    // If a coordinate is not an integer, Convert.ToInt32 throws
                                    // and the error is wrapped below. A row whose name is already
                                    // stored is skipped, because AddRegion returns false for it.
                                    Data.AddRegion(ChomosomeParser.ConvertChromosomeNameToIndex(chr), Convert.ToInt32(values[1]), Convert.ToInt32(values[2]), values[3], properties);
                                }
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                // I/O failures get the resource message with the file name. Every other failure,
                // including the ones thrown above, is wrapped with the file name and the original
                // message.
                throw new Exception(string.Format(IxmelorResource.GenomeFileOpenFailure, fileName));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("The following issue was detected with the AED file {0}: {1} \n\rPlease correct the issue or select a different AED file.", fileName, ex.Message));
            }
            finally
            {
                // The using block has already disposed the reader; any exception from this second
                // Close is ignored.
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Compares the first four tab-separated header values exactly and case-sensitively. If the
        /// first value differs, the || stops there and the method returns false. If the first value
        /// matches but the line has fewer than four values, indexing throws, and OpenFile wraps
        /// that error.
        /// </summary>
        private bool VerifyHeader(string header)
        {
            string[] values = header.Split('\t');
            if (values[0] != "bio:sequence(aed:String)" || values[1] != "bio:start(aed:Integer)" || values[2] != "bio:end(aed:Integer)" || values[3] != "aed:name(aed:String)")
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Each header column from the fifth on whose parsed name is not empty becomes a
        /// GenomeProperty. It is keyed by the full column text and gets Index i-4, so a skipped
        /// empty column still takes up a position. A repeated column text makes Dictionary.Add
        /// throw. Example: "...\tbio:state(aed:String)\t" yields one property "state" with Index 0;
        /// the trailing empty column is skipped.
        /// </summary>
        private void AddPropertyDetails(string header)
        {
            string[] values = header.Split('\t');
            for (int i = 4; i < values.Length; i++)
            {
                string type = string.Empty;
                string name = string.Empty;
                ParseColumnName(values[i], ref name, ref type);
                if (!String.IsNullOrEmpty(name))
                {
                    GenomeProperty gp = new GenomeProperty(values[i], name, type, (i - 4));
                    Data.propertyDetail.Add(values[i], gp);
                }
            }
        }


        /// <summary>
        /// Strips a leading "bio:" or "aed:" and splits at "(aed:", taking the type from after the
        /// "(" with any trailing ")" trimmed. For example, "bio:state(aed:String)" gives name
        /// "state" and type "aed:String". Without "(aed:", the type keeps the caller's empty value.
        /// </summary>
        private void ParseColumnName(string columnName, ref string name, ref string type)
        {
            name = columnName;
            if (name.StartsWith("bio:") || name.StartsWith("aed:"))
            {
                name = name.Substring(4);
            }
            int index = name.IndexOf("(aed:");
            if (index > -1)
            {
                type = name.Substring(index + 1);
                name = name.Substring(0, index);
                type = type.TrimEnd(')');
            }
        }
    }
}
