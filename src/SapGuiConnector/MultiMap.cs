/*
 * Maps each string key to a list of string values, kept in insertion order and including
 * duplicates.
 */
using System;
using System.Collections.Generic;

namespace SapGuiConnector
{
    class MultiMap
    {
        private Dictionary<String, List<String>> keyToValues;

        public MultiMap()
        {
            keyToValues = new Dictionary<String, List<String>>();
        }

        public void Add(String key, String value)
        {
            List<String> values = null;
            if (keyToValues.ContainsKey(key))
            {
                // The stored list is appended in place, so a list already returned by GetValues
                // also shows later additions.
                values = keyToValues[key];
            }
            else
            {
                values = new List<String>();
                keyToValues.Add(key, values);
            }

            values.Add(value);
        }

        /// <summary>
        /// Returns null rather than an empty list for an unknown key, and a null key makes the
        /// Dictionary throw.
        /// </summary>
        public List<String> GetValues(String key)
        {
            List<String> values = null;
            if (keyToValues.ContainsKey(key))
            {
                values = keyToValues[key];
            }

            return values;
        }

        public Boolean Contains(String key)
        {
            return keyToValues.ContainsKey(key);
        }
    }
}
