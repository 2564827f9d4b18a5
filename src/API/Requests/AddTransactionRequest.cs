/*
 * Records one clock transaction by POSTing all of these properties as a single JSON object to
 * add-transaction, then unwraps the reply into a Transaction. The three DateTimes and originId are
 * non-nullable, so they always hold a value; the ids, review fields, location and coordinates are
 * nullable and may be left unset.
 */
using ZenvoLix.Models;
using ZenvoLix.Models.Dto;
using System.Net.Http;

namespace ZenvoLix.API.Requests;

public class AddTransactionRequest : ApiRequest<Transaction>
{
    public int? employeeId { get; set; }
    public DateTime transactionDateTime { get; set; }
    public DateTime roundedDateTime { get; set; }
    public DateTime modifiedDateTime { get; set; }
    public string payPeriodId { get; set; }
    public string categoryId { get; set; }
    public int originId { get; set; }
    public string originNotes { get; set; }
    public TransactionTypes transactionTypeId { get; set; }
    public string transactionReviewStatusId { get; set; }
    public string? reviewedBy { get; set; }
    public string? reviewedDate { get; set; }
    public int? locationId { get; set; }
    public double? latitude { get; set; }
    public double? longitude { get; set; }

    protected override UriBuilder GetUriBuilder()
    {
        var builder = base.GetUriBuilder();
        builder.Path = "/api/ClockIn/add-transaction";
        return builder;
    }

    protected override HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }
}
