/*
 * Keeps string key/value pairs in an XML file named by StoredInformationFileName inside a given
 * directory, as Parameter elements with key and value attributes under a Parameters root. Every
 * write reads the current pairs through GetAllStoredStoredItems, builds a whole new document from
 * them plus or minus the requested values, and saves over the file. All methods swallow errors: a
 * missing or unreadable file reads as an empty list, and a failed write is silent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Utilities
{
    public static class StoredInformationFile
    {
        /// <summary>
        /// Public and not readonly, so assigning it changes the file that every method reads and
        /// writes.
        /// </summary>
        public static string StoredInformationFileName = "SavedInformation.xml";

        /// <summary>
        /// Filters the full list with an exact, case-sensitive key match and keeps file order;
        /// repeated values come back once per stored entry.
        /// </summary>
        public static List<string> GetStoredItemsForKey(string path, string key)
        {
            List<KeyValuePair<string, string>> itemList = GetAllStoredStoredItems(path);

            List<string> matchItems = new List<string>();

            foreach (KeyValuePair<string,string> kvp in itemList)
            {
                if (kvp.Key == key)
                {
                    matchItems.Add(kvp.Value);
                }
            }

            return matchItems;
        }

        public static List<KeyValuePair<string, string>> GetAllStoredStoredItems(string path)
        {
            List<KeyValuePair<string,string>> itemList = new List<KeyValuePair<string,string>>();

            string fullPath = Path.Combine(path, StoredInformationFileName);
            try
            {
                if (File.Exists(fullPath))
                {
                    XPathDocument storedConfigFile = new XPathDocument(fullPath);
                    XPathNavigator nav = storedConfigFile.CreateNavigator();

                    // The path is relative to the document root, so only Parameter children of a
                    // top-level Parameters element are read; other layouts give an empty list.
                    XPathNodeIterator nodes = nav.Select("Parameters/Parameter");

                    foreach (XPathNavigator node in nodes)
                    {
                        // XPathNavigator.GetAttribute returns an empty string for a missing
                        // attribute, so such an element still yields a pair.
                        itemList.Add(new KeyValuePair<string,string>(node.GetAttribute("key", string.Empty), node.GetAttribute("value", string.Empty)));
                    }
                }
            }
            catch
            {
                //Eat this error
            }

            return itemList;
        }

        /// <summary>
        /// Values are added without checking for existing pairs, so adding ("k", "a") twice stores
        /// it twice. If the existing file cannot be parsed, the saved file holds only the new
        /// values.
        /// </summary>
        public static void AddItemsToStoredFile(string path, string key, List<string> values)
        {
            try
            {
                List<KeyValuePair<string, string>> currentlySavedItems = GetAllStoredStoredItems(path);

                XElement parameters;
                // The version attribute is written on every save, whatever the file held before.
                XDocument d = new XDocument( new XDeclaration("1.0", "utf-8", "yes"), parameters = new XElement("Parameters", new XAttribute("version", "1.1")));

                //First add the existing in file
                foreach (KeyValuePair<string, string> kvp in currentlySavedItems)
                {
                    XElement element = new XElement("Parameter", new XAttribute("key", kvp.Key), new XAttribute("value", kvp.Value));
                    parameters.Add(element);
                }

                //Then add the new values
                foreach (string value in values)
                {
                    XElement element = new XElement("Parameter", new XAttribute("key", key), new XAttribute("value", value));
                    parameters.Add(element);
                }

                d.Save(Path.Combine(path, StoredInformationFileName));

            }
            catch
            {
                //Eat the error
            }
        }

        /// <summary>
        /// Wraps the value in a one-item list and reuses the list-based removal.
        /// </summary>
        public static void RemoveItemFromStoredFile(string path, string key, string value)
        {
            List<string> values = new List<string>();
            values.Add(value);
            RemoveItemsFromStoredFile(path, key, values);
        }

        /// <summary>
        /// Drops every stored entry whose key and value both match, including duplicates. For
        /// example, with pairs (k,a), (k,b), (k,a) and values [a], only (k,b) is kept. The file is
        /// rewritten even when nothing matches.
        /// </summary>
        public static void RemoveItemsFromStoredFile(string path, string key, List<string> values)
        {
            try
            {
                List<KeyValuePair<string, string>> currentlySavedItems = GetAllStoredStoredItems(path);

                XElement parameters;
                XDocument d = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), parameters = new XElement("Parameters", new XAttribute("version", "1.1")));

                bool addItem = true;

                //Add the existing in file, skipping the values to remove
                foreach (KeyValuePair<string, string> kvp in currentlySavedItems)
                {
                    // Reset for each entry so a match on one entry does not drop the entries that
                    // follow it.
                    addItem = true;

                    if (kvp.Key == key)
                    {
                        foreach (string value in values)
                        {
                            if (value == kvp.Value)
                            {
                                addItem = false;
                                break;
                            }
                        }
                    }
                    if (addItem)
                    {
                        XElement element = new XElement("Parameter", new XAttribute("key", kvp.Key), new XAttribute("value", kvp.Value));
                        parameters.Add(element);
                    }
                }

                d.Save(Path.Combine(path, StoredInformationFileName));
            }
            catch
            {
                //Eat the error
            }
        }
    }
}
