// Stands in for WURFL's IDevice (not served by any registry).
namespace WURFL
{
    /// <summary>
    /// A device found for a user agent: answers its capabilities by name.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// The capability's value ("true"/"false" for the is_ ones), or null when the data file doesn't name it.
        /// </summary>
        string GetCapability(string name);
    }
}
