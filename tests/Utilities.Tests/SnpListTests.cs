/*
 * Checks the probe-set list reader against small files written into a throwaway folder. A
 * well-formed list yields its ids in file order, with comment lines kept apart. Each malformed or
 * absent file makes Open throw a plain Exception whose message names the problem, rather than
 * returning false.
 */
using System;
using System.IO;
using Xunit;

namespace Utilities.Tests
{
    public class SnpListTests
    {
        [Fact]
        public void ProbeListGivesItsIdsAndComments()
        {
            using (TempFolder folder = new TempFolder())
            {
                SNPListReader reader = new SNPListReader();
                // Comment lines beginning with # may come before the header and among the ids. The
                // header is written "ProbeSet_ID" here and "probeset_id" below, and both are
                // accepted.
                Assert.True(reader.Open(folder.Write("list.txt", "#made by test\nProbeSet_ID\nSNP_A-1\n#late\nSNP_A-2\n")));

                // Neither the header nor the "#late" comment appears among the ids.
                Assert.Equal(new[] { "SNP_A-1", "SNP_A-2" }, reader.SnpList);
                Assert.Equal(new[] { "#made by test", "#late" }, reader.Comments);
            }
        }

        [Fact]
        public void BadProbeListsGiveTheirMessages()
        {
            using (TempFolder folder = new TempFolder())
            {
                string headerOnly = folder.Write("header.txt", "probeset_id\n");
                Assert.Contains("does not include valid probeset ids", Assert.Throws<Exception>(() => new SNPListReader().Open(headerOnly)).Message);

                string wrongHeader = folder.Write("wrong.txt", "probe\nSNP_A-1\n");
                Assert.Contains("First entry in SNP must be probeset_id", Assert.Throws<Exception>(() => new SNPListReader().Open(wrongHeader)).Message);

                // A tab on an id line counts as a second column, and only one column is allowed.
                string tab = folder.Write("tab.txt", "probeset_id\nSNP_A-1\tx\n");
                Assert.Contains("not formatted properly", Assert.Throws<Exception>(() => new SNPListReader().Open(tab)).Message);

                string duplicate = folder.Write("dup.txt", "probeset_id\nSNP_A-1\nSNP_A-1\n");
                Assert.Contains("Duplicate probesets", Assert.Throws<Exception>(() => new SNPListReader().Open(duplicate)).Message);

                // The path is built but the file is never written.
                string missing = Path.Combine(folder.Path, "none.txt");
                Assert.Contains("does not exist", Assert.Throws<Exception>(() => new SNPListReader().Open(missing)).Message);
            }
        }
    }
}
