/*
 * Handles the payment side of an order. It stores the chosen option, lists card logos for display,
 * creates a card payment record priced in minor units plus any customer-paid fee, reads back
 * payment details, and records gateway accept or reject results. Payment options come from
 * PaymentTypesByCustomerIdQuery, and card payment rows go through the instance's DapperRepository.
 * On accept, the latest payment row is marked successful, the order is approved, the fee is added
 * as an order line, and the order is saved. Card logos are cached per customer for ten minutes.
 */
namespace CustomerShop.Domain.Areas.Payment.Services {
    using System;
    using System.Collections.Generic;

    using System.Linq;
    using System.Runtime.Caching;
    using System.Web.UI;
    using CustomerShop.Domain.Areas.Basket.Repositories;
    using CustomerShop.Domain.Areas.Debtor.Model;
    using CustomerShop.Domain.Areas.Customer.Services;
    using CustomerShop.Domain.Areas.Payment.Model;
    using CustomerShop.Domain.Areas.Payment.Queries;

    using Basket.Model;
    using Debtor.Services;
    using Products.Model;
    using Repositories;
    using Repositories.Queries;
    using System.Data;
    using System.Web;
    using Utilities;
    using VAT.Models;
    using ViewModel;

    public class PaymentService
    {
        private readonly DapperRepository repository = new DapperRepository();

        /// <summary>
        /// Static, so all instances share it; entries are keyed by customer id.
        /// </summary>
        private static MemoryCache CardLogoCache = new MemoryCache("PaymentService");

        public void SelectPaymentMethod(Order order, DebtorContext context, PaymentOptionType paymentOptionType)
        {
            // The option type becomes the order's PaymentId and is persisted at once.
            order.PaymentId = paymentOptionType;
            new OrderRepository().Update(order);
        }

        public IEnumerable<Tuple<string, string>> CardLogos(int customerId)
        {
            var key = $"{customerId}-card-logos";
            var cardLogos = CardLogoCache[key] as IEnumerable<Tuple<string, string>>;
            if (cardLogos != null)
                return cardLogos;
            var paymentOptions = repository.Query(new PaymentTypesByCustomerIdQuery(customerId, 0));
            // A null result returns no logos and caches nothing, so the next call queries again.
            if (paymentOptions == null)
                return Enumerable.Empty<Tuple<string, string>>();

            // Each card-type option contributes one (logo, option name) pair per logo. DistinctBy
            // keeps the first pair for each logo, so a logo shared by two options appears once.
            cardLogos =
                paymentOptions
                    // only show the payment methods which are actually cardpayment
                    .Where(i => i.PaymentAction == "CardPayment" || i.PaymentAction == "PayLike")
                    .SelectMany(i => i.PaymentLogos().Select(m => Tuple.Create(m, i.PaymentName)))
                    .DistinctBy(i => i.Item1)
                    .ToList();
            // Absolute ten-minute expiry. MemoryCache.Add leaves an existing entry in place if
            // another call cached the key first.
            CardLogoCache.Add(key, cardLogos, DateTimeOffset.UtcNow.AddMinutes(10));
            return cardLogos;
        }

        public CreditcardPayment Initialize(Order order, DebtorContext context)
        {
            if (order == null) throw new ArgumentNullException("order");

            if (order.NumericOrderId == null) throw new ApplicationException("To initialize payment, order must have a NumericOrderId");

            var shopSetting = context.ShopSetting;

            if (shopSetting == null)
                throw new ApplicationException("Settings not found");
            if (order.PaymentId == null)
                throw new ApplicationException("Order " + order.Id + " has no selected payment");

            // Stays 0 unless the shop charges the fee to the customer; when set, it is in minor
            // units.
            var paymentFee = 0;

            if (shopSetting.PaymentFee == PaymentFeeChoice.PaidByCustomer)
            {
                // The chosen PaymentId must match exactly one option for this order total. None
                // raises an error listing the available options, and duplicates make
                // SingleOrDefault throw.
                var paymentOptions = repository.Query(new PaymentTypesByCustomerIdQuery(context.CustomerId, order.TotalInclVat));
                var repoPaymentOption = paymentOptions.SingleOrDefault(p => p.PaymentId == order.PaymentId);
                if (repoPaymentOption == null)
                    throw new ApplicationException("Chosen method not found: " + order.PaymentId + " for " + context.CustomerId + "(" + string.Join(", ", paymentOptions.Select(t => t.ToString())) + ")");

                if (repoPaymentOption.PaymentFee == null)
                    throw new ApplicationException("Chosen method PaymentFee not found: " + order.PaymentId);

                paymentFee = repoPaymentOption.PaymentFee.Minor;
            }

            // With a shared gateway, the gateway settings are taken from context 0. The fee was
            // already decided from the customer's own settings above.
            if (context.ShopSetting.CardPaymentGateway == CardPaymentGatewayChoice.Shared)
            {
                var sharedContext = DebtorService.Instance.Context(0);
                shopSetting = sharedContext.ShopSetting;
            }

            // Card codes for the chosen payment id are sorted and comma-joined; for example "VISA"
            // and "MC" become "MC,VISA".
            var logos =
                repository.Query(new CardTypesQuery())
                    .Where(c => c.PaymentId == order.PaymentId)
                    .Select(c => c.CardCode)
                    .OrderBy(c => c);

            var prefixedLogos = string.Join(",", logos);
            // Minor units: the total times 100 plus the fee. For example, 499.50 with a fee of 150
            // gives 49950 + 150 = 50100; the cast drops any fraction below one unit.
            var price = (int)(order.TotalInclVat * 100 + paymentFee);

            // Checked again because the shared context's settings replace the earlier ones.
            if (shopSetting == null)
                throw new ApplicationException("No gateway settings");
            var payment = new CreditcardPayment((int)order.NumericOrderId, order.Id, price, paymentFee,
                         shopSetting.CardPaymentShopID, prefixedLogos, 208);
            // The payment row is saved before it is returned to the caller.
            repository.Add(payment);
            return payment;
        }

        public CompletePayment GetPaymentDetails(Order order, DebtorContext context)
        {
            var completePayment = new CompletePayment();

            // With no selected payment, both parts stay null, which PaymentViewModel shows as
            // unpaid.
            if (!order.PaymentId.HasValue) return completePayment;

            var paymentOptions = repository.Query(new PaymentTypesByCustomerIdQuery(context.CustomerId, order.TotalPriceShopDependent(context.ShopSetting)));
            // Null when no option matches; SingleOrDefault throws if several do.
            completePayment.PaymentOption = paymentOptions.SingleOrDefault(option => order.PaymentId.Value == option.PaymentId);

            // Only orders with a NumericOrderId can have a card payment, since Initialize requires
            // one.
            if (order.NumericOrderId.HasValue)
                completePayment.CreditcardPayment =
                    repository.Query(
                        new LatestPaymentByNumericOrderIdQuery((int)order.NumericOrderId));

            return completePayment;
        }

        public CreditcardPayment ProcessReject(Order order, DebtorContext context, string errorMessage, string hostIP)
        {
            // Only the latest payment row for the order is updated; the order itself and its
            // status are left unchanged.
            var creditcardPayment = repository.Query(new LatestPaymentQuery(order.Id));
            creditcardPayment.AuthHostIP = hostIP;
            creditcardPayment.AuthReceived = DateTime.UtcNow;
            creditcardPayment.Error = errorMessage;
            repository.Query(new UpdateCreditcardPaymentQuery(creditcardPayment));

            return creditcardPayment;
        }

        /// <summary>
        /// Update the PaymentFee of the order so the VAT is calculated correctly.
        /// </summary>
        public static void UpdatePaymentFee(DebtorContext context, Order order)
        {
            var customerContext = CustomerService.Instance.Context();
            var paymentOptions = new DapperRepository().Query(new PaymentTypesByCustomerIdQuery(context.CustomerId, order.TotalInclVat));
            // Single throws if the order's PaymentId is missing from the options or appears more
            // than once.
            var paymentOption = paymentOptions.Single(i => i.PaymentId == order.PaymentId);


            var paymentFee = new PaymentFee();

            // An option without a fee set is charged nothing.
            var fee = paymentOption.PaymentFee?.Value ?? 0m;
            // The fee is treated as VAT-inclusive, and the VAT service's net amount becomes the
            // line's RetailPrice.
            var price = Price.WithVAT(fee);
            var priceWithVat = context.VATService.Update(price, paymentFee, customerContext);

            paymentFee.RetailPrice = priceWithVat.AmountWithoutVAT;
            // Quantity is 1 when there is a fee and 0 otherwise.
            order.Add(context, paymentFee, fee == 0 ? 0 : 1, 0);
        }

        public object ProcessAccept(Order order, DebtorContext context, string transactionId, string hostIP)
        {
            // The payment row is updated first. The status is set before UpdatePaymentFee and the
            // single order save, so that save writes both the approval and the fee line.
            var creditcardPayment = repository.Query(new LatestPaymentQuery(order.Id));
            creditcardPayment.AuthHostIP = hostIP;
            creditcardPayment.AuthReceived = DateTime.UtcNow;
            creditcardPayment.TransactionId = transactionId;
            creditcardPayment.IsSuccess = true;
            repository.Query(new UpdateCreditcardPaymentQuery(creditcardPayment));

            order.Status = OrderStatus.CustomerApproved;

            UpdatePaymentFee(context, order);

            new OrderRepository().Update(order);

            return creditcardPayment;
        }

    }
}
