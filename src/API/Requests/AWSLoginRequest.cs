/*
 * POSTs awsUserId as a JSON body to the ClockIn loginaws endpoint, and the base class unwraps the
 * reply into an Employee.
 */
using ZenvoLix.Models;

namespace ZenvoLix.API.Requests;

internal class AWSLoginRequest : ApiRequest<Employee > 
{
    public string awsUserId { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/loginaws";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
