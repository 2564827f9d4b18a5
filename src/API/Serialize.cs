/*
 * Reflection helpers that turn a request object's properties into name/value strings and a URL
 * query. GetName prefers a JsonProperty name over the member name, and IsNotIgnored reports
 * members without JsonIgnore. GetValue turns null into the text null and enums into their numeric
 * value.
 */
using Newtonsoft.Json;
using System.Reflection;
using System.Web;

namespace ZenvoLix.API;

public static partial class Serialize
{
    public static string ToQueryString(object request)
    {
        var pairs = ToDictionary(request).Select(ToQueryPair);
        return string.Join("&", pairs);
    }

    private static bool IsNotIgnored(MemberInfo member)
    {
        var ignoreType = typeof(JsonIgnoreAttribute);
        return member.GetCustomAttribute(ignoreType) == null;
    }

    private static string ToQueryPair(KeyValuePair<string, string> pair)
    {
        // Only the value is URL-encoded; the key goes in unchanged.
        var encodedValue = HttpUtility.UrlEncode(pair.Value);
        return $"{pair.Key}={encodedValue}";
    }

    private static string GetName(MemberInfo member)
    {
        return member.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? member.Name;
    }

    private static string GetValue(this object request, PropertyInfo property)
    {
        var value = property.GetValue(request);
        if (value == null)
        {
            return "null";
        }

        if (value is Enum enumValue)
        {
            // Format D gives the underlying number, e.g. DayOfWeek.Monday becomes 1.
            return enumValue.ToString("D");
        }

        return value.ToString();
    }
}
