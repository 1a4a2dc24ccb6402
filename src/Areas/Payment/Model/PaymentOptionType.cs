/*
 * Payment option codes, each carrying a Danish display text in a Description attribute. The values
 * are explicit and grouped: card types run from 1 to 6, in-store, wire transfer and other methods
 * start at 100, and 300 means paid online. No member is 0, so a default-initialised value matches
 * none of them.
 */
namespace CustomerShop.Domain.Areas.Payment.Model
{
    public enum PaymentOptionType
    {
        [System.ComponentModel.Description("Visa dankort")]
        DankortVisaDankort = 1,
        [System.ComponentModel.Description("Visa, Master, Maestro (DK)")]
        VISAMasterCardMaestro = 2,
        [System.ComponentModel.Description("Visa, Master, Maestro (Udlandsk)")]
        VISAMasterCardMaestroForeign = 3,
        [System.ComponentModel.Description("American Express (DK)")]
        AmEx = 4,
        [System.ComponentModel.Description("American Express (Udlandsk)")]
        AmExForeign = 5,
        [System.ComponentModel.Description("JCB")]
        JCB = 6,
        [System.ComponentModel.Description("Betalt i butik")]
        PaymentInStore = 100,
        [System.ComponentModel.Description("Bankoverførsel")]
        WireTransfer = 110,
        [System.ComponentModel.Description("Online, paylike")]
        Paylike = 120,
        [System.ComponentModel.Description("Bitcoin")]
        Bitcoin = 150,
        [System.ComponentModel.Description("Betalt online")]
        PayOnline = 300
    }
}
