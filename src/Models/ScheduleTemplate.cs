/*
 * Plain data for a schedule template: id, name, description, and clock-in and clock-out times
 * stored as strings.
 */
using ZenvoLix.Models.Dto;

namespace ZenvoLix.Models
{
    public class ScheduleTemplate: BaseModel
    {
        public int scheduleTemplateId { get; set; }
        public string scheduleTemplateName { get; set;}
        public string scheduleDesctiption { get; set; }
        public string clockIn { get; set; }
        public string clockOut { get; set; }
    }
}
