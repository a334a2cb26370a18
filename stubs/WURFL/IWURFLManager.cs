// Stands in for WURFL's IWURFLManager (not served by any registry).
namespace WURFL
{
    /// <summary>
    /// Device lookup by the user agent of a request.
    /// </summary>
    public interface IWURFLManager
    {
        IDevice GetDeviceForRequest(string userAgent);
    }
}
