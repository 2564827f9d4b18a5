namespace ZenvoLix.Models.Dto
{
    /// <summary>
    /// The envelope of every successful reply; its payload is in Data.
    /// </summary>
    public class SuccessModelDto
    {
        public object Data { get; set; }
    }
}
