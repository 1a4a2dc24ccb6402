-- ERP procedures (connection-navision), the web cache touch, and the list splitter the salesman queries use.
CREATE FUNCTION [dbo].[SplitString] (@string nvarchar(max), @separator nvarchar(1), @option int)
RETURNS TABLE
AS
RETURN (
    select value from STRING_SPLIT(@string, @separator)
)
GO
CREATE PROCEDURE [cs].[Customer Shop Settings - Get] @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    select * from [dbo].[EW$Customer Shop Setting] where CustomerNo = @CustomerNo;
END
GO
CREATE PROCEDURE [cs].[Customer Shop General Settings - Update] @ShopName nvarchar(100), @ShopPayoff nvarchar(250), @ContactEmail nvarchar(250),
    @OrderAcceptEmail nvarchar(250), @ContactPhone nvarchar(50), @RequireOrderConfirmViaEmail bit, @MoutingOffered int, @EnableMountOnCar bit,
    @PriceIncludesVat bit, @ShowAddressOnIndexPage bit, @EnableRegistrationLookup bit, @Language nvarchar(10), @Bank nvarchar(1000), @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    update [dbo].[EW$Customer Shop Setting]
    set ShopName = @ShopName, ShopPayoff = @ShopPayoff, ContactEmail = @ContactEmail, OrderAcceptEmail = @OrderAcceptEmail,
        ContactPhone = @ContactPhone, RequireOrderConfirmViaEmail = @RequireOrderConfirmViaEmail, MoutingOffered = @MoutingOffered,
        EnableMountOnCar = @EnableMountOnCar, PriceIncludesVat = @PriceIncludesVat, ShowAddressOnIndexPage = @ShowAddressOnIndexPage,
        EnableRegistrationLookup = @EnableRegistrationLookup, [Language] = @Language, Bank = @Bank
    where CustomerNo = @CustomerNo;
END
GO
CREATE PROCEDURE [cs].[Customer Shop Shipment Settings - Update] @ExtraDeliveryTime int, @AllowDropShipment int, @AllowInstorePickup int,
    @FreeShipping decimal(18,2), @MaxFreight decimal(18,2), @PrivateAddressFee decimal(18,2), @BusinessAddressFee decimal(18,2),
    @ManualPickupFee decimal(18,2), @PricePerUnit decimal(18,2), @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    update [dbo].[EW$Customer Shop Setting]
    set ExtraDeliveryTime = @ExtraDeliveryTime, AllowDropShipment = @AllowDropShipment, AllowInstorePickup = @AllowInstorePickup,
        FreeShipping = coalesce(@FreeShipping, -1), MaxFreight = coalesce(@MaxFreight, -1), PrivateAddressFee = coalesce(@PrivateAddressFee, -1),
        BusinessAddressFee = coalesce(@BusinessAddressFee, -1), ManualPickupFee = coalesce(@ManualPickupFee, -1), PricePerUnit = coalesce(@PricePerUnit, -1)
    where CustomerNo = @CustomerNo;
END
GO
CREATE PROCEDURE [cs].[Customer Shop Tech Settings - Update] @HomeLink nvarchar(250), @HomeFeatureLeft int, @HomeFeatureCenter int, @HomeFeatureRight int,
    @ShowCustomShopFooter bit, @ShopFooter nvarchar(max), @ShopMainColorCode nvarchar(20), @IsEmbedded bit, @EmbedUrl nvarchar(250),
    @GoogleAnalyticsId nvarchar(50), @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    update [dbo].[EW$Customer Shop Setting]
    set HomeLink = @HomeLink, HomeFeatureLeft = @HomeFeatureLeft, HomeFeatureCenter = @HomeFeatureCenter, HomeFeatureRight = @HomeFeatureRight,
        ShowCustomShopFooter = @ShowCustomShopFooter, ShopFooter = @ShopFooter, ShopMainColorCode = @ShopMainColorCode, IsEmbedded = @IsEmbedded,
        EmbedUrl = @EmbedUrl, GoogleAnalyticsId = @GoogleAnalyticsId
    where CustomerNo = @CustomerNo;
END
GO
CREATE PROCEDURE [cs].[Customer Shop Default Price Settings - Update] @DefaultRelativeMarkup decimal(18,2), @DefaultAbsoluteMarkup decimal(18,2), @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    update [dbo].[EW$Customer Shop Setting]
    set DefaultRelativeMarkup = @DefaultRelativeMarkup, DefaultAbsoluteMarkup = @DefaultAbsoluteMarkup
    where CustomerNo = @CustomerNo;
END
GO
CREATE PROCEDURE [cs].[Customer Shop Price Settings - Get] @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    select AbsoluteMarkup, Dimension, [Statistics], Quality, Hide, RelativeMarkup
    from [dbo].[EW$Customer Shop Price Setting]
    where CustomerNo = @CustomerNo
    order by [Statistics], Quality, Dimension;
END
GO
CREATE PROCEDURE [cs].[Customer Shop Price Settings - Update] @Hide tinyint, @RelativeMarkup decimal(18,2), @AbsoluteMarkup decimal(18,2),
    @Statistics int, @Quality int, @Dimension int, @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    update [dbo].[EW$Customer Shop Price Setting]
    set Hide = @Hide, RelativeMarkup = @RelativeMarkup, AbsoluteMarkup = @AbsoluteMarkup
    where CustomerNo = @CustomerNo and [Statistics] = @Statistics and Quality = @Quality and Dimension = @Dimension;
    insert into [dbo].[EW$Customer Shop Price Setting] (CustomerNo, [Statistics], Quality, Dimension, Hide, RelativeMarkup, AbsoluteMarkup)
    select @CustomerNo, @Statistics, @Quality, @Dimension, @Hide, @RelativeMarkup, @AbsoluteMarkup
    where not exists (select 1 from [dbo].[EW$Customer Shop Price Setting]
        where CustomerNo = @CustomerNo and [Statistics] = @Statistics and Quality = @Quality and Dimension = @Dimension);
END
GO
CREATE PROCEDURE [cs].[Lds_Web_CustomerShop_Manufacturers_Create] @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    insert into [dbo].[EW$Customer Shop Manufacturer] (CustomerNo, ManufacturerCode, Hide)
    select @CustomerNo, m.Code, 0
    from [dbo].[EW$Manufacturer] m
    where not exists (select 1 from [dbo].[EW$Customer Shop Manufacturer] c where c.CustomerNo = @CustomerNo and c.ManufacturerCode = m.Code);
END
GO
CREATE PROCEDURE [cs].[Customer Shop Manufacturers - Get] @CustomerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    select m.Code, m.Description, c.Hide as Hidden, m.ProductCategory, m.QualityRating
    from [dbo].[EW$Customer Shop Manufacturer] c
    inner join [dbo].[EW$Manufacturer] m on m.Code = c.ManufacturerCode
    where c.CustomerNo = @CustomerNo
    order by m.Description;
END
GO
CREATE PROCEDURE [cs].[Customer Shop Manufacturer - Update] @CustomerNo nvarchar(20), @ManufacturerCode nvarchar(20), @Hide bit
AS
BEGIN
    SET NOCOUNT ON;
    update [dbo].[EW$Customer Shop Manufacturer] set Hide = @Hide
    where CustomerNo = @CustomerNo and ManufacturerCode = @ManufacturerCode;
    insert into [dbo].[EW$Customer Shop Manufacturer] (CustomerNo, ManufacturerCode, Hide)
    select @CustomerNo, @ManufacturerCode, @Hide
    where not exists (select 1 from [dbo].[EW$Customer Shop Manufacturer] where CustomerNo = @CustomerNo and ManufacturerCode = @ManufacturerCode);
END
GO
CREATE PROCEDURE [cs].[Lds_WebData_UpdateDebtor_Touch] @CustomerNo nvarchar(20), @CustomerId int
AS
BEGIN
    SET NOCOUNT ON;
    delete from [cs].[Customer Shop Settings] where [Customer Id] = @CustomerId;
    insert into [cs].[Customer Shop Settings] ([Customer Id], [Shop Active], [Shop Name], [Shop Payoff], [Shop Subdomain], [Shop Theme],
        [Shop Class Tweak], [Shop Main Color Code], [Custom Stylesheet], [Shop Footer], [Show Custom Shop Footer], [Is Embedded], [Embed URL],
        [Header and Footer Pixel Height], [Google Analytics Id], [Agreement], [Mouting Offered], [Default Relative Markup], [Default Absolute Markup],
        [PricesIncludeVAT], [Extra Delivery Time], [Delivery Days], [Allow Drop Shipment], [Allow Instore Pickup], [Order Accept Email],
        [Contact Email], [Contact Phone], [Address], [City], [ZipCode], [Payment Method], [Payment Fee], [Card Payment Gateway],
        [Card Payment Merchant], [Card Payment Shop ID], [Card Payment Login], [Card Payment Password], [Cards Allowed], [Card Payment Mac Code],
        [Foreign Gateway Url], [Bank Reg No_], [Bank Account No_])
    select @CustomerId, s.ShopActive, s.ShopName, s.ShopPayoff, s.ShopSubdomain, s.ShopTheme,
        s.ShopClassTweak, s.ShopMainColorCode, s.CustomStylesheet, s.ShopFooter, s.ShowCustomShopFooter, s.IsEmbedded, s.EmbedUrl,
        s.HeaderFooterPixelHeight, s.GoogleAnalyticsId, s.Agreement, s.MoutingOffered, s.DefaultRelativeMarkup, s.DefaultAbsoluteMarkup,
        s.PriceIncludesVat, s.ExtraDeliveryTime, s.DeliveryDays, s.AllowDropShipment, s.AllowInstorePickup, s.OrderAcceptEmail,
        s.ContactEmail, s.ContactPhone, d.Adresse, d.[By], d.Postnr, s.PaymentMethod, s.PaymentFee, s.CardPaymentGateway,
        s.CardPaymentMerchant, s.CardPaymentShopId, s.CardPaymentLogin, s.CardPaymentPassword, s.CardsAllowed, s.CardPaymentMacCode,
        s.ForeignGatewayUrl, s.BankRegNo, s.BankAccountNo
    from [dbo].[EW$Customer Shop Setting] s
    left join [dbo].[EW$Debitor] d on d.Nummer = s.CustomerNo
    where s.CustomerNo = @CustomerNo;
    delete from [cs].[DebtorSettings] where [Customer Id] = @CustomerId;
    insert into [cs].[DebtorSettings] ([Customer Id], FreeShipping, MaxFreight, PrivateAddressFee, BusinessAddressFee, ManualPickupFee, PricePerUnit,
        ShowAddressOnIndexPage, EnableRegistrationLookup, HomeFeatureLeft, HomeFeatureCenter, HomeFeatureRight, HomeLink, [Language], Bank,
        RequireOrderConfirmViaEmail, EnableMountOnCar)
    select @CustomerId, nullif(FreeShipping, -1), nullif(MaxFreight, -1), nullif(PrivateAddressFee, -1), nullif(BusinessAddressFee, -1),
        nullif(ManualPickupFee, -1), nullif(PricePerUnit, -1), ShowAddressOnIndexPage, EnableRegistrationLookup, HomeFeatureLeft, HomeFeatureCenter,
        HomeFeatureRight, HomeLink, [Language], Bank, RequireOrderConfirmViaEmail, EnableMountOnCar
    from [dbo].[EW$Customer Shop Setting]
    where CustomerNo = @CustomerNo;
    delete from [cs].[Customer Shop Manufacturer Blacklist] where [Customer Id] = @CustomerId;
    insert into [cs].[Customer Shop Manufacturer Blacklist] ([Customer Id], [Manufacturer Code])
    select @CustomerId, ManufacturerCode
    from [dbo].[EW$Customer Shop Manufacturer]
    where CustomerNo = @CustomerNo and Hide = 1;
END
GO
CREATE PROCEDURE [cs].[Customer Sales Stat - Get] @cu_no nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    select DebtorNo as CustomerNo, [CYTD] as CurrentYearToDate, [PYTD] as PastYearToDate
    from [dbo].[Lds_Debtor_BI_Totals]
    where DebtorNo = @cu_no;
END
GO
CREATE PROCEDURE [cs].[Customer Contact Persons - Get] @customerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    select k.Fornavn as Contact, k.Navn as ContactFullName, k.[No_] as ContactNo, k.Stilling as JobPosition
    from [dbo].[EW$Kontaktrelation] r
    inner join [dbo].[EW$Kontakt] k on k.[No_] = r.[Kontaktnr_]
    where r.Nummer = @customerNo and r.[Sammenkæd med tabel] = 1
    order by k.Navn;
END
GO
CREATE PROCEDURE [cs].[Customer Shop CRM Visits - Get]
AS
BEGIN
    SET NOCOUNT ON;
    select Id, CustomerNo, SalesmanUserId, VisitType, DateCreated, ScheduleDateTime, [Deleted], ReadByExchange
    from [dbo].[EW$CRM Visit]
    order by [Line No_];
END
GO
CREATE PROCEDURE [cs].[Customer Shop CRM Visits - GetFromLineId] @lineId int
AS
BEGIN
    SET NOCOUNT ON;
    select Id, CustomerNo, SalesmanUserId, VisitType, DateCreated, ScheduleDateTime, [Deleted], ReadByExchange
    from [dbo].[EW$CRM Visit]
    where [Line No_] >= @lineId
    order by [Line No_];
END
GO
