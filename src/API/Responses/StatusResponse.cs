/*
 * Outcome of a dispatched call: HTTP status, user-facing message and error flag.
 */
using System.Net;

namespace ZenvoLix.API.Responses;

public class StatusResponse
{
    public HttpStatusCode StatusCode { get; set; }
    public string Message { get; set; }
    public bool IsError { get; set; }
}
