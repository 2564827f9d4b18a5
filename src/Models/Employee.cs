/*
 * Employee record used for binding, with raw nullable ids as they arrive and a few values derived
 * from them. FullName joins first and last name with one space, so missing names still give a
 * string such as " Smith". photoSetup shows whether any photos are attached, and
 * EmployeeStatusEnumId gives a typed view over the numeric status id. IsCrewMember and IsClockedIn
 * are plain flags that other code sets.
 */
using ZenvoLix.Models.Dto;
using System.Collections.Generic;

namespace ZenvoLix.Models
{
    public class Employee : BaseModel
    {
        public int? userId { get; set; }
        public string username { get; set; }
        public string name { get; set; }
        public string awsUserId { get; set; }
        public int? departmentId { get; set; }
        public int? scheduleTemplateId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public int? homeWorkcenterId { get; set; }
        public int? employeeNumber { get; set; }
        public string category { get; set; }
        public string badgeNumber { get; set; }
        public int? employeeStatusId {  get; set; }

        //containment
        public string FullName { get { return firstName + " " + lastName; } }
        public bool IsCrewMember {  get; set; }
        public bool IsClockedIn { get; set; }
        public List<EmployeePhoto> employeePhotos { get; set; }
        /// <summary>
        /// The two values are icon-font glyph codes that show whether any photos exist; a missing
        /// list counts as none.
        /// </summary>
        public string photoSetup { get { return employeePhotos?.Count > 0 ? "\uf00C" : "\uf00D"; } }

        //enumerators
        public AttendanceStatus EmployeeStatusEnumId 
        {
            get 
            {
                // A missing status reads as NoStatus instead of throwing. Any other number is cast
                // as it is, so 2 becomes (AttendanceStatus)2 even when no member has that value.
                if (employeeStatusId == null)
                {
                    return AttendanceStatus.NoStatus;
                }
                else
                {
                    return (AttendanceStatus)employeeStatusId.Value;
                }
            }
            set 
            {
                // Setting the enum writes through to employeeStatusId, which keeps both views in
                // step.
                employeeStatusId = (int)value;
            }
        }
    }

}
