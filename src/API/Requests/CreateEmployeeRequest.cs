/*
 * Creates an employee by POSTing these properties as one JSON object to create-employee, then
 * unwraps the reply into the new Employee. The property names, exactly as written, become the JSON
 * field names the server reads.
 */
using ZenvoLix.Models;
using System.Net.Http;

namespace ZenvoLix.API.Requests;

public class CreateEmployeeRequest : ApiRequest<Employee>
{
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

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/create-employee";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }

}
