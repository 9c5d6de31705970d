/*
 * Checks an AED or BED file with the matching reader's ValidateFile, chosen by file extension. The
 * result is returned as a bool, and the genome version and any error message are passed back
 * through ref parameters.
 */
using System;
using System.IO;

namespace Utilities
{
    public class GenomeFileUtilities
    {
        public bool ValidateGenomeFile(string fileName, ref string fileVersion, ref string message)
        {
            fileVersion = string.Empty;
            message = string.Empty;
            // The name is lowercased before the extension is taken, so ".AED" and ".Bed" are
            // accepted; any other extension fails with a message.
            string ext = Path.GetExtension(fileName.ToLower());
            if (ext == ".aed")
            {
                return CheckAEDFile(fileName, ref fileVersion, ref message);
            }
            else if (ext == ".bed")
            {
                return CheckBedFile(fileName, ref fileVersion, ref message);
            }
            message = string.Format("The file {0} does not have a valid extension.  Files must have either a '.AED' or '.BED' extension.", fileName);
            return false;
        }


        public bool CheckAEDFile(string fileName, ref string aedFileVersion, ref string message)
        {
            AEDFileReader ar = new AEDFileReader();
            message = string.Empty;
            try
            {
                ar.ValidateFile(fileName);
                // The parse can succeed without any row starting with "chr", for example a file
                // that holds only a header and metadata; that case is reported as empty.
                if (!ar.hasData)
                {
                    message = string.Format("The file {0} is empty", fileName);
                    return false;
                }
                // This stays null when the file gives no genome version.
                aedFileVersion = ar.GenomeVersion;
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        public bool CheckBedFile(string fileName, ref string bedFilehgVersion, ref string message)
        {
            BedFileReader br = new BedFileReader();
            message = string.Empty;
            try
            {
                br.ValidateFile(fileName);
                if (!br.hasData)
                {
                    message = string.Format("The file {0} does not contain data", fileName);
                    return false;
                }
                bedFilehgVersion = br.GenomeVersion;
                return true;
            }
            catch (Exception)
            {
                message = string.Format("The file {0} could not be read.  Please select a different file.", fileName);
                return false;
            }
        }
    }
}
