using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// Ordered key/value pairs, all kept as strings in two parallel lists.
    /// </summary>
    public class ParameterSet : IEnumerable<Tuple<string, string>>
    {
        private List<string> m_keys = new List<string>();
        private List<string> m_values = new List<string>();

        public void Add(string key, string value)
        {
            m_keys.Add(key);
            m_values.Add(value);
        }

        public void Add(string key, int value)
        {
            Add(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sent as "true" or "false".
        /// </summary>
        public void Add(string key, bool value)
        {
            Add(key, value ? "true" : "false");
        }

        /// <summary>
        /// Rounded to the given number of decimal places, e.g. 0.456 with 2 gives "0.46".
        /// </summary>
        public void Add(string key, float value, int decimals)
        {
            Add(key, value.ToString("F" + decimals, CultureInfo.InvariantCulture));
        }

        public string[] KeysAsArray()
        {
            return m_keys.ToArray();
        }

        public string[] ValuesAsArray()
        {
            return m_values.ToArray();
        }

        public IEnumerator<Tuple<string, string>> GetEnumerator()
        {
            return new ParameterSetEnumerator(m_keys, m_values);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
