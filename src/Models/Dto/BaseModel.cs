namespace ZenvoLix.Models.Dto
{
    /// <summary>
    /// Common base of the API's data models.
    /// </summary>
    public class BaseModel
    {
    }
}
