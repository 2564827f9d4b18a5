namespace ZenvoLix.Models.Dto
{
    /// <summary>
    /// A blocked-out span of time.
    /// </summary>
    public class VacationBlockoutDto : BaseModel
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
