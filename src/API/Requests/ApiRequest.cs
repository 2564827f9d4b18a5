/*
 * Base for every API call: a subclass supplies its path and HTTP method, and Dispatch builds the
 * URI, attaches a JSON body (POST/PUT) or a query string (GET), adds a bearer token, sends the
 * request and maps the reply into a StatusResponse<T>. Success replies are unwrapped from a Data
 * envelope when one is present. Error replies get a Message from the body or a fixed text, and
 * that message is shown to the user as an alert. Any exception becomes a 500-style error response
 * instead of being thrown.
 */
using ZenvoLix.API.Responses;
using ZenvoLix.Helpers;
using ZenvoLix.Models.Dto;
using System.Net;
using System.Web;

namespace ZenvoLix.API.Requests;

public abstract class ApiRequest<T> : IApiRequest<T>
{
    /// <summary>
    /// This is an explicit interface implementation, so callers reach it through
    /// IApiRequest&lt;T&gt;, for example through ApiClient's Dispatch extension, and not on the
    /// subclass directly.
    /// </summary>
    async Task<StatusResponse<T>> IApiRequest<T>.Dispatch(HttpClient client, CancellationToken token)
    {
        try
        {

            // GetUriBuilder calls GetHttpMethod itself, so a GET subclass already has its query
            // string when the body decision below runs.
            var requestUri = GetUriBuilder().Uri;
            var method = GetHttpMethod();
            using var request = new HttpRequestMessage
            {
                Method = method,
                RequestUri = requestUri,
            };

            // Only POST and PUT carry a body; a GET sends its properties in the query instead.
            if (method == HttpMethod.Post || method == HttpMethod.Put)
            {
                request.Content = GetHttpContent();
            }

            // The token is fetched on every dispatch. A null result is normalized to empty, and an
            // empty token means no Authorization header is sent.
            string authToken = await new AccountHelper().GetTokenAsync();

            if (String.IsNullOrEmpty(authToken))
            {
                authToken = "";
            }

            if (!String.IsNullOrEmpty(authToken))
            {
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer",
                    authToken);
            }

            using (var response = await client.SendAsync(request, token))
            {
                using (var responseContent = GetContent(response))
                {
                    // IsError starts false, and each status case below decides its final value.
                    var resp = new StatusResponse<T>();
                    resp.StatusCode = response.StatusCode;
                    resp.IsError = false;
                    Newtonsoft.Json.Linq.JObject o = null;

                    string responseString = await responseContent.ReadAsStringAsync();

                    switch (resp.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        case HttpStatusCode.Created:
                            // The body is first read as a SuccessModelDto envelope, and its Data
                            // is re-serialized into T. If that yields null, the whole body is read
                            // as T, so both wrapped and bare replies work. An empty body, the
                            // literal null or a non-JSON body throws here and ends in the catch.
                            var success = Newtonsoft.Json.JsonConvert.DeserializeObject<SuccessModelDto>
                                                        (responseString);
                            resp.Content =
                                Newtonsoft.Json.JsonConvert.DeserializeObject<T>
                                                    (Newtonsoft.Json.JsonConvert.SerializeObject(success.Data));

                            if (resp.Content == null)
                            {
                                resp.Content = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseString);
                            }

                            break;
                        case HttpStatusCode.Unauthorized:
                            resp.IsError = true;
                            resp.Message = "User login has expired or is invalid.";
                            break;
                        case HttpStatusCode.InternalServerError:
                            resp.IsError = true;
                            resp.Message = "An Internal error has occurred";
                            break;
                        case HttpStatusCode.BadRequest:
                            resp.IsError = true;
                            // A blank body leaves an empty message, so no alert appears. A body
                            // without a non-blank errorMessage leaves Message null. A body that is
                            // not a JSON object makes JObject.Parse throw into the catch.
                            if (string.IsNullOrWhiteSpace(responseString))
                            {
                                resp.Message = "";
                            }
                            else
                            {
                                o = Newtonsoft.Json.Linq.JObject.Parse(responseString);
                                if (o.ContainsKey("errorMessage") && !string.IsNullOrWhiteSpace((string)o["errorMessage"]))
                                {
                                    resp.Message = (string)o["errorMessage"];
                                }
                            }
                            break;
                        default:
                            {
                                // Other codes count as errors only outside 2xx: 204 is not an
                                // error, 404 is. Content stays default in either case.
                                resp.IsError = !response.IsSuccessStatusCode;
                                if (string.IsNullOrWhiteSpace(responseString))
                                {
                                    resp.Message = "";
                                }
                                else
                                {
                                    o = Newtonsoft.Json.Linq.JObject.Parse(responseString);
                                    if (o.ContainsKey("errorMessage") && !string.IsNullOrWhiteSpace((string)o["errorMessage"]))
                                    {
                                        resp.Message = (string)o["errorMessage"];
                                    }
                                }
                            }
                            break;
                    }

                    // Any real message raises an alert on the current main page. The task is
                    // discarded, so Dispatch returns without waiting for the user. Unauthorized
                    // and 500 replies therefore always alert.
                    if (resp.Message != null && resp.Message != string.Empty && resp.Message != "Success")
                    {
                        _ = Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Error", resp.Message, "ok");
                    }

                    return resp;
                }
            }
        }
        catch (Exception ex)
        {
            // Network failures, cancellation and the parse errors above all land here, and none of
            // them shows an alert.
            Console.WriteLine(ex.ToString());
            // The exception's message and its inner message become the returned Message.
            return new StatusResponse<T>
            {
                StatusCode = HttpStatusCode.InternalServerError,
                IsError = true,
                Message = ex.Message + " " + ex.InnerException?.Message,
                Content = default
            };
        }
    }

    protected virtual string GetAuthToken()
    {
        return "";
    }

    protected virtual HttpMethod GetHttpMethod()
    {
        return HttpMethod.Post;
    }

    protected virtual UriBuilder GetUriBuilder()
    {
        // Host and port come from App when they are set; otherwise the builder's own defaults
        // stay.
        var builder = new UriBuilder();

        builder.Scheme = Uri.UriSchemeHttps;
        builder.Host = App.Host != null ? App.Host : builder.Host;
        builder.Port = App.Port != 0 ? App.Port : builder.Port;

        if (GetHttpMethod() == HttpMethod.Get)
        {
            builder.Query = GetUriBuilderQueryString();
        }

        return builder;
    }

    protected virtual string GetUriBuilderQueryString()
    {
        // Both key and value are encoded and the pairs are joined with &, e.g. {a: 1, b: x y}
        // gives a=1&b=x+y.
        var parameters = GetQueryParameters();

        var query = "";
        foreach (var param in parameters)
        {
            query = query +
                (!string.IsNullOrWhiteSpace(query) ? "&" : "") +
                HttpUtility.UrlEncode(param.Key) +
                "=" +
                HttpUtility.UrlEncode(param.Value);
        }

        return query;
    }

    protected virtual Dictionary<string, string> GetQueryParameters()
    {
        // The pairs come from Serialize.ToDictionary applied to the request object itself.
        return Serialize.ToDictionary(this);
    }

    protected virtual HttpContent GetHttpContent()
    {
        // The request object itself is serialized, so each public property of the subclass becomes
        // a JSON field, named as written unless Newtonsoft attributes rename it.
        return new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(this), System.Text.Encoding.UTF8, "application/json");
    }

    private static HttpContent GetContent(HttpResponseMessage response)
    {
        // The using blocks in Dispatch dispose this content together with the response.
        return response.Content;
    }
}
