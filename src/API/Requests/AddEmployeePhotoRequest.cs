/*
 * POSTs employeeId, fileName and url as a JSON body to add-employee-photo; ApiRequest sends it
 * with the stored bearer token and deserializes the reply into an EmployeePhotoDto.
 */
using ZenvoLix.Models.Dto;
using System.Net.Http;

namespace ZenvoLix.API.Requests;

public class AddEmployeePhotoRequest : ApiRequest<EmployeePhotoDto>
{
    public int? employeeId { get; set; }
    public string fileName { get; set; }
    public string url { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/add-employee-photo";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
