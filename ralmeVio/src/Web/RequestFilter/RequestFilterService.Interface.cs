/*
 * Request filtering contracts: a status with explicit values 0 to 2, a validity check on a
 * request, and a loader of filter lists.
 */
using System.Collections.Generic;

namespace ralmeVio.Web.RequestFilter
{
    public enum RequestStatus
    {
        Allowed = 0,
        Denied = 1,
        TimeAllowed = 2,
    }

    public interface IRequestFilterService
    {
        bool ValidRequest(System.Web.HttpRequest request);
    }

    public interface IRequestFilters
    {
        List<RequestFilter> Load();
    }
}
