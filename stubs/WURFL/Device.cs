// Stands in for a WURFL device (not served by any registry): one entry of the data file.
using System.Collections.Generic;

namespace WURFL
{
    /// <summary>
    /// A device of the data file: the tokens its user agent holds and its capabilities.
    /// </summary>
    internal class Device : IDevice
    {
        public Device(string[] tokens, Dictionary<string, string> capabilities)
        {
            Tokens = tokens;
            Capabilities = capabilities;
        }

        /// <summary>
        /// Every one of these must occur in a user agent (case-insensitively) for the device to answer it.
        /// </summary>
        public string[] Tokens { get; private set; }

        public Dictionary<string, string> Capabilities { get; private set; }

        public string GetCapability(string name)
        {
            string value;
            return Capabilities.TryGetValue(name, out value) ? value : null;
        }
    }
}
