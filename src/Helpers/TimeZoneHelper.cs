/*
 * Gets the current server time through one of two requests, falling back to
 * App.TORRONIXServerTime.CurrentDateTime when a call fails.
 */
using ZenvoLix.API;
using ZenvoLix.API.Requests;
using ZenvoLix.API.Responses;
using ZenvoLix.Models;
using System;
using System.Threading.Tasks;

namespace ZenvoLix.Helpers
{
    public class TimeZoneHelper
    {
        /// <summary>
        /// Falls back to the locally held App.TORRONIXServerTime value on any failure, so callers
        /// cannot tell a live server time from the fallback.
        /// </summary>
        public async Task<DateTime> GetServerTime()
        {
            var serverTime = new GetServerTimeRequest();
            try
            {
                var response = await ApiClient.Dispatch<GetServerTimeResponse>(serverTime);
                // A null response or null content throws here and returns the fallback.
                return response.Content.ServerDate;
            }
            catch (Exception )
            {
                return App.TORRONIXServerTime.CurrentDateTime;
            }
        }

        public async Task<DateTime> GetServerTimeString()
        {
            var serverTime = new GetServerTimeStringRequest();
            try
            {
                var response = await ApiClient.Dispatch<ServerTimeString>(serverTime);
                // The string is parsed with the current culture's date format, so a format
                // mismatch throws and takes the fallback; a null ServerDateTime parses to
                // DateTime.MinValue instead of failing.
                return Convert.ToDateTime(response.Content.ServerDateTime);
            }
            catch (Exception)
            {
                return App.TORRONIXServerTime.CurrentDateTime;
            }
        }
    }
}
