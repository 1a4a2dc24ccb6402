/*
 * Record of one card payment attempt in cs.CreditcardPayments. The request fields are set when the
 * attempt is built, and the Auth and Callback fields hold later replies. It also reads the number
 * back out of a prefixed order id.
 */
using System;
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Areas.Payment.Model
{
    public class CreditcardPayment
    {
        public CreditcardPayment()
        {
        }

        /// <summary>
        /// Each new attempt gets a fresh id and a UTC creation time. Amount and fee are stored as
        /// given.
        /// </summary>
        internal CreditcardPayment(int numericOrderId,
            Guid orderId,
            int amountMinor,
            int feeMinor,
            string shopId,
            string requestCardType,
            int requestCurrency)
        {
            NumericOrderId = numericOrderId;
            OrderId = orderId;
            ShopId = shopId;
            RequestAmount = amountMinor;
            Fee = feeMinor;
            CreditcardPaymentId = Guid.NewGuid();
            Created = DateTime.UtcNow;
            RequestCardType = requestCardType;
            RequestCurrency = requestCurrency;
        }

        public Guid CreditcardPaymentId { get; set; }

        public DateTime Created { get; set; }

        public Guid OrderId { get; set; }

        public int NumericOrderId { get; set; }

        public string ShopId { get; set; }

        public int RequestAmount { get; set; }

        public int RequestCurrency { get; set; }

        public string RequestCardType { get; set; }

        public int Fee { get; set; }

        public bool? IsSuccess { get; set; }

        public int? ActionCode { get; set; }

        public string TransactionId { get; set; }

        public string Error { get; set; }

        public string UserError { get; set; }

        /// <summary>
        /// Holds the request and reply fields of the card payment.
        /// </summary>
        public string PayAllPayment { get; set; }


        //Authentication parts of the transaction
        public DateTime? AuthReceived { get; set; }

        public string AuthHostIP { get; set; }

        public int? AuthAmount { get; set; }

        public string AuthCardType { get; set; }

        public int AuthCurrency { get; set; }

        public string AuthMac { get; set; }

        public DateTime? CallbackReceived { get; set; }

        public string CallbackHostIP { get; set; }

        public int? CallbackAmount { get; set; }

        public string CallbackCardType { get; set; }

        public int CallbackCurrency { get; set; }

        public string CallbackMac { get; set; }

        public static string OrderPrefix { get { return "MW"; } }

        /// <summary>
        /// "MW1234" gives 1234, while "mw12", "MW" or "X12" give 0. The pattern also matches digit
        /// runs too long for an int, and int.Parse throws OverflowException on them.
        /// </summary>
        public static int GetNumericPart(string numericIdWithPrefix)
        {
            var match = Regex.Match(numericIdWithPrefix, "^" + OrderPrefix + "([0-9]+)$");
            if (!match.Success) return 0;
            return int.Parse(match.Groups[1].Value);
        }

        /// <summary>
        /// No result yet (null) counts as a failure, just like false.
        /// </summary>
        public bool IsFailure()
        {
            if (!IsSuccess.HasValue) return true;
            return !IsSuccess.Value;
        }
    }
}
