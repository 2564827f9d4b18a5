/*
 * Contract for requests whose Dispatch returns the bare result with no status wrapper.
 */
using ZenvoLix.API.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoLix.API.Requests;

public interface IApiNoStatusReturnRequest<T>
{
    Task<T> Dispatch(HttpClient client, CancellationToken token);
}
