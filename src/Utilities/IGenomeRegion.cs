/*
 * Read-only contract for a chromosome region: start and end positions, a description and a string
 * property list.
 */
using System.Collections.Generic;

namespace Utilities
{
    public interface IGenomeRegion
    {
        string Chr { get; }
        int EndPosition { get; }
        string RegionDesc { get; }
        int StartPosition { get; }
        List<string> Properties { get; }
    }
}
