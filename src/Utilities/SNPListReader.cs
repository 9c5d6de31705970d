/*
 * Reads a text list of probeset IDs into memory and checks its format as it goes. Open hands the
 * work to OpenFile, which sets FileName, Comments and SnpList, so read those only after Open
 * returns. Lines starting with "#" go to Comments wherever they appear. The first other line must
 * be the header "probeset_id" in any letter case. Each later line must be one distinct ID with no
 * tab. Any failure surfaces as a plain Exception carrying the message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Utilities
{
    public class SNPListReader
    {
        public string FileName { get; private set; }
        public List<string> SnpList { get; private set; }
        public List<string> Comments { get; private set; }

        /// <summary>
        /// Returns true on success and throws on every failure, so it never returns false.
        /// </summary>
        public bool Open(string fileName)
        {
            try
            {
                OpenFile(fileName, true);
                return true;
            }
            catch (Exception e)
            {
                // Rewrapping keeps only the message, so callers cannot catch by exception type.
                throw new Exception(e.Message);
            }
        }

        private void OpenFile(string fileName, bool storeData)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception(string.Format("The file {0} does not exist", fileName));
            }
            
            FileName = fileName;
            // Comments is reset on each call, but SnpList is only replaced after the whole file
            // passes, so a failed reopen can leave FileName and Comments from the new file beside
            // SnpList from an earlier one.
            Comments = new List<string>();

            string inString = string.Empty;
            bool headerDoneParsing = false;
            StreamReader reader = null;

            Dictionary<string, bool> snpDictionary = new Dictionary<string, bool>();

            try
            {
                using (reader = new StreamReader(FileName, Encoding.Default))
                {
                    while ((inString = reader.ReadLine()) != null)
                    {
                        if (inString.StartsWith("#"))
                        {
                            Comments.Add(inString);
                            continue;
                        }

                        if (!headerDoneParsing)
                        {
                            // Lowercasing lets "ProbeSet_ID" or "PROBESET_ID" pass, but any spaces
                            // around the text make the header fail.
                            string probeToCheck = inString.ToLower();

                            if (probeToCheck != "probeset_id")
                            {
                                throw new Exception(IxmelorResource.SNPListImproperFormat);
                            }

                            headerDoneParsing = true;
                            continue;
                        }

                        string[] items = inString.Split(new char[] { '\t' });

                        // A tab splits the line into two or more items, so "SNP_A-1\t0.5" is
                        // rejected and only bare IDs are accepted.
                        if (items.Count() > 1)
                        {
                            throw new Exception(IxmelorResource.SNPListImproperFormat);
                        }

                        // Whole lines are compared with case sensitivity, so "snp1" and "SNP1"
                        // count as different IDs.
                        if (snpDictionary.ContainsKey(inString))
                        {
                            throw new Exception(string.Format("Duplicate probesets were found in the list. {0} has more than one probeset ID on a line.", FileName));
                        }
                        else
                        {
                            snpDictionary.Add(inString, true);
                        }
                    }
                }

                // A file holding only comments and the header reaches this point with no keys and
                // is rejected.
                if (snpDictionary.Keys.Count < 1)
                {
                    throw new Exception(string.Format("{0} does not include valid probeset ids", FileName));
                }

                SnpList = snpDictionary.Keys.ToList();
            }
            catch (IOException)
            {
                // Read errors are turned into the shared file-open message, formatted with the
                // requested file name.
                throw new Exception(string.Format(IxmelorResource.GenomeFileOpenFailure, fileName));
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }



}
