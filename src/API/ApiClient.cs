/*
 * Gives each IApiRequest a Dispatch extension that sends it through one shared HttpClient, created
 * once in the static constructor, with no cancellation.
 */
using ZenvoLix.API.Requests;
using ZenvoLix.API.Responses;
using System.Threading;

namespace ZenvoLix.API;

public static class ApiClient
{
    private static readonly HttpClient Client;

    static ApiClient()
    {
        Client = new HttpClient();
    }

    public static Task<StatusResponse<T>> Dispatch<T>(this IApiRequest<T> request)
    {
        return request.Dispatch(Client, CancellationToken.None);
    }
}
