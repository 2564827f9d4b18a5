namespace ZenvoLix.Models.Dto
{
    /// <summary>
    /// The photo record the server stores for an employee.
    /// </summary>
    public class EmployeePhotoDto : EmployeePhoto
    {
    }
}
