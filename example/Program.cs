/*
 * Checks the single file named on the command line, opens it with a reader chosen by its
 * extension, and prints the genome version followed by one line per chromosome with its region
 * count. The exit code is 2 for a wrong argument count, 1 when validation fails (its message is
 * printed to standard output), and 0 otherwise.
 */
using System;
using System.IO;
using Utilities;

namespace Example
{
    /// <summary>
    /// Checks a .bed or .aed file, then prints its genome version and its number of regions for each
    /// chromosome.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <file.bed|file.aed>");
                return 2;
            }

            string fileName = args[0];
            // Both are passed by ref below, so they must be assigned first; validation overwrites
            // them.
            string version = string.Empty;
            string message = string.Empty;
            if (!new GenomeFileUtilities().ValidateGenomeFile(fileName, ref version, ref message))
            {
                Console.WriteLine(message);
                return 1;
            }

            IGenomeFileReader reader;
            // The extension is lower-cased, so "a.BED" takes the bed reader; any other extension
            // that passed validation goes to the AED reader.
            if (Path.GetExtension(fileName).ToLower() == ".bed")
            {
                reader = new BedFileReader();
            }
            else
            {
                reader = new AEDFileReader();
            }
            reader.Open(fileName);

            Console.WriteLine(string.Format("Genome version: {0}", reader.GenomeVersion));
            foreach (string chromosome in reader.Data.GenomeByChromosome.Keys)
            {
                // Keys are chromosome indexes, so "24" prints as "X".
                Console.WriteLine(string.Format("{0}\t{1}", ChomosomeParser.ConvertChromosomeToName(chromosome), reader.Data.GenomeByChromosome[chromosome].Count));
            }
            return 0;
        }
    }
}
