/*
 * Contract for a reader that validates and opens a file, then exposes its GenomeData and
 * descriptive strings.
 */
namespace Utilities
{
    public interface IGenomeFileReader
    {
        string ArrayType { get; }
        string FileName { get; }
        string GenomeVersion { get; }
        void ValidateFile(string fileName);
        bool Open(string fileName);
        GenomeData Data { get; }
        string Species { get; }
    }
}
