/*
 * Describes one customer's web shop configuration, including identity, contact data, payment
 * gateway, delivery, theme and pricing flags, as a row persisted through a DapperExtensions class
 * mapper into the cs schema. Some members also carry LINQ to SQL column attributes. Several bool
 * properties are stored as int or byte flags, and ExtraDeliveryTime and EmbedUrl are views over a
 * persisted int and string. PriceConditionText needs an initialized CustomerService and a current
 * order to pick one of four localized price notices. SettingStructure stamps a creation time for
 * other setting types.
 */
using CustomerShop.Domain.Areas.Customer.Services;
using CustomerShop.Domain.Areas.Localization.Extensions;
using CustomerShop.Domain.Areas.VAT.Models;
using CustomerShop.Domain.Model;
using DapperExtensions.Mapper;
using System;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Data.Linq.Mapping;
using System.Web;

namespace CustomerShop.Domain.Areas.Debtor.Model
{
    /// <summary>
    /// The Table and Column attributes give column names for LINQ to SQL, while ShopSettingMappings
    /// below maps the same columns for DapperExtensions.
    /// </summary>
    [Table]
    public class ShopSetting
    {
        /// <summary>
        /// Holds 1 for true and 0 for false; AllowDropShipment reads and writes it.
        /// </summary>
        [Column(Name = "Allow Drop Shipment")]
        private int _allowDropShipment;

        [Column(Name = "Allow Instore Pickup")]
        private int allowInstorePickup;
        /// <summary>
        /// A byte rather than an int flag; ShowCustomShopFooter converts it the same way.
        /// </summary>
        [Column(Name = "Show Custom Shop Footer")]
        private byte showCustomShopFooter;
        public decimal DefaultRelativeMarkup { get; set; }
        public decimal DefaultAbsoluteMarkup { get; set; }
        [Column(Name = "Shop Footer")]
        public string ShopFooter { get; set; }
        public int DeliveryDays { get; set; }
        public string ShopSubdomain { get; set; }
        public PaymentFeeChoice PaymentFee { get; set; }

        public CardPaymentGatewayChoice CardPaymentGateway { get; set; }

        public string CardPaymentMerchant { get; set; }

        public string CardPaymentShopID { get; set; }

        public string CardPaymentLogin { get; set; }

        public string CardPaymentPassword { get; set; }

        public CardsAllowedChoice CardsAllowed { get; set; }
        public string CardPaymentMacCode { get; set; }

        public string EmbedUrlString { get; set; }
        public string Id { get; set; }
        public PaymentRequirement PaymentRequirement { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Zipcode { get; set; }
        public string GoogleAnalyticsId { get; set; }

        public string ShopName { get; set; }

        public bool ShopActive { get; set; }

        public string ContactEmail { get; set; }

        public string ContactPhone { get; set; }

        public string ShopPayoff { get; set; }

        public string BankRegistrationNumber { get; set; }

        public string BankAccountNumber { get; set; }

        public bool HasPayoff()
        {
            return !String.IsNullOrWhiteSpace(ShopPayoff);
        }

        public MountingOptions MoutingOffered { get; set; }

        public bool PricesIncludeVAT { get; set; }

        public string ForeignGatewayUrl { get; set; }

        public Guid Agreement { get; set; }

        public string MerchantId { get; set; }

        /// <summary>
        /// The persisted day count behind ExtraDeliveryTime; null means no extra time.
        /// </summary>
        public int? ExtraDeliveryTimeInt { get; set; }

        public TimeSpan ExtraDeliveryTime
        {
            // For example, 3 gives three days and null gives TimeSpan.Zero.
            get { return ExtraDeliveryTimeInt.HasValue ? TimeSpan.FromDays(ExtraDeliveryTimeInt.Value) : TimeSpan.Zero; }
            set
            {
                // Subtracts the whole days from the value, leaving any remainder that a day count
                // cannot hold; for example, 1.5 days leaves a remainder and is rejected.
                var valueMilliseconds = value.Add(TimeSpan.FromDays((int)value.TotalDays * -1)).TotalMilliseconds;
                if (valueMilliseconds != 0)
                    throw new ArgumentException("Only whole days supported for now");
                // Negative whole values pass too: -2 days leaves no remainder and stores -2, while
                // -1.5 days leaves -0.5 days and throws.
                ExtraDeliveryTimeInt = (int) value.TotalDays;
            }
        }
       
        [Column(Name = "Shop Class Tweak")]
        public string ShopClassTweak { get; set; }

        [Column(Name = "Order Accept Email")]
        public string OrderAcceptEmail { get; set; }

        [Column(Name = "Shop Theme")]
        public string ShopTheme { get; set; }
        [Column(Name = "Custom Stylesheet")]
        public string CustomStylesheet { get; set; }

        public bool AllowDropShipment
        {
            // Only an exact 1 reads as true; any other stored value, such as 2, reads as false.
            get { return _allowDropShipment == 1; }
            set { _allowDropShipment = value ? 1 : 0; }
        }

        public bool AllowInstorePickup
        {
            get { return allowInstorePickup == 1; }
            set { allowInstorePickup = value ? 1 : 0; }
        }
        public bool ShowCustomShopFooter
        {
            get { return showCustomShopFooter == 1; }
            set { showCustomShopFooter = value ? (byte) 1 : (byte) 0; }
        }

        public string Email
        {
            get { return ContactEmail; }
        }

        public string PriceConditionText
        {
            get
            {
                // When the custom footer is on, its text is returned as is, even if blank or null,
                // and no VAT logic runs.
                if (ShowCustomShopFooter)
                    return ShopFooter;

                // Runs before the provider choice below, so it throws NotInitializedException or
                // ApplicationException whenever the service is not initialized or no session id or
                // order is available, even when the request item would be used.
                var customerContext = CustomerService.Instance.Context();
               
                // A provider stored in the request items takes precedence over the current order;
                // outside a request, or when the item is absent or of another type, the order's
                // VAT group code is used.
                var ctxCustomerVatGroupCodeProvider = HttpContext.Current != null ? HttpContext.Current.Items["ICustomerVATGroupCodeProvider"] as ICustomerVATGroupCodeProvider : null;
                var providerToUse = ctxCustomerVatGroupCodeProvider ??
                                    customerContext.CurrentOrder;
                var isNationalCustomer = providerToUse.CustomerVATGroupCode ==
                                         CustomerVATGroupCode.National;
                // The VAT-inclusive text needs both the shop flag and a National customer, so a
                // shop with VAT-inclusive prices still shows the ex-VAT text to any other VAT
                // group.
                if (PricesIncludeVAT && isNationalCustomer)
                {
                   // Any MountingOptions value other than No selects the mounting text.
                   if(MoutingOffered == MountingOptions.No)
                   return this.Localize("Priser er inkl. moms og miljøafgifter i denne shop.",
                        "With VAT no mounting", "global");
                   return
                       this.Localize("Priser er inkl. moms og miljøafgifter. Ved køb af kompletsæt er dækkene monteret på fælgene, afbalanceret og klar til brug.",
                           "With VAT and mounting", "global");
                }

                   if(MoutingOffered == MountingOptions.No)
                   return this.Localize("Priser er ekskl. moms og inkl. miljøafgifter  i denne shop.",
                        "No VAT no mounting", "global");
                   return
                       this.Localize("Priser er ekskl. moms og inkl. miljøafgifter. Ved køb af kompletsæt er dækkene monteret på fælgene, afbalanceret og klar til brug.",
                           "No VAT with mounting", "global");
            }
        }

        public int HeaderAndFooterPixelHeight { get; set; }

        public bool IsEmbedded { get; set; }

        public Uri EmbedUrl
        {
            get
            {
                // A blank value means not embedded and yields null rather than throwing.
                if (String.IsNullOrWhiteSpace(EmbedUrlString))
                {
                    return null;
                }
                Uri embedUri;
                // Only absolute URIs pass; a relative string such as "shop/page" throws
                // ConfigurationErrorsException on every read.
                if (!Uri.TryCreate(EmbedUrlString, UriKind.Absolute, out embedUri))
                    throw new ConfigurationErrorsException("EmbedUrl must be set to valid Uri");
                return embedUri;
            }
            // Expects a non-null Uri; the string form is what gets persisted.
            set { EmbedUrlString = value.ToString(); }
        }

        [Column(Name = "Shop Main Color Code")]
        public string ShopMainColorCode { get; set; }

        public TimeSpan InitialDeliveryTime
        {
            // A fixed one day, independent of any stored column.
            get { return TimeSpan.FromDays(1); }
        }
        [Column(Name = "Customer Id")]
        public int CustomerId { get; set; }

        public string CardLogo()
        {
            // NoPayment takes precedence over CardsAllowed, so such a shop shows the in-store logo
            // whatever cards are configured.
            if (PaymentRequirement == PaymentRequirement.NoPayment)
                return "instore.svg";

            switch (CardsAllowed)
            {

                case CardsAllowedChoice.National:
                    return "dk.svg";

                case CardsAllowedChoice.LocalInternational:
                    return "internationlocal.svg";
              

                case CardsAllowedChoice.ForeignInternational:
                    return "internationforeign.svg";

                // Any other CardsAllowed value also falls back to the in-store logo.
                default:
                    return "instore.svg";
            }
        }

       
    }

    /// <summary>
    /// Base for setting types that carry timestamps; only Created is set here.
    /// </summary>
    public abstract class SettingStructure
    {
        protected SettingStructure()
        {
            // Stamped in UTC at construction; Updated keeps DateTime's default until a caller sets
            // it.
            Created = DateTime.UtcNow;
        }

        public DateTime Created { get; set; }

        public DateTime Updated { get; set; }
    }

    /// <summary>
    /// A named setting carrying the inherited timestamps.
    /// </summary>
    public class SomeSetting : SettingStructure
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// DapperExtensions mapping of ShopSetting to the "Customer Shop Settings" table in schema cs;
    /// most column names contain spaces and differ from the property names.
    /// </summary>
    class ShopSettingMappings: ClassMapper<ShopSetting>
    {
        public ShopSettingMappings()
        {
            Schema("cs");
            Table("Customer Shop Settings");
            // KeyType.Assigned means the caller supplies CustomerId on insert; the database does
            // not generate it.
            Map(i => i.CustomerId).Column("Customer Id").Key(KeyType.Assigned);
            Map(i => i.ShopActive).Column("Shop Active");
            Map(i => i.Agreement).Column("Agreement");
            Map(i => i.MerchantId).Column("MerchantId");
            Map(i => i.ShopName).Column("Shop Name");
            Map(i => i.ShopPayoff).Column("Shop Payoff");
            Map(i => i.MoutingOffered).Column("Mouting Offered");
            Map(i => i.DefaultRelativeMarkup).Column("Default Relative Markup");
            Map(i => i.DefaultAbsoluteMarkup).Column("Default Absolute Markup");
            Map(i => i.PricesIncludeVAT).Column("PricesIncludeVAT");
            // ExtraDeliveryTime is excluded and its int backing property is persisted on the next
            // line, so the whole-day check only applies when writing through the TimeSpan.
            Map(i => i.ExtraDeliveryTime).Ignore();
            Map(i => i.ExtraDeliveryTimeInt).Column("Extra Delivery Time");
            Map(i => i.ShopTheme).Column("Shop Theme");
            // Maps the bool property, not the private int field that the Column attribute marks.
            Map(i => i.AllowDropShipment).Column("Allow Drop Shipment");
            Map(i => i.ShopClassTweak).Column("Shop Class Tweak");
            Map(i => i.OrderAcceptEmail).Column("Order Accept Email");
            Map(i => i.ContactEmail).Column("Contact Email");
            Map(i => i.ContactPhone).Column("Contact Phone");
            Map(i => i.ShopFooter).Column("Shop Footer");
            Map(i => i.IsEmbedded).Column("Is Embedded");
            Map(i => i.HeaderAndFooterPixelHeight).Column("Header and Footer Pixel Height");
            // EmbedUrl is excluded and the raw EmbedUrlString is persisted, so a stored invalid
            // URL only throws when EmbedUrl is read.
            Map(i => i.EmbedUrl).Ignore();
            Map(i => i.EmbedUrlString).Column("Embed URL");
            // PaymentRequirement goes to a column named "Payment Method", not one named after the
            // property.
            Map(i => i.PaymentRequirement).Column("Payment Method");
            Map(i => i.ShopMainColorCode).Column("Shop Main Color Code");
            Map(i => i.DeliveryDays).Column("Delivery Days");
            Map(i => i.AllowInstorePickup).Column("Allow Instore Pickup");
            Map(i => i.CustomStylesheet).Column("Custom Stylesheet");
            Map(i => i.ShopSubdomain).Column("Shop Subdomain");
            Map(i => i.GoogleAnalyticsId).Column("Google Analytics Id");
            Map(i => i.ShowCustomShopFooter).Column("Show Custom Shop Footer");
            Map(i => i.Address).Column("Address");
            Map(i => i.City).Column("City");
            Map(i => i.Zipcode).Column("ZipCode");
            Map(i => i.PaymentFee).Column("Payment Fee");
            Map(i => i.CardPaymentGateway).Column("Card Payment Gateway");
            Map(i => i.CardPaymentMerchant).Column("Card Payment Merchant");
            Map(i => i.CardPaymentShopID).Column("Card Payment Shop ID");
            Map(i => i.CardPaymentLogin).Column("Card Payment Login");
            Map(i => i.CardPaymentPassword).Column("Card Payment Password");
            Map(i => i.CardsAllowed).Column("Cards Allowed");
            Map(i => i.CardPaymentMacCode).Column("Card Payment Mac Code");
            Map(i => i.ForeignGatewayUrl).Column("Foreign Gateway Url");
            Map(i => i.BankRegistrationNumber).Column("Bank Reg No_");
            Map(i => i.BankAccountNumber).Column("Bank Account No_");
        }
    }
}
