/*
 * POSTs username and password as JSON to ClockIn login and unwraps the reply into LoginResponse.
 * Like every ApiRequest, it also sends any stored bearer token.
 */
using ZenvoLix.API.Responses;

namespace ZenvoLix.API.Requests;

internal class LoginRequest : ApiRequest<LoginResponse>
{
    public string username { get; set; }
    public string password { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/login";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
