/*
 * POSTs a tablet log entry (TabletId, Date, Description, Note) as JSON to the timestudy
 * add-tablet-log endpoint. The reply is read as a StatusResponse, so callers get one nested inside
 * the outer StatusResponse<StatusResponse>.
 */
using ZenvoLix.API.Responses;
using System.Net.Http;

namespace ZenvoLix.API.Requests
{
    public class AddTableLogRequest : ApiRequest<StatusResponse>
    {
        public string TabletId { get; set; }
        public System.DateTime Date { get; set; }
        public string Description { get; set; }
        public string Note { get; set; }

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Path = "api/timestudy/add-tablet-log";
            return builder;
        }

        protected override HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }
    }
}
