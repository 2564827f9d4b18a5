/*
 * Does the same for IApiNoStatusReturnRequest: a Dispatch extension sends the request through this
 * class's own shared HttpClient, with no cancellation, and returns the bare result.
 */
using ZenvoLix.API.Requests;
using ZenvoLix.API.Responses;
using System.Threading;

namespace ZenvoLix.API;

public static class ApiClientNoStatusReturn
{
    private static readonly HttpClient Client;

    static ApiClientNoStatusReturn()
    {
        Client = new HttpClient();
    }

    public static Task<T> Dispatch<T>(this IApiNoStatusReturnRequest<T> request)
    {
        return request.Dispatch(Client, CancellationToken.None);
    }
}
