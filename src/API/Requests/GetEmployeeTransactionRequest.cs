/*
 * POSTs an employee id, a start/end date range and payPeriodId as JSON to
 * transactions-by-employee, then reads the reply as a list of Transaction; on an error reply
 * Content is null.
 */
using ZenvoLix.Models;
using System.Net.Http;

namespace ZenvoLix.API.Requests;

public class GetEmployeeTransactionRequest : ApiRequest<List<Transaction>>
{
    public int? employeeId { get; set; }
    public DateTime startDate { get; set; }
    public DateTime endDate { get; set; }
    public string payPeriodId { get; set; }
    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/transactions-by-employee";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
