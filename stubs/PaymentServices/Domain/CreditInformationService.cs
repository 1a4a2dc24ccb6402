// Replaces PaymentServices' CreditInformationService, a service of another system that is not to be had here.
using System;
using PaymentServices.Models;

namespace PaymentServices.Domain
{
    public class CreditInformationService : IDisposable
    {
        /// <summary>
        /// Only the customer id: the stand-in knows nothing of the customer's credit.
        /// </summary>
        public CreditInformation GetCreditInfo(int customerId)
        {
            return new CreditInformation { CustomerId = customerId };
        }

        public void Dispose()
        {
        }
    }
}
