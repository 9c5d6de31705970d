using System;

namespace Utilities
{
    public class GenomeProperty
    {
        public GenomeProperty(string id, string name, string type, int index)
        {
            Id = id;
            Name = name;
            Type = type;
            Index = index;
        }

        /// <summary>
        /// Gets the value, for example bio:String
        /// </summary>
        /// <value>The value.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the id of the data, for example bio:sequence(aed:String)
        /// </summary>
        /// <value>The Id.</value>
        public string Id { get; private set; }
        public string Type { get; private set; }
        /// <summary>
        /// Zero-based position among the property columns (file column minus 4). It indexes
        /// GenomeRegion.Properties.
        /// </summary>
        public int Index { get; private set; }
    }
}
