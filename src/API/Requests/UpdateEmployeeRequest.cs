/*
 * Updates an employee by POSTing these properties as one JSON object to update-employee, then
 * unwraps the reply into the updated Employee. It has CreateEmployeeRequest's fields plus userId
 * and employeeStatusId, which the create request does not send.
 */
using ZenvoLix.Models;
using System.Net.Http;

namespace ZenvoLix.API.Requests;

public class UpdateEmployeeRequest : ApiRequest<Employee>
{
    public int? userId { get; set; }
    public string username { get; set; }
    public string name { get; set; }
    public string awsUserId { get; set; }
    public int? departmentId { get; set; }
    public int? scheduleTemplateId { get; set; }
    public string firstName { get; set; }
    public string lastName { get; set; }
    public int? homeWorkcenterId { get; set; }
    public int? employeeNumber { get; set; }
    public string category { get; set; }
    public string badgeNumber { get; set; }
    public int? employeeStatusId { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/update-employee";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
