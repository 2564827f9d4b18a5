/*
 * Adds the payload, which ApiRequest fills only for 200 and 201 replies.
 */
namespace ZenvoLix.API.Responses;

public class StatusResponse<T> : StatusResponse
{
    public T Content { get; set; }
}
