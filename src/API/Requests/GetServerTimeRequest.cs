/*
 * GETs the server's current date and time from timestudy server-time and unwraps the reply into
 * GetServerTimeResponse; on a failed call Content is null.
 */
using ZenvoLix.API.Responses;
using System;
using System.Net.Http;

namespace ZenvoLix.API.Requests
{
    public class GetServerTimeRequest : ApiRequest<GetServerTimeResponse>
    {
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/server-time";
            return builder;
        }
    }
}
