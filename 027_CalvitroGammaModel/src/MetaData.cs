using System.Collections;
using System.Collections.Generic;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Free key/value entries of a document, data set or trace, kept in the order they were first set.
    /// </summary>
    public class MetaData : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> m_einträge = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Sets the value of a key; an existing entry keeps its place.
        /// </summary>
        public void Set(string key, string value)
        {
            for (int i = 0; i < m_einträge.Count; i++)
            {
                if (m_einträge[i].Key == key)
                {
                    m_einträge[i] = new KeyValuePair<string, string>(key, value);
                    return;
                }
            }
            m_einträge.Add(new KeyValuePair<string, string>(key, value));
        }

        /// <summary>
        /// The value of a key, or null when the key is not set.
        /// </summary>
        public string Get(string key)
        {
            foreach (var eintrag in m_einträge)
            {
                if (eintrag.Key == key)
                {
                    return eintrag.Value;
                }
            }
            return null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_einträge.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_einträge.GetEnumerator();
        }
    }
}
