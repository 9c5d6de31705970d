/*
 * Tests CalvinFileReader against a generic data file written byte by byte in big-endian order:
 * magic byte, version, two int32 fields, then a header of strings and parameters, followed by its
 * parent headers. One test reads the array type, a single parameter by name and all parameters
 * across the nested headers. The other checks that a file that is not generic data gives empty
 * results rather than an exception.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace Utilities.Tests
{
    public class CalvinFileReaderTests
    {
        private static void WriteInt(Stream s, int value)
        {
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(bytes, value);
            s.Write(bytes, 0, 4);
        }

        private static void WriteString(Stream s, string value)
        {
            // The prefix is the character count; with ASCII this equals the byte count, which the
            // reader uses as its read length.
            WriteInt(s, value.Length);
            s.Write(Encoding.ASCII.GetBytes(value));
        }

        private static void WriteWString(Stream s, string value)
        {
            // The prefix counts characters, and the reader multiplies it by two to get the UTF-16
            // byte length.
            WriteInt(s, value.Length);
            s.Write(Encoding.BigEndianUnicode.GetBytes(value));
        }

        private static void WriteParameter(Stream s, string name, byte[] value, string mimeType)
        {
            WriteWString(s, name);
            // For the value, the prefix is a byte count, not a character count.
            WriteInt(s, value.Length);
            s.Write(value);
            WriteWString(s, mimeType);
        }

        private static void WriteHeaderStart(Stream s, int parameterCount)
        {
            WriteString(s, "zensaro-calvin-multi-data");
            WriteString(s, "0000-1111");
            WriteWString(s, "2026-12-13T10:00:00Z");
            WriteWString(s, "en-US");
            WriteInt(s, parameterCount);
        }

        /// <summary>
        /// Writes a CHP header: the file's own header with two text parameters, and one parent header
        /// with an int32 parameter.
        /// </summary>
        private static string WriteChpFile(TempFolder folder)
        {
            string file = Path.Combine(folder.Path, "sample.chp");
            using (FileStream s = File.Create(file))
            {
                // The magic byte 59 and version 1 are checked by the reader; the two ints that
                // follow, a group count and a position, are skipped.
                s.WriteByte(59);
                s.WriteByte(1);
                WriteInt(s, 1);
                WriteInt(s, 0);
                WriteHeaderStart(s, 2);
                // The trailing nulls are trimmed by the reader, so the expected array type is
                // "TestArray-1".
                WriteParameter(s, "zensaro-array-type", Encoding.BigEndianUnicode.GetBytes("TestArray-1\0\0"), "text/plain");
                WriteParameter(s, "zensaro-algorithm", Encoding.ASCII.GetBytes("Genotyping\0"), "text/ascii");
                // One parent header follows immediately; its own parent count of 0, written last,
                // ends the recursion.
                WriteInt(s, 1);
                WriteHeaderStart(s, 1);
                // Read as a big-endian int32, FF FF FF FE is -2.
                WriteParameter(s, "zensaro-scan-count", new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, "text/x-calvin-integer-32");
                WriteInt(s, 0);
            }
            return file;
        }

        [Fact]
        public void ChpHeaderParametersAreRead()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = WriteChpFile(folder);

                Assert.Equal("TestArray-1", CalvinFileReader.GetArrayType(file));
                // The name is asked for in upper case but stored in lower case, and it sits in the
                // parent header, so the lookup both ignores case and searches parent headers.
                Assert.Equal("-2", CalvinFileReader.GetParameterValue(file, "ZENSARO-SCAN-COUNT"));
                Assert.Equal(string.Empty, CalvinFileReader.GetParameterValue(file, "missing"));
                // The dictionary holds the parameters of the file's own header and of its parent
                // header.
                Assert.Equal(new Dictionary<string, string>
                {
                    { "zensaro-array-type", "TestArray-1" },
                    { "zensaro-algorithm", "Genotyping" },
                    { "zensaro-scan-count", "-2" }
                }, CalvinFileReader.GetAllHeaderParameters(file));
            }
        }

        [Fact]
        public void FileThatIsNotGenericDataAnswersEmpty()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The first byte here is not 59, so opening fails; the reader is expected to
                // answer empty, not throw.
                string file = folder.Write("plain.chp", "not a chp file");
                Assert.Equal(string.Empty, CalvinFileReader.GetArrayType(file));
                Assert.Equal(string.Empty, CalvinFileReader.GetParameterValue(file, "zensaro-array-type"));
                Assert.Empty(CalvinFileReader.GetAllHeaderParameters(file));
            }
        }
    }
}
