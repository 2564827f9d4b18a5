/*
 * GETs the active employees from ClockIn active-employees; an error reply leaves Content null, not
 * an empty list.
 */
using ZenvoLix.Models;

namespace ZenvoLix.API.Requests;

public class GetActiveEmployeesRequest : ApiRequest<List<Employee>>
{
    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/active-employees";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Get;
    }
}
