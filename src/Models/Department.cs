/*
 * Plain data for a department and the schedule template assigned to it, including that template's
 * description.
 */
using ZenvoLix.Models.Dto;

namespace ZenvoLix.Models
{
    public class Department: BaseModel
    {
        public int departmentId {  get; set; }
        public string departmentName { get; set; }
        public int scheduleTemplateId { get; set;}
        public string scheduleTemplateDescription { get;set; } 
    }
}
