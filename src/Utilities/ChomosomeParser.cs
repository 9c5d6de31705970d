using System;



namespace Utilities
{
    /// <summary>
    /// This class represent a Chromosome Parser configuration specific for GT software
    /// </summary>
    public static class ChomosomeParser
    {
        /// <summary>
        /// Converts a chromosome index into a string representation (ex. 24 -> X)
        /// </summary>
        /// <param name="chr">The index which is to be converted to a chrom string</param>
        /// <returns></returns>
        public static string ConvertChromosomeToName(string chr)
        {
            // The input must be numeric; "X" or "Y" here throws a FormatException rather than
            // mapping back.
            int ichr = Convert.ToInt32(chr);
            // Values 1 to 23 are returned unchanged, in their original text form, so "07" stays
            // "07".
            if (ichr < 24)
            {
                return chr;
            }
            else if (ichr == 24)
            {
                return "X";            
            }
            else if (ichr == 25)
            {
                return "Y";                
            }
            else
            {
                // Any index above 25 yields an empty name rather than an error.
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses a chromosome string into its corresponding bin index
        /// </summary>
        public static string ConvertChromosomeNameToIndex(string chromosomeName)
        {
            // Every "chr" is removed, so "chrX" becomes "X"; the match is case-sensitive, so
            // "Chr1" is left as it is.
            chromosomeName = chromosomeName.Replace("chr", "");
            byte numericChromo;

            if (chromosomeName.Equals("X"))
            {
                numericChromo = 24;
            }
            else if (chromosomeName.Equals("Y"))
            {
                numericChromo = 25;
            }
            else
            {
                // A name that is not a byte, such as "M" or "300", leaves the value at 0, so 0
                // marks an unknown chromosome.
                byte.TryParse(chromosomeName, out numericChromo);
            }

            return numericChromo.ToString();            
        }
    }    
}
