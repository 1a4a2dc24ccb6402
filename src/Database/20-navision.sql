-- ERP tables (connection-navision, database Lanmenex): debtors, contacts, salesmen, sales totals, shop settings, manufacturers, CRM visits.
CREATE TABLE [dbo].[EW$Debitor] (
    [Nummer] nvarchar(20) NOT NULL PRIMARY KEY,
    [Customer Id] int NULL,
    [Navn] nvarchar(100) NULL,
    [Adresse] nvarchar(100) NULL,
    [Postnr] nvarchar(20) NULL,
    [By] nvarchar(50) NULL,
    [Telefon] nvarchar(30) NULL,
    [Sælgerkode] nvarchar(20) NULL,
    [DebtorActive] tinyint NOT NULL DEFAULT 1,
    [Spærret] tinyint NOT NULL DEFAULT 0,
    [ChartMonthAmount] decimal(18,2) NULL,
    [ChartNoMonth] decimal(18,2) NULL,
    [ChartNoYear] decimal(18,2) NULL,
    [Latitude] decimal(18,6) NULL,
    [Longitude] decimal(18,6) NULL
)
GO
CREATE TABLE [dbo].[EW$Kontakt] (
    [No_] nvarchar(20) NOT NULL PRIMARY KEY,
    [Navn] nvarchar(100) NULL,
    [Fornavn] nvarchar(50) NULL,
    [Stilling] nvarchar(50) NULL,
    [E-mail] nvarchar(100) NULL
)
GO
CREATE TABLE [dbo].[EW$Kontaktrelation] (
    [Kontaktnr_] nvarchar(20) NOT NULL,
    [Nummer] nvarchar(20) NOT NULL,
    [Sammenkæd med tabel] int NOT NULL
)
GO
CREATE TABLE [dbo].[EW$Sælger] (
    [Kode] nvarchar(20) NOT NULL PRIMARY KEY,
    [Navn] nvarchar(100) NULL,
    [E-mail] nvarchar(100) NULL,
    [Telefon] nvarchar(30) NULL,
    [TelefonIP] nvarchar(30) NULL,
    [Mobiltlf] nvarchar(30) NULL,
    [Status] int NOT NULL DEFAULT 1,
    [Distrikt] nvarchar(20) NULL,
    [Ansvarsniveau] int NULL,
    [MedlemAfGrp] nvarchar(250) NULL
)
GO
CREATE TABLE [dbo].[Lds_Debtor_BI_Totals] (
    [DebtorNo] nvarchar(20) NOT NULL PRIMARY KEY,
    [PY] decimal(18,2) NULL, [PY_PCS] decimal(18,2) NULL, [PYTD] decimal(18,2) NULL, [PYTD_PCS] decimal(18,2) NULL, [CYTD] decimal(18,2) NULL, [CYTD_PCS] decimal(18,2) NULL, [2PY] decimal(18,2) NULL, [2PY_PCS] decimal(18,2) NULL, [2PYTD] decimal(18,2) NULL, [2PYTD_PCS] decimal(18,2) NULL,
    [1_PY] decimal(18,2) NULL, [1_PY_PCS] decimal(18,2) NULL, [1_PYTD] decimal(18,2) NULL, [1_PYTD_PCS] decimal(18,2) NULL, [1_CYTD] decimal(18,2) NULL, [1_CYTD_PCS] decimal(18,2) NULL, [1_2PY] decimal(18,2) NULL, [1_2PY_PCS] decimal(18,2) NULL, [1_2PYTD] decimal(18,2) NULL, [1_2PYTD_PCS] decimal(18,2) NULL,
    [2_PY] decimal(18,2) NULL, [2_PY_PCS] decimal(18,2) NULL, [2_PYTD] decimal(18,2) NULL, [2_PYTD_PCS] decimal(18,2) NULL, [2_CYTD] decimal(18,2) NULL, [2_CYTD_PCS] decimal(18,2) NULL, [2_2PY] decimal(18,2) NULL, [2_2PY_PCS] decimal(18,2) NULL, [2_2PYTD] decimal(18,2) NULL, [2_2PYTD_PCS] decimal(18,2) NULL,
    [3_PY] decimal(18,2) NULL, [3_PY_PCS] decimal(18,2) NULL, [3_PYTD] decimal(18,2) NULL, [3_PYTD_PCS] decimal(18,2) NULL, [3_CYTD] decimal(18,2) NULL, [3_CYTD_PCS] decimal(18,2) NULL, [3_2PY] decimal(18,2) NULL, [3_2PY_PCS] decimal(18,2) NULL, [3_2PYTD] decimal(18,2) NULL, [3_2PYTD_PCS] decimal(18,2) NULL,
    [4_PY] decimal(18,2) NULL, [4_PY_PCS] decimal(18,2) NULL, [4_PYTD] decimal(18,2) NULL, [4_PYTD_PCS] decimal(18,2) NULL, [4_CYTD] decimal(18,2) NULL, [4_CYTD_PCS] decimal(18,2) NULL, [4_2PY] decimal(18,2) NULL, [4_2PY_PCS] decimal(18,2) NULL, [4_2PYTD] decimal(18,2) NULL, [4_2PYTD_PCS] decimal(18,2) NULL,
    [8_PY] decimal(18,2) NULL, [8_PY_PCS] decimal(18,2) NULL, [8_PYTD] decimal(18,2) NULL, [8_PYTD_PCS] decimal(18,2) NULL, [8_CYTD] decimal(18,2) NULL, [8_CYTD_PCS] decimal(18,2) NULL, [8_2PY] decimal(18,2) NULL, [8_2PY_PCS] decimal(18,2) NULL, [8_2PYTD] decimal(18,2) NULL, [8_2PYTD_PCS] decimal(18,2) NULL
)
GO
CREATE TABLE [dbo].[EW$Customer Shop Setting] (
    [CustomerNo] nvarchar(20) NOT NULL PRIMARY KEY,
    [ShopActive] int NULL,
    [ShopName] nvarchar(100) NULL,
    [ShopPayoff] nvarchar(250) NULL,
    [ShopSubdomain] nvarchar(100) NULL,
    [ShopTheme] nvarchar(50) NULL,
    [ShopClassTweak] nvarchar(250) NULL,
    [ShopMainColorCode] nvarchar(20) NULL,
    [CustomStylesheet] nvarchar(250) NULL,
    [ShopFooter] nvarchar(max) NULL,
    [ShowCustomShopFooter] bit NULL,
    [IsEmbedded] bit NULL,
    [EmbedUrl] nvarchar(250) NULL,
    [HeaderFooterPixelHeight] int NULL,
    [GoogleAnalyticsId] nvarchar(50) NULL,
    [Agreement] uniqueidentifier NULL,
    [MoutingOffered] int NULL,
    [DefaultRelativeMarkup] decimal(18,2) NULL,
    [DefaultAbsoluteMarkup] decimal(18,2) NULL,
    [PriceIncludesVat] bit NULL,
    [ExtraDeliveryTime] int NULL,
    [DeliveryDays] int NULL,
    [AllowDropShipment] int NULL,
    [AllowInstorePickup] int NULL,
    [OrderAcceptEmail] nvarchar(250) NULL,
    [ContactEmail] nvarchar(250) NULL,
    [ContactPhone] nvarchar(50) NULL,
    [PaymentMethod] int NULL,
    [PaymentFee] int NULL,
    [PaymentFeeRel] decimal(18,2) NULL,
    [PaymentFeeAbs] decimal(18,2) NULL,
    [PaymentPK] nvarchar(250) NULL,
    [CardPaymentGateway] int NULL,
    [CardPaymentMerchant] nvarchar(100) NULL,
    [CardPaymentShopId] nvarchar(100) NULL,
    [CardPaymentLogin] nvarchar(100) NULL,
    [CardPaymentPassword] nvarchar(100) NULL,
    [CardsAllowed] int NULL,
    [CardPaymentMacCode] nvarchar(250) NULL,
    [ForeignGatewayUrl] nvarchar(250) NULL,
    [BankPayment] bigint NULL,
    [BankRegNo] nvarchar(20) NULL,
    [BankAccountNo] nvarchar(30) NULL,
    [CustomerVATGroupCode] int NULL,
    [FreeShipping] decimal(18,2) NULL,
    [MaxFreight] decimal(18,2) NULL,
    [PrivateAddressFee] decimal(18,2) NULL,
    [BusinessAddressFee] decimal(18,2) NULL,
    [ManualPickupFee] decimal(18,2) NULL,
    [PricePerUnit] decimal(18,2) NULL,
    [ShowAddressOnIndexPage] bit NULL,
    [EnableRegistrationLookup] bit NULL,
    [HomeFeatureLeft] int NULL,
    [HomeFeatureCenter] int NULL,
    [HomeFeatureRight] int NULL,
    [HomeLink] nvarchar(250) NULL,
    [Language] nvarchar(10) NULL,
    [Bank] nvarchar(1000) NULL,
    [RequireOrderConfirmViaEmail] bit NULL,
    [EnableMountOnCar] bit NULL
)
GO
CREATE TABLE [dbo].[EW$Customer Shop Price Setting] (
    [CustomerNo] nvarchar(20) NOT NULL,
    [Statistics] int NOT NULL,
    [Quality] int NOT NULL,
    [Dimension] int NOT NULL,
    [Hide] tinyint NOT NULL DEFAULT 0,
    [RelativeMarkup] decimal(18,2) NOT NULL DEFAULT 0,
    [AbsoluteMarkup] decimal(18,2) NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[EW$Manufacturer] (
    [Code] nvarchar(20) NOT NULL PRIMARY KEY,
    [Description] nvarchar(100) NULL,
    [ProductCategory] int NULL,
    [QualityRating] int NULL
)
GO
CREATE TABLE [dbo].[EW$Customer Shop Manufacturer] (
    [CustomerNo] nvarchar(20) NOT NULL,
    [ManufacturerCode] nvarchar(20) NOT NULL,
    [Hide] bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE [dbo].[EW$CRM Visit] (
    [Line No_] int NOT NULL PRIMARY KEY,
    [Id] nvarchar(50) NULL,
    [CustomerNo] nvarchar(20) NULL,
    [SalesmanUserId] nvarchar(50) NULL,
    [VisitType] int NOT NULL DEFAULT 0,
    [DateCreated] datetime NULL,
    [ScheduleDateTime] datetime NULL,
    [Deleted] datetime NULL,
    [ReadByExchange] bit NOT NULL DEFAULT 0
)
GO
