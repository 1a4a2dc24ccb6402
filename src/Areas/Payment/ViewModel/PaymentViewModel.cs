/*
 * Turns a CompletePayment into Danish text for display, plus the raw payment action. Null input, a
 * null option or a card option without a usable payment all give the "not paid" text. Known
 * non-card actions map to fixed phrases, and an unknown action gives an empty string.
 */
namespace CustomerShop.Domain.Areas.Payment.ViewModel
{
    using Model;

    public class PaymentViewModel
    {
        public static PaymentViewModel Map(CompletePayment completePayment)
        {
            return new PaymentViewModel {
                Description = MapDescription(completePayment),
                PaymentAction = completePayment?.PaymentOption?.PaymentAction
            };
        }

        public string PaymentAction { get; set; }

        private static string MapDescription(CompletePayment completePayment)
        {
            if (completePayment == null)
                return "Ordren er ikke betalt.";

            if (completePayment.PaymentOption == null)
                return "Ordren er ikke betalt.";

            switch (completePayment.PaymentOption.PaymentAction)
            {
                case "ForeignGateway":
                    return "Ordren betales online.";
                case "BitCoin":
                    return "Ordren betales via bitcoin.";
                case "WireTransfer":
                    return "Ordren betales via bankoverførsel.";
                case "InStore":
                    return "Ordren betales i butikken.";
                case "CardPayment":
                case "PayLike":
                    // Card and PayLike options count as paid only when a CreditcardPayment exists
                    // and IsFailure returns false.
                    if (completePayment.CreditcardPayment == null) 
                        return "Ordren er ikke betalt.";
                    
                    if (completePayment.CreditcardPayment.IsFailure())
                        return "Ordren er ikke betalt.";

                    return "Ordren er betalt med kreditkort.";
            }

            return "";
        }

        public string Description { get; private set; }
    }
}
