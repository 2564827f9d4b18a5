/*
 * Plain data for one stored employee photo: its ids, primary flag, file name and URL.
 */
using ZenvoLix.Models.Dto;

namespace ZenvoLix.Models
{
    public class EmployeePhoto: BaseModel
    {
        public int photoId {get; set; }
        public int employeeId { get; set; }
        public bool isPrimary { get; set; }
        public string filename { get; set; }
        public string url { get; set; }
    }
}
