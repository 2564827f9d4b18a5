/*
 * Fetches a named application setting from the server and returns its content; on any exception it
 * shows the error text in an alert and returns null.
 */
using System;
using System.Threading.Tasks;

using ZenvoLix.Models;
using ZenvoLix.Models.Dto;
using Newtonsoft.Json;
using ZenvoLix.API;
using ZenvoLix.API.Requests;

namespace ZenvoLix.Helpers
{
    public class SettingsHelper
    {
        public async Task<AppSetting> GetAppSetting(string name)
        {
            var getAppSetting = new GetAppSettingRequest()
            {
                Name = name
            };
            try
            {
                var response = await ApiClient.Dispatch<AppSetting>(getAppSetting);
                return response.Content;
            }
            catch (Exception e)
            {
                // Requires Application.Current.MainPage, and the full exception text, including
                // the stack trace, is shown to the user.
                await Application.Current.MainPage.DisplayAlert("Error - GetAppSetting", e.ToString(), "Ok");
                return null;
            }
        }
    }
}
