/*
 * Sends one tablet log entry to the server and returns the server's status; on failure it shows
 * the exception in an alert and returns null.
 */
using ZenvoLix.API;
using ZenvoLix.API.Requests;
using ZenvoLix.API.Responses;
using System;
using System.Threading.Tasks;

namespace ZenvoLix.Helpers
{
    public class LoggingHelper
    {
        public async Task<StatusResponse> AddTabletLog(string username, string workcenter, DateTime date, string description, string note)
        {

            // TabletId joins the two names with " - ", so "u1" and "wc2" give "u1 - wc2".
            var tabletLoggingRequest = new AddTableLogRequest()
            {
                TabletId = username + " - " + workcenter,
                Date = date,
                Description = description,
                Note = note
            };
            try
            {
                var response = await ApiClient.Dispatch<StatusResponse>(tabletLoggingRequest);
                return response;
            }
            catch (Exception e)
            {
                // Needs Application.Current.MainPage to be set.
                await Application.Current.MainPage.DisplayAlert("Error - AddTabletLog", e.ToString(), "Ok");
                return null;
            }
        }
    }
}
