/*
 * Reads one app setting by POSTing Name as JSON to account/setting, then unwraps the reply into an
 * AppSetting.
 */
using ZenvoLix.Models;

namespace ZenvoLix.API.Requests;

public class GetAppSettingRequest : ApiRequest<AppSetting>
{
    public string Name { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "api/account/setting";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
