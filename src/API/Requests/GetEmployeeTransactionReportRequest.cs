/*
 * POSTs an employee id, a start/end date range and the showOnlyEmployee flag as JSON to
 * get-employee-transactions, then reads the reply as a list of TransactionReport rows.
 */
using ZenvoLix.Models;
using System.Net.Http;

namespace ZenvoLix.API.Requests;

public class GetEmployeeTransactionReportRequest : ApiRequest<List<TransactionReport>>
{
    public int? employeeId { get; set; }
    public DateTime startDate { get; set; }
    public DateTime endDate { get; set; }
    public bool showOnlyEmployee { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/get-employee-transactions";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
