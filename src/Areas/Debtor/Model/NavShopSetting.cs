namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class NavShopSetting
    {
        public string CustomerNo { get; set; }
        public int ShopActive { get; set; }
        public string ShopName { get; set; }
        public string ShopPayoff { get; set; }
        public int MoutingOffered { get; set; }
        public decimal DefaultRelativeMarkup { get; set; }
        public decimal DefaultAbsoluteMarkup { get; set; }
        public int ExtraDeliveryTime { get; set; }
        public string ShopTheme { get; set; }
        public int AllowDropShipment { get; set; }
        public string ShopClassTweak { get; set; }
        public string OrderAcceptEmail { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public int PaymentMethod { get; set; }
        public string ShopMainColorCode { get; set; }
        public int DeliveryDays { get; set; }
        public int AllowInstorePickup { get; set; }
        public string CustomStylesheet { get; set; }
        public string ShopSubdomain { get; set; }
        public string GoogleAnalyticsId { get; set; }
        public bool ShowCustomShopFooter { get; set; }
        public bool PriceIncludesVat { get; set; }
        public string ShopFooter { get; set; }
        public bool IsEmbedded { get; set; }
        public int HeaderFooterPixelHeight { get; set; }
        public string EmbedUrl { get; set; }
        public int CardPaymentGateway { get; set; }
        public string CardPaymentMerchant { get; set; }
        public string CardPaymentShopId { get; set; }
        public string CardPaymentLogin { get; set; }
        public string CardPaymentPassword { get; set; }
        public int PaymentFee { get; set; }
        public int CardsAllowed { get; set; }
        public string CardPaymentMacCode { get; set; }
        public string ForeignGatewayUrl { get; set; }
        public string BankAccountNo { get; set; }
        public uint BankPayment { get; set; }
        public string BankRegNo { get; set; }
        public decimal PaymentFeeRel { get; set; }
        public decimal PaymentFeeAbs { get; set; }
        public System.Guid Agreement { get; set; }
        public string PaymentPK { get; set; }
        public int CustomerVATGroupCode { get; set; }
        public int CustomerId { get; set; }
        public decimal? FreeShipping { get; set; }
        public decimal? MaxFreight { get; set; }
        public decimal? PrivateAddressFee { get; set; }
        public decimal? BusinessAddressFee { get; set; }
        public decimal? ManualPickupFee { get; set; }
        public decimal? PricePerUnit { get; set; }
        public bool ShowAddressOnIndexPage { get; set; }
        public bool EnableRegistrationLookup { get; set; }
        public int HomeFeatureLeft { get; set; }
        public int HomeFeatureCenter { get; set; }
        public int HomeFeatureRight { get; set; }
        public string HomeLink { get; set; }
        public string Language { get; set; }
        public string Bank { get; set; }
        public bool RequireOrderConfirmViaEmail { get; set; }
        public bool EnableMountOnCar { get; set; }
    }
}
