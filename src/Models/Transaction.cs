/*
 * Transaction with a typed type id; TransactionDateTimeEastern shifts TransactionDateTime back one
 * hour, so 10:00 becomes 09:00.
 */
using ZenvoLix.Models.Dto;
using System;

namespace ZenvoLix.Models
{
    public class Transaction : TATransactionDto
    {
        public TransactionTypes TransactionTypeId { get; set; }

        public DateTime TransactionDateTimeEastern
        {
            get { return TransactionDateTime.AddHours(-1); }
        }
    }
}
