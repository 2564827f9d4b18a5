/*
 * GETs the server time from timestudy server-time-string and unwraps the reply into
 * ServerTimeString; apart from path and result type it matches GetServerTimeRequest.
 */
using ZenvoLix.API.Responses;
using ZenvoLix.Models;
using Microsoft.Maui.Graphics;
using System;
using System.Net.Http;

namespace ZenvoLix.API.Requests
{
    public class GetServerTimeStringRequest : ApiRequest<ServerTimeString>
    {
        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Get;
        }
        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/server-time-string";
            return builder;
        }
    }
}
