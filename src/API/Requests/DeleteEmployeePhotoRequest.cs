/*
 * POSTs photoId as JSON to delete-employee-photo and reads the reply as a bool. On any error reply
 * Content is false, bool's default.
 */
using ZenvoLix.Models.Dto;
using System.Net.Http;

namespace ZenvoLix.API.Requests;

public class DeleteEmployeePhotoRequest : ApiRequest<bool>
{
    public int photoId { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/delete-employee-photo";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
