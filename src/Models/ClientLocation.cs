/*
 * Plain data for a client's named location: its id, owning client id, display name and postal
 * address fields.
 */
using ZenvoLix.Models.Dto;
using System.Reflection.Metadata;

namespace ZenvoLix.Models
{
    public class ClientLocation: BaseModel
    {
        public int namedLocationId { get; set; }
        public string clientId { get; set; }
        public string name { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
    }
}
