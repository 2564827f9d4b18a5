/*
 * GETs the department list from ClockIn departments; as a GET it sends no body, only the query
 * string ApiRequest builds.
 */
using ZenvoLix.Models;

namespace ZenvoLix.API.Requests;

internal class DepartmentsReqeust : ApiRequest<List<Department>>
{
    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/departments";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Get;
    }
}
