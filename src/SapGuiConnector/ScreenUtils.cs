/*
 * Indexes a SAP GUI screen's components for lookup. ScreenMap stores component ids both by name
 * and by name plus numeric type. It also holds string-keyed tree maps and a toggle button list,
 * which callers fill. TreeMap gives two-way lookup between tree node keys and their texts. Lookups
 * return null when nothing was added under a key, and errors during add or lookup are logged and
 * swallowed.
 */
using System.Collections.Generic;
using Microsoft.VisualBasic;
using NLog;
using System;

namespace SapGuiConnector
{
    class ScreenMap
    {
        static Logger logger = LogManager.GetCurrentClassLogger();

        private MultiMap nameToIds;
        private MultiMap nameTypeToIds;

        public Dictionary<String, TreeMap> trees;
        public List<ToggleButton> toggleButtons;
        public ScreenMap()
        {
            nameToIds = new MultiMap();
            nameTypeToIds = new MultiMap();
            trees = new Dictionary<string, TreeMap>();
            toggleButtons = new List<ToggleButton>();
        }

        /// <summary>
        /// Each id goes into both indexes, but if the first add throws, for example on a null name,
        /// the second is skipped and the error is only logged.
        /// </summary>
        public void Add(String name, int type, String id)
        {
            try
            {
                AddToNamesMap(name, id);
                AddToNameTypesMap(name, type, id);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while adding to screen-map. name=" + name + ", type=" + type + ", id=" + id, ex);
            }
        }

        private void AddToNamesMap(String name, String id)
        {
            nameToIds.Add(name, id);
        }

        private void AddToNameTypesMap(String name, int type, String id)
        {
            // For example, name "OK" with type 40 gives the key "OK***_TYPE_***40". A null name
            // gives only the separator and the type, because string concatenation treats null as
            // empty.
            String key = BuildKey(name, type);
            nameTypeToIds.Add(key, id);
        }

        private String BuildKey(string name, int type)
        {
            return name + "***_TYPE_***" + type;
        }

        public List<String> GetIdsByName(String name)
        {
            List<String> ids = null;
            try
            {
                ids = nameToIds.GetValues(name);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while get id from screen-map. name=" + name, ex);
            }
            // Returns null both for an unknown name and for a failed lookup.
            return ids;
        }

        public List<String> GetIdsByNameAndType(String name, int type)
        {
            List<String> ids = null;
            try
            {
                String key = BuildKey(name, type);
                ids = nameTypeToIds.GetValues(key);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error while get id from screen-map. name=" + name + ", type=" + type, ex);
            }
            return ids;
        }
    }

    public class ToggleButton : IEquatable<ToggleButton>
    {
        public String Name; // text on the button
        public String Id;
        public Boolean Open; // open or close

        public ToggleButton(String name, String id, Boolean open)
        {
            this.Name = name;
            this.Id = id;
            this.Open = open;
        }
        public Boolean Equals(ToggleButton other)
        {// based on same name only, one is enough to identify a button.
            if (String.Equals(this.Name ?? "", other.Name ?? "", StringComparison.Ordinal)) {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    class TreeMap
    {
        private MultiMap textToNodekeyMap;
        private MultiMap nodekeyToTextMap;

        public TreeMap()
        {
            textToNodekeyMap = new MultiMap();
            nodekeyToTextMap = new MultiMap();
        }

        /// <summary>
        /// Each pair is stored in both directions, and repeated node keys or texts add further
        /// entries rather than replacing earlier ones.
        /// </summary>
        public void AddToMap(String nodekey, String text)
        {
            if (text == null)
            {// make sure null to "" to avoid a null key
                text = "";
            }
            nodekeyToTextMap.Add(nodekey, text);
            textToNodekeyMap.Add(text, nodekey);
        }

        public List<String> GetTexts(String nodekey)
        {
            return nodekeyToTextMap.GetValues(nodekey);
        }

        public List<String> GetNodeKeys(String text)
        {
            // Nodes added with null text can be found by passing either null or "", while GetTexts
            // does no such mapping, so a null node key throws there.
            if (text == null)
            {// make sure null to "" to avoid a null key
                text = "";
            }
            return textToNodekeyMap.GetValues(text);
        }
    }
}
