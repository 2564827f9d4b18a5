/*
 * GETs the work centers from ClockIn get-workcenters into a list of WorkCenter; on any error reply
 * Content is null.
 */
using ZenvoLix.API.Responses;
using ZenvoLix.Models;

namespace ZenvoLix.API.Requests;

internal class WorkCentersRequest : ApiRequest<List<WorkCenter>>
{
    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/get-workcenters";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Get;
    }
}
