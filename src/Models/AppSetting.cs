/*
 * A named string setting with an optional id.
 */
namespace ZenvoLix.Models
{
    public class AppSetting
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
