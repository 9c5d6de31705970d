/*
 * Tests the genome region readers and their data model. AEDFileReader is checked for header,
 * metadata and region parsing, and BedFileReader for version, array type and species. The tests
 * also cover GenomeFileUtilities validation messages, property storage in GenomeData and
 * GenomeRegion, and conversion between chromosome names and indexes. Files are written into a
 * temporary folder for each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Utilities.Tests
{
    public class GenomeFileTests
    {
        /// <summary>
        /// Each column reads as prefix:name(type); the tests expect, for example, name "category"
        /// and type "aed:String" for the fifth column. A file without these headers is rejected.
        /// </summary>
        private const string AedHeader = "bio:sequence(aed:String)\tbio:start(aed:Integer)\tbio:end(aed:Integer)\taed:name(aed:String)\taed:category(aed:String)\tbio:score(aed:Integer)\n";

        /// <summary>
        /// Metadata rows leave the first three columns empty and carry a name and a value. The
        /// USCSGenomeVersion row sets GenomeVersion, and other rows become entries such as
        /// "creator: lab". The "other" line stops reading, so chr3 is never reached.
        /// </summary>
        private const string AedText = "#%created_by=test\n" + AedHeader +
            "\t\t\tUSCSGenomeVersion\thg19\t\n" +
            "\t\t\tcreator\tlab\t\n" +
            "chr1\t100\t200\tregA\tgain\t5\n" +
            "chr2_random\t300\t400\tregB\tloss\t7\n" +
            "chrX\t10\t20\tregC\tgain\t9\n" +
            "other\t1\t2\tregD\tgain\t1\n" +
            "chr3\t1\t2\tregE\tgain\t1\n";

        [Fact]
        public void AedFileIsReadWithRegionsPropertiesAndMetadata()
        {
            using (TempFolder folder = new TempFolder())
            {
                AEDFileReader reader = new AEDFileReader();
                Assert.True(reader.Open(folder.Write("regions.aed", AedText)));

                Assert.Equal("hg19", reader.GenomeVersion);
                Assert.Equal(new[] { "#%created_by=test" }, reader.Comments);
                Assert.Equal(new[] { "creator: lab" }, reader.MetaDataProperties);
                // Reading stops at the first line whose chromosome doesn't start with chr.
                Assert.Equal(new[] { "regA", "regB", "regC" }, reader.Data.GenomeList.Select(r => r.RegionDesc));
                // Chromosomes are stored as indexes: "chr2_random" gives "2" and "chrX" gives
                // "24".
                Assert.Equal(new[] { "1", "2", "24" }, reader.Data.GenomeList.Select(r => r.Chr));

                GenomeRegion region = reader.Data.GenomeList[1];
                Assert.Equal(300, region.StartPosition);
                // Property indexes count from the column after the name: category is 0 and score
                // is 1, so index 1 of regB is "7".
                Assert.Equal("7", reader.Data.GetPropertyValue(region, 1));
                Assert.Equal("loss", reader.Data.GetPropertyValue(region, "aed:category(aed:String)"));
                Assert.Equal("category", reader.Data.propertyDetail["aed:category(aed:String)"].Name);
                Assert.Equal("aed:String", reader.Data.propertyDetail["aed:category(aed:String)"].Type);

                // A trailing blank line after the regions doesn't make Open fail.
                Assert.True(new AEDFileReader().Open(folder.Write("blank.aed", AedHeader + "chr1\t1\t2\tr\tgain\t1\n\n")));
            }
        }

        [Fact]
        public void AedReaderValidatedThenOpenedHoldsItsRegions()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = folder.Write("regions.aed", AedText);
                AEDFileReader reader = new AEDFileReader();
                reader.ValidateFile(file);
                // Validation alone leaves GenomeList empty; only Open fills it.
                Assert.Empty(reader.Data.GenomeList);

                reader.Open(file);
                Assert.Equal(3, reader.Data.GenomeList.Count);
                Assert.Equal("gain", reader.Data.GetPropertyValue(reader.Data.GenomeList[0], "aed:category(aed:String)"));
            }
        }

        [Fact]
        public void AedFileWithWrongHeaderIsRejected()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = folder.Write("bad.aed", "chrom\tstart\tend\tname\nchr1\t1\t2\tr\n");
                // The reader throws a plain Exception, so the test matches on the message text.
                Exception ex = Assert.Throws<Exception>(() => new AEDFileReader().Open(file));
                Assert.Contains("specific column headers", ex.Message);
            }
        }

        [Fact]
        public void BedFileIsReadWithVersionArrayTypeAndSpecies()
        {
            using (TempFolder folder = new TempFolder())
            {
                BedFileReader reader = new BedFileReader();
                // The "#%" header line gives hg19, and the track line's db=hg18 is expected not to
                // replace it.
                reader.Open(folder.Write("a.bed", "#%genome_version=hg19\n#%array_name=TestArray\n#%genome_species=Homo sapiens\ntrack name=x db=hg18\nchr1\t10\t20\tr1\nchrX\t5\t9\tr2\n"));

                Assert.Equal("hg19", reader.GenomeVersion);
                Assert.Equal("TestArray", reader.ArrayType);
                Assert.Equal("Homo sapiens", reader.Species);
                Assert.Equal(new[] { "1", "24" }, reader.Data.GenomeList.Select(r => r.Chr));
                Assert.Equal(20, reader.Data.GenomeList[0].EndPosition);
            }
        }

        [Fact]
        public void BedVersionComesFromTrackLineAndShortLinesThrow()
        {
            using (TempFolder folder = new TempFolder())
            {
                BedFileReader reader = new BedFileReader();
                // Without a "#%" version, db is taken from the track line, even when other values
                // there are quoted and contain spaces.
                reader.Open(folder.Write("b.bed", "track name=\"my regions\" db=hg38 description=\"x\"\nchr2\t1\t5\tr1\n"));
                Assert.Equal("hg38", reader.GenomeVersion);

                reader = new BedFileReader();
                // Browser and track lines are skipped, and the trailing blank line adds no region,
                // leaving only r1.
                reader.Open(folder.Write("d.bed", "browser position chr2:1-5\ntrack db=hg19\nchr2\t1\t5\tr1\n\n"));
                Assert.Equal(new[] { "r1" }, reader.Data.GenomeList.Select(r => r.RegionDesc));

                string shortFile = folder.Write("c.bed", "chr2\t1\t5\n");
                // Three columns fall short of the four needed, so Open throws.
                Exception ex = Assert.Throws<Exception>(() => new BedFileReader().Open(shortFile));
                Assert.Contains("minimum of 4 columns", ex.Message);
            }
        }

        [Fact]
        public void GenomeFilesAreCheckedByExtensionAndContent()
        {
            using (TempFolder folder = new TempFolder())
            {
                GenomeFileUtilities utilities = new GenomeFileUtilities();
                string version = null;
                string message = null;

                // The extension check ignores case, so ".BED" passes, and the version is returned
                // by ref.
                Assert.True(utilities.ValidateGenomeFile(folder.Write("a.BED", "#%genome_version=hg19\nchr1\t1\t2\tr\n"), ref version, ref message));
                Assert.Equal("hg19", version);
                Assert.True(utilities.ValidateGenomeFile(folder.Write("a.aed", AedText), ref version, ref message));
                Assert.Equal("hg19", version);

                Assert.False(utilities.ValidateGenomeFile(folder.Write("data.txt", "x"), ref version, ref message));
                Assert.Contains("does not have a valid extension", message);
                Assert.False(utilities.ValidateGenomeFile(folder.Write("empty.bed", ""), ref version, ref message));
                Assert.Contains("does not contain data", message);
                // An AED file holding only its header is reported as empty rather than rejected
                // for its format.
                Assert.False(utilities.CheckAEDFile(folder.Write("empty.aed", AedHeader), ref version, ref message));
                Assert.Contains("is empty", message);
                // Given a two-column line, CheckBedFile returns false with a message instead of
                // throwing as Open does.
                Assert.False(utilities.CheckBedFile(folder.Write("short.bed", "chr1\t1\n"), ref version, ref message));
                Assert.Contains("could not be read", message);
            }
        }

        [Fact]
        public void GenomeDataHoldsRegionsAndProperties()
        {
            // Each property is given as key, name, type and position index.
            GenomeData data = new GenomeData(new List<GenomeProperty> { new GenomeProperty("p:a", "a", "String", 0), new GenomeProperty("p:b", "b", "String", 1) });

            Assert.True(data.AddRegion("1", 1, 10, "r1"));
            // Plain strings fill properties by position, while key/value pairs on the next line
            // are placed by property key.
            Assert.True(data.AddRegion("1", 20, 30, "r2", new List<string> { "x", "y" }));
            Assert.True(data.AddRegion("24", 5, 6, "r3", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("p:b", "z") }));
            // "r1" already exists on chromosome 1, so it is refused on chromosome 2 as well:
            // region descriptions are expected to be unique across all chromosomes.
            Assert.False(data.AddRegion("2", 1, 2, "r1"));

            Assert.Equal(new[] { "r1", "r2" }, data.GetGenomeDataForChromosome("1").Select(r => r.RegionDesc));
            // An unknown chromosome gives an empty collection, not an exception.
            Assert.Empty(data.GetGenomeDataForChromosome("2"));
            Assert.Equal(new[] { "r3" }, data.GetRegionsByChromosome("24").Select(r => r.RegionDesc));

            GenomeRegion r3 = data.GetRegionsByChromosome("24")[0];
            Assert.Equal("z", data.GetPropertyValue(r3, "p:b"));
            // Only p:b was set for r3, so index 0 is empty. Index 2 lies past the two properties
            // and unknown keys also give empty strings.
            Assert.Equal(string.Empty, data.GetPropertyValue(r3, 0));
            Assert.Equal(string.Empty, data.GetPropertyValue(r3, 2));
            Assert.Equal(string.Empty, data.GetPropertyValue(r3, "p:unknown"));
            data.AddRegion("2", 40, 50, "r6", new List<string> { "x" });
            // r6 holds one positional value, so p:b at index 1 has none and comes back empty.
            Assert.Equal(string.Empty, data.GetPropertyValue(data.GetRegionsByChromosome("2")[0], "p:b"));

            Exception ex = Assert.Throws<Exception>(() => data.AddRegion("1", 1, 2, "r4", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("p:c", "v") }));
            Assert.Contains("property p:c could not be found", ex.Message);
            // An empty chromosome name is rejected with an exception.
            Assert.Throws<Exception>(() => data.AddRegion("", 1, 2, "r5"));
        }

        [Fact]
        public void GenomeRegionPlacesNamedPropertiesAtTheirIndexes()
        {
            List<GenomeProperty> detail = new List<GenomeProperty> { new GenomeProperty("p:a", "a", "String", 0), new GenomeProperty("p:b", "b", "String", 1), new GenomeProperty("p:c", "c", "String", 2) };
            // Here the pairs are matched by property name ("a", "c"), not by key as in AddRegion,
            // and unset slots stay empty: {"1", "", "3"}.
            GenomeRegion region = new GenomeRegion("1", 1, 2, "r", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("c", "3"), new KeyValuePair<string, string>("a", "1") }, detail);
            Assert.Equal(new[] { "1", string.Empty, "3" }, region.Properties);

            Exception ex = Assert.Throws<Exception>(() => new GenomeRegion("1", 1, 2, "r", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("d", "4") }, detail));
            Assert.Contains("property d could not be found", ex.Message);
        }

        [Fact]
        public void ChromosomeNamesAndIndexesConvert()
        {
            Assert.Equal("24", ChomosomeParser.ConvertChromosomeNameToIndex("chrX"));
            Assert.Equal("25", ChomosomeParser.ConvertChromosomeNameToIndex("chrY"));
            Assert.Equal("7", ChomosomeParser.ConvertChromosomeNameToIndex("chr7"));
            // Chromosome names map to indexes: X to 24, Y to 25 and M to "0"; numbered chromosomes
            // keep their number.
            Assert.Equal("0", ChomosomeParser.ConvertChromosomeNameToIndex("chrM"));

            Assert.Equal("X", ChomosomeParser.ConvertChromosomeToName("24"));
            Assert.Equal("Y", ChomosomeParser.ConvertChromosomeToName("25"));
            Assert.Equal("7", ChomosomeParser.ConvertChromosomeToName("7"));
            // An index with no name gives an empty string.
            Assert.Equal(string.Empty, ChomosomeParser.ConvertChromosomeToName("26"));
        }
    }
}
