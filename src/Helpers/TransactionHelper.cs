using ZenvoLix.API;
using ZenvoLix.API.Requests;
using ZenvoLix.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace ZenvoLix.Helpers
{
    public class TransactionHelper
    {

        // Record Time Transaction - When the transaction is successful, the details of it should be passed back to the calling. This will include the details of the transaction and who it is for. This will help the calling to know who has been clocked in/out and for what transaction type. In some cases this would help on the displayed information the user will be shown.
        public async Task<Transaction> AddTransaction(int? employeeId, TransactionTypes type, DateTime transactionTime, Location location = null, int? locationID = null)
        {
            var addTransactionRequest = new AddTransactionRequest()
            {
                employeeId = employeeId,
                transactionDateTime = transactionTime,
                roundedDateTime = transactionTime,
                modifiedDateTime = transactionTime,
                payPeriodId = null,
                originId = 1,
                originNotes = null,
                transactionTypeId = type,
                transactionReviewStatusId = null,
                reviewedBy = null,
                reviewedDate = null,
                locationId = locationID
            };

            // Coordinates are sent only when a location fix was obtained. Otherwise latitude and
            // longitude are left unset.
            if (location != null)
            {
                addTransactionRequest.latitude = location.Latitude;
                addTransactionRequest.longitude = location.Longitude;
            }

            var addTransactionResponse = await ApiClient.Dispatch<Transaction>(addTransactionRequest);

            // Successfull transaction details are returned
            return addTransactionResponse.Content;
        }

        public async Task<List<Transaction>> GetEmployeeTransactions(int? employeeId, DateTime startDate, DateTime endDate)
        {
            var getTransactionsRequest = new GetEmployeeTransactionRequest()
            {
                employeeId = employeeId,
                startDate = startDate,
                endDate = endDate,
                payPeriodId = null
            };
            var getTransactionsResponse = await ApiClient.Dispatch<List<Transaction>>(getTransactionsRequest);
            return getTransactionsResponse.Content;
        }

        public async Task<List<TransactionReport>> GetEmployeeReportTransactions(int? employeeId, DateTime startDate, DateTime endDate)
        {
            var getTransactionsRequest = new GetEmployeeTransactionReportRequest()
            {
                employeeId = employeeId,
                startDate = startDate,
                endDate = endDate,

                // Showing only the current employee
                // Yes for us on the tablet because we are not allowed to see other employees. This becomes a manager function not an employee function. 
                showOnlyEmployee = true
            };
            var getTransactionsResponse = await ApiClient.Dispatch<List<TransactionReport>>(getTransactionsRequest);
            return getTransactionsResponse.Content;
        }
    }
}
