/*
 * Server date and time held as three separate strings.
 */
using ZenvoLix.Models.Dto;

namespace ZenvoLix.Models
{
    public class ServerTimeString
    {
        public string ServerDateTime { get; set; }
        public string ServerDate { get; set; }
        public string ServerTime { get; set; }
    }
}
