/*
 * Row shape of cs.CardTypes as loaded by CardTypesQuery, with the payment option type of each
 * card.
 */
namespace CustomerShop.Domain.Areas.Payment.Model
{
    public class CardType
    {
        public string CardCode { get; set; }

        public PaymentOptionType PaymentId { get; set; }

        public int CardGroup { get; set; }

        public string CardName { get; set; }

        public bool IsForeign { get; set; }

        public string CardLogo { get; set; }
    }
}
