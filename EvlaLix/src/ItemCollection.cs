using System.Collections.Generic;

namespace EvlaLix
{
    /// <summary>
    /// The classes of head/style, name to CSS text. Names are kept in lower case, as Element looks
    /// them up; a class given twice keeps both texts, the later one last.
    /// </summary>
    public class ItemCollection
    {
        private Dictionary<string, string> items = new Dictionary<string, string>();

        public void Add(string key, string value)
        {
            key = key.Trim().ToLower();
            items[key] = items.ContainsKey(key) ? items[key] + ";" + value : value;
        }

        public bool Contains(string key)
        {
            return items.ContainsKey(key);
        }

        public string this[string key]
        {
            get { return items[key]; }
        }
    }
}
