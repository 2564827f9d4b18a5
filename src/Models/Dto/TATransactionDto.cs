namespace ZenvoLix.Models.Dto
{
    /// <summary>
    /// A time-and-attendance transaction as the server sends it.
    /// </summary>
    public class TATransactionDto : BaseModel
    {
        public DateTime TransactionDateTime { get; set; }
    }
}
