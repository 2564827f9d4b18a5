/*
 * Login result: success flag, server error text, token and the logged-in Employee.
 */
using ZenvoLix.Models;

namespace ZenvoLix.API.Responses;

public class LoginResponse
{
    public bool isAuthSuccessful { get; set; }
    public string errorMessage { get; set; }
    public string token { get; set; }
    public Employee user { get; set; }
}
