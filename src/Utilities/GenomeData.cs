/*
 * Stores genome regions both in insertion order and grouped by chromosome. A name index keeps
 * region names unique: every AddRegion overload builds a GenomeRegion and passes it to
 * AddRegionToData, which drops any region whose name is already present. propertyDetail maps a
 * property id to a position in each region's Properties list, and GetPropertyValue uses that map
 * to find a value by id or by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public class GenomeData
    {
        /// <summary>
        /// Keyed by property id (the full header text for AED columns); each entry's Index is the
        /// position of that property in GenomeRegion.Properties.
        /// </summary>
        public Dictionary<string, GenomeProperty> propertyDetail = new Dictionary<string, GenomeProperty>();
        /// <summary>
        /// Maps a region name to its index in GenomeList and is the only duplicate check. The field
        /// initializer also covers the constructor that takes properties, which does not assign it.
        /// </summary>
        private Dictionary<string, int> regionList = new Dictionary<string, int>();

        public List<GenomeRegion> GenomeList { get; private set; }
        public Dictionary<string, List<GenomeRegion>> GenomeByChromosome { get; private set; }

        public GenomeData()
        {
            GenomeByChromosome = new Dictionary<string, List<GenomeRegion>>();
            GenomeList = new List<GenomeRegion>();
            regionList = new Dictionary<string, int>();
        }


        /// <summary>
        /// Properties are keyed by Id, so a repeated Id makes Dictionary.Add throw.
        /// </summary>
        public GenomeData(List<GenomeProperty> properties)
        {
            GenomeByChromosome = new Dictionary<string, List<GenomeRegion>>();
            GenomeList = new List<GenomeRegion>();
            foreach (GenomeProperty gp in properties)
            {
                propertyDetail.Add(gp.Id, gp);
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller change this data. An
        /// unknown chromosome gets a new empty list.
        /// </summary>
        public List<GenomeRegion> GetGenomeDataForChromosome(string chromosome)
        {
            if (GenomeByChromosome.ContainsKey(chromosome))
            {
                return GenomeByChromosome[chromosome];
            }

            return new List<GenomeRegion>();
        }


        /// <summary>
        /// The name check comes first, so a repeated name is rejected even on another chromosome:
        /// adding "r1" on one chromosome and then "r1" on a second returns false the second time.
        /// Otherwise the region is appended to both collections, and its GenomeList position is
        /// recorded.
        /// </summary>
        private bool AddRegionToData(GenomeRegion gr)
        {
            if (regionList.ContainsKey(gr.RegionDesc))
            {
                //the region already exists in the genome data, we can skip adding it again.
                return false;
            }

            if (!GenomeByChromosome.ContainsKey(gr.Chr))
            {
                GenomeByChromosome.Add(gr.Chr, new List<GenomeRegion>());
            }
            GenomeByChromosome[gr.Chr].Add(gr);
            GenomeList.Add(gr);
            regionList.Add(gr.RegionDesc, GenomeList.Count - 1);
            return true;
        }

        /// <summary>
        /// An index at or beyond the list's count gives an empty string instead of throwing.
        /// </summary>
        public string GetPropertyValue(GenomeRegion gr, int index)
        {
            if (gr.Properties.Count <= index)
            {
                return string.Empty;
            }
            return gr.Properties[index];
        }

        /// <summary>
        /// An unknown property id, or a region with no property values, gives an empty string;
        /// otherwise the property's Index is looked up by position.
        /// </summary>
        public string GetPropertyValue(GenomeRegion gr, string propertyName)
        {
            if (gr.Properties.Count < 1)
            {
                return string.Empty;
            }
            if (propertyDetail.ContainsKey(propertyName))
            {
                GenomeProperty gp = propertyDetail[propertyName];
                return GetPropertyValue(gr, gp.Index);
            }
            return string.Empty;
        }

        /// <summary>
        /// Scans GenomeList and returns a new list in insertion order, the same order as the
        /// matching GenomeByChromosome entry.
        /// </summary>
        public List<GenomeRegion> GetRegionsByChromosome(string chromosome)
        {
            return GenomeList.Where(r => r.Chr == chromosome).ToList();
        }

        public bool AddRegion(string chromosome, int startPosition, int endPosition, string description)
        {
            GenomeRegion gr = new GenomeRegion(chromosome, startPosition, endPosition, description);
            return AddRegionToData(gr);
        }

        public bool AddRegion(string chromosome, int startPosition, int endPosition, string description, List<string> properties)
        {
            try
            {
                if (regionList.ContainsKey(description))
                {
                    return false;
                }
                GenomeRegion gr = new GenomeRegion(chromosome, startPosition, endPosition, description);
                // The caller's list is stored as the same object, so later changes to that list
                // show up in the region.
                gr.Properties = properties;
                return AddRegionToData(gr);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public bool AddRegion(string chromosome, int startPosition, int endPosition, string description, List<KeyValuePair<string, string>> properties)
        {
            try
            {
                if (regionList.ContainsKey(description))
                {
                    return false;
                }
                GenomeRegion gr = new GenomeRegion(chromosome, startPosition, endPosition, description);
                if (properties != null)
                {
                    // Starts with one empty string per known property and puts each pair at its
                    // property's Index. For example, with three properties and the pair ("b","x")
                    // where b has Index 1, the result is ["", "x", ""]. An unknown key throws, and
                    // the outer catch rethrows its message.
                    gr.Properties = Enumerable.Repeat(string.Empty, propertyDetail.Count).ToList();
                    foreach (KeyValuePair<string, string> genomeProperty in properties)
                    {
                        if (!propertyDetail.ContainsKey(genomeProperty.Key))
                        {
                            throw new Exception(string.Format("The genome region {0} could not be created because the property {1} could not be found", description, genomeProperty.Key));
                        }
                        GenomeProperty gp = propertyDetail[genomeProperty.Key];
                        gr.Properties[gp.Index] = genomeProperty.Value;
                    }
                }
                return AddRegionToData(gr);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
