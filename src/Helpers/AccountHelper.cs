using ZenvoLix.API;
using ZenvoLix.API.Requests;
using ZenvoLix.Models;

namespace ZenvoLix.Helpers
{
    /// <summary>
    /// The signed-in account: its stored token and the sign-in by AWS user id.
    /// </summary>
    public class AccountHelper
    {
        /// <summary>
        /// The stored token, or null when there is none or the store can't be read, so calls go
        /// on without one.
        /// </summary>
        public async Task<string> GetTokenAsync()
        {
            try
            {
                return await SecureStorage.GetAsync("Token");
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Employee> AWSLogin(string awsUserId)
        {
            try
            {
                var response = await ApiClient.Dispatch(new AWSLoginRequest() { awsUserId = awsUserId });
                return response.Content;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
