// Stands in for WURFL's manager (not served by any registry): answers from a small XML data file of devices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WURFL
{
    /// <summary>
    /// Finds the device for a user agent: the first device of the data file whose tokens all occur in it; the
    /// file's last device, with no tokens, answers every other agent.
    /// </summary>
    internal class WURFLManager : IWURFLManager
    {
        private readonly List<Device> _devices;

        public WURFLManager(string dataFile)
        {
            _devices = XDocument.Load(dataFile).Root.Elements("device")
                .Select(d => new Device(
                    ((string)d.Attribute("match") ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries),
                    d.Elements("capability").ToDictionary(c => (string)c.Attribute("name"), c => (string)c.Attribute("value"))))
                .ToList();
        }

        public IDevice GetDeviceForRequest(string userAgent)
        {
            string agent = userAgent ?? string.Empty;
            return _devices.FirstOrDefault(d => d.Tokens.All(t => agent.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0));
        }
    }
}
