using System.Reflection;

namespace ZenvoLix.API;

public static partial class Serialize
{
    /// <summary>
    /// Maps each public instance property that JSON would serialize to its JSON name and its
    /// query text.
    /// </summary>
    public static Dictionary<string, string> ToDictionary(object request)
    {
        return request.GetType()
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(IsNotIgnored)
            .ToDictionary(GetName, property => request.GetValue(property));
    }
}
