/*
 * Contract for requests dispatched with a status-and-message wrapper; ApiRequest implements it.
 */
using ZenvoLix.API.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoLix.API.Requests;

public interface IApiRequest<T>
{
    Task<StatusResponse<T>> Dispatch(HttpClient client, CancellationToken token);
}
