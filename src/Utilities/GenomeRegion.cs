/*
 * Holds a region's chromosome, start, end and name, which cannot change after construction,
 * together with a list of property values that can be replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class GenomeRegion : IGenomeRegion
    {
        public string Chr { get; private set; }
        public int EndPosition { get; private set; }
        public string RegionDesc { get; private set; }
        public int StartPosition { get; private set; }
        public List<string> Properties { get; set; }


        /// <summary>
        /// Each pair is placed at the position of the first entry in propertyDetail whose Name
        /// matches the pair's key; GenomeProperty.Index is not used, and an unknown name throws.
        /// This constructor does not reject a blank chromosome or name.
        /// </summary>
        public GenomeRegion(string chr, int startPostion, int endPosition, string regionDesc, List<KeyValuePair<string, string>> properties, List<GenomeProperty> propertyDetail)
        {
            Chr = chr;
            StartPosition = startPostion;
            EndPosition = endPosition;
            RegionDesc = regionDesc;
            Properties = new List<string>();
            if (properties != null)
            {
                Properties = Enumerable.Repeat(string.Empty, propertyDetail.Count).ToList();
                foreach (KeyValuePair<string, string> genomeProperty in properties)
                {
                    int i = propertyDetail.FindIndex(p => p.Name == genomeProperty.Key);
                    if (i < 0)
                    {
                        throw new Exception(string.Format("The genome region {0} could not be created because the property {1} could not be found", regionDesc, genomeProperty.Key));
                    }
                    Properties[i] = genomeProperty.Value;
                }
            }
        }

        public GenomeRegion(string chr, int startPostion, int endPosition, string regionDesc)
        {
            // A null or empty chromosome or name throws. Start and end are not compared, so an end
            // before the start is accepted.
            if (string.IsNullOrEmpty(chr) || string.IsNullOrEmpty(regionDesc))
            {
                throw new Exception("The chromosome and region description (id) may not be blank");
            }

            Chr = chr;
            StartPosition = startPostion;
            EndPosition = endPosition;
            RegionDesc = regionDesc;
            Properties = new List<string>();
        }
    }
}
