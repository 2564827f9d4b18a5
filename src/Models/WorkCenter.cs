/*
 * Plain data for a work centre: its id and name.
 */
using ZenvoLix.Models.Dto;

namespace ZenvoLix.Models
{
    public class WorkCenter : BaseModel
    {
        public int id { get; set; }
        public string workcenter { get; set; }
    }
}
