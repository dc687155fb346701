using System.Collections.Generic;

namespace LordeRix
{
    /// <summary>
    /// The texts of one language, by upper-case key.
    /// </summary>
    public class LocalisedTextResource
    {
        /// <summary>
        /// An empty table.
        /// </summary>
        public LocalisedTextResource()
        {
            Text = new Dictionary<string, string>();
        }

        /// <summary>
        /// A table of the given texts, with their keys made upper-case.
        /// </summary>
        public LocalisedTextResource(Dictionary<string, string> in_text)
            : this()
        {
            foreach (KeyValuePair<string, string> entry in in_text)
            {
                Text[entry.Key.ToUpperInvariant()] = entry.Value;
            }
        }

        public Dictionary<string, string> Text { get; private set; }
    }
}
