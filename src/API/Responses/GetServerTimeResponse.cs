/*
 * Result shape for GetServerTimeRequest: the server's date and time.
 */
namespace ZenvoLix.API.Responses;

public class GetServerTimeResponse
{
    public DateTime ServerDate { get; set; }
}
