/*
 * Reads a tab-separated BED file and adds each data row to a GenomeData instance as a region. It
 * takes the genome version, array name and species from "#%key=value" comments, and falls back to
 * the first "track" line for the version. Open stores the regions; ValidateFile makes the same
 * pass but only checks column counts and sets hasData and the header fields. Later track lines,
 * browser lines and blank lines are passed over without effect.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Utilities
{
    public class BedFileReader: IGenomeFileReader
    {
        public string FileName { get; private set; }
        public string ArrayType { get; private set; }
        public string GenomeVersion { get; private set; }
        /// <summary>
        /// Holds the first track line seen in the file.
        /// </summary>
        public string track { get; set; }
        public string Species { get; private set; }
        public GenomeData Data { get; private set; }
        /// <summary>
        /// Set once any data row with at least four columns is read, even when regions are not
        /// stored.
        /// </summary>
        public bool hasData = false;

        public void ValidateFile(string fileName)
        {
            OpenFile(fileName, false);
        }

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
                throw new Exception(ex.Message);
            }
        }


        private void OpenFile(string fileName, bool storeData)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception(string.Format("The file {0} does not exist", fileName));
            }

            FileName = fileName;
            string line = string.Empty;

            StreamReader reader = null;
            // Ensures only the first track line is parsed for a version; later track lines fall
            // into the skip branch below.
            bool readTrackHeader = false;

            try
            {
                Data = new GenomeData();
                using (reader = new StreamReader(FileName, Encoding.Default))
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Every line starting with "#" goes to StoreComment, which acts only on
                        // three exact keys and ignores all other lines.
                        if (line.StartsWith("#"))
                        {
                            StoreComment(line);
                        }
                        else if (line.StartsWith("track") && !readTrackHeader)
                        {
                            //parse the track line to determine the genome version
                            readTrackHeader = true;
                            track = line;
                            ParseTrackLine(track);
                        }
                        else if (line.StartsWith("track") || line.StartsWith("browser") || String.IsNullOrWhiteSpace(line))
                        {
                            //later track lines, browser lines and blank lines hold no regions
                        }
                        else
                        {
                            string[] values = line.Split('\t');

                            // Any data row with fewer than four columns fails the whole file;
                            // columns after the fourth are never read.
                            if (values.Count() < 4)
                            {
                                throw new Exception(string.Format("Bed files are required to have a minimum of 4 columns for each data line.  {0} does not have the required number of columns for one or more lines.", fileName));
                            }
                            hasData = true;
                            if (storeData)
                            {
                                // Unlike the AED reader, the chromosome name is passed on as
                                // written, with no "chr" check and no underscore trimming. A
                                // region whose name was already added is skipped, and a
                                // non-integer coordinate throws.
                                Data.AddRegion(ChomosomeParser.ConvertChromosomeNameToIndex(values[0]), Convert.ToInt32(values[1]), Convert.ToInt32(values[2]), values[3]);
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                throw new Exception(string.Format(IxmelorResource.GenomeFileOpenFailure, fileName));
            }
            catch (Exception ex)
            {
                // The exception is rethrown with only its message; the type and stack trace are
                // not kept.
                throw new Exception(ex.Message);
            }
            finally
            {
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
        /// Use regex to parse the "track" line in a .bed file to find the desired hg version
        /// </summary>
        private bool ParseTrackLine(string str)
        {
            // Lowercases the line, takes the text from the first "db" anywhere in it, and matches
            // the first key=value pair, where the value is either quoted or runs to the next
            // whitespace. For example, 'track name=x db=hg19' gives "db=hg19", so the version is
            // "hg19". Because of the lowercasing, the stored version is always lowercase.
            if (String.IsNullOrEmpty(str)) return false;
            string lowerLine = str.ToLower();
            if (lowerLine.Contains("db"))
            {
                int dbIndex = lowerLine.IndexOf("db");
                string targetstr = lowerLine.Substring(dbIndex);

                var keyValuePattern = new Regex(@"([^=\s]+)=((?:""[^""]*"")|(?:\S+))");

                // If nothing matches, Value is empty; IndexOf then returns -1 and Substring(0)
                // also leaves the version empty.
                targetstr = keyValuePattern.Match(targetstr).Value;
                targetstr = targetstr.Replace("\"", "");
                // A "#%genome_version" comment read before this line takes priority; one read
                // after it overwrites the track value in StoreComment.
                if (string.IsNullOrEmpty(GenomeVersion))
                {
                    GenomeVersion = targetstr.Substring(targetstr.IndexOf("=") + 1);
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Splits on '=' and acts only when there are exactly two parts, so a value that itself
        /// contains '=' is ignored. Keys are compared exactly, including the "#%" prefix, and
        /// values are trimmed.
        /// </summary>
        private void StoreComment(string comment)
        {
            string[] values = comment.Split('=');
            if (values.Count() == 2)
            {
                switch (values[0])
                {
                    case "#%genome_version":
                        GenomeVersion = values[1].Trim();
                        break;
                    case "#%array_name":
                    	ArrayType = values[1].Trim();
                    	break;
                    case "#%genome_species":
                        Species = values[1].Trim();
                        break;
                }
            }
        }
    }
}
