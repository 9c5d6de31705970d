// Stand-in for the maker's CHP-file library (Zensaro.Data.Calvin), which can't be had here. It parses
// the header of a Calvin generic data file: the file header, then the generic data header with its
// parameters and its parent headers, nested to any depth. All numbers are big-endian. The data groups
// after the header are not read.
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Zensaro.Data.Calvin
{
    public class Parameter
    {
        public string Name { get; set; }
        public string ValueString { get; set; }
    }

    public class DataHeader
    {
        public List<Parameter> Parameters { get; private set; }
        public List<DataHeader> ParentDataHeaders { get; private set; }

        public DataHeader()
        {
            Parameters = new List<Parameter>();
            ParentDataHeaders = new List<DataHeader>();
        }
    }

    public class CalvinData
    {
        public DataHeader DataHeader { get; set; }
    }

    public static class CalvinProcessor
    {
        private const byte Magic = 59;
        private const byte Version = 1;

        /// <summary>
        /// Reads the file header and the generic data header; a stream that does not start with the
        /// magic byte 59 and version 1 throws.
        /// </summary>
        public static void OpenCalvinData(Stream stream, out CalvinData calvinData)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (reader.ReadByte() != Magic || reader.ReadByte() != Version)
            {
                throw new InvalidDataException("The file is not a Calvin generic data file.");
            }

            // Number of data groups and the file position of the first one.
            ReadInt32(reader);
            ReadInt32(reader);

            calvinData = new CalvinData();
            calvinData.DataHeader = ReadDataHeader(reader);
        }

        private static DataHeader ReadDataHeader(BinaryReader reader)
        {
            DataHeader header = new DataHeader();

            // Data type id, unique file id, creation date and time, locale.
            ReadString(reader);
            ReadString(reader);
            ReadWString(reader);
            ReadWString(reader);

            int parameterCount = ReadInt32(reader);
            for (int i = 0; i < parameterCount; i++)
            {
                string name = ReadWString(reader);
                byte[] value = ReadBytes(reader, ReadInt32(reader));
                string mimeType = ReadWString(reader);
                header.Parameters.Add(new Parameter { Name = name, ValueString = ToValueString(value, mimeType) });
            }

            int parentCount = ReadInt32(reader);
            for (int i = 0; i < parentCount; i++)
            {
                header.ParentDataHeaders.Add(ReadDataHeader(reader));
            }

            return header;
        }

        private static string ToValueString(byte[] value, string mimeType)
        {
            switch (mimeType)
            {
                case "text/plain":
                    return Encoding.BigEndianUnicode.GetString(value).TrimEnd('\0');
                case "text/ascii":
                    return Encoding.Latin1.GetString(value).TrimEnd('\0');
                case "text/x-calvin-integer-8":
                    return ((sbyte)value[0]).ToString(CultureInfo.InvariantCulture);
                case "text/x-calvin-unsigned-integer-8":
                    return value[0].ToString(CultureInfo.InvariantCulture);
                case "text/x-calvin-integer-16":
                    return BinaryPrimitives.ReadInt16BigEndian(value).ToString(CultureInfo.InvariantCulture);
                case "text/x-calvin-unsigned-integer-16":
                    return BinaryPrimitives.ReadUInt16BigEndian(value).ToString(CultureInfo.InvariantCulture);
                case "text/x-calvin-integer-32":
                    return BinaryPrimitives.ReadInt32BigEndian(value).ToString(CultureInfo.InvariantCulture);
                case "text/x-calvin-unsigned-integer-32":
                    return BinaryPrimitives.ReadUInt32BigEndian(value).ToString(CultureInfo.InvariantCulture);
                case "text/x-calvin-float":
                    return BinaryPrimitives.ReadSingleBigEndian(value).ToString(CultureInfo.InvariantCulture);
                default:
                    return string.Empty;
            }
        }

        private static byte[] ReadBytes(BinaryReader reader, int count)
        {
            byte[] bytes = reader.ReadBytes(count);
            if (bytes.Length != count)
            {
                throw new EndOfStreamException();
            }
            return bytes;
        }

        private static int ReadInt32(BinaryReader reader)
        {
            return BinaryPrimitives.ReadInt32BigEndian(ReadBytes(reader, 4));
        }

        private static string ReadString(BinaryReader reader)
        {
            return Encoding.Latin1.GetString(ReadBytes(reader, ReadInt32(reader)));
        }

        private static string ReadWString(BinaryReader reader)
        {
            return Encoding.BigEndianUnicode.GetString(ReadBytes(reader, ReadInt32(reader) * 2));
        }
    }
}
