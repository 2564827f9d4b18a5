/*
 * GETs the schedule templates from ClockIn schedules; an error reply leaves Content null, not an
 * empty list.
 */
using ZenvoLix.Models;

namespace ZenvoLix.API.Requests;

internal class SchedulesReqeust : ApiRequest<List<ScheduleTemplate>>
{
    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/schedules";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Get;
    }
}
