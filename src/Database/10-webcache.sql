-- Web cache tables (connection-webcache, WebData): shops, debtors, catalogue, prices, cars, orders, payments, settings.
CREATE TABLE [cs].[Customer Shop Settings] (
    [Customer Id] int NOT NULL PRIMARY KEY,
    [Shop Active] bit NULL,
    [Shop Name] nvarchar(100) NULL,
    [Shop Payoff] nvarchar(250) NULL,
    [Shop Subdomain] nvarchar(100) NULL,
    [Shop Theme] nvarchar(50) NULL,
    [Shop Class Tweak] nvarchar(250) NULL,
    [Shop Main Color Code] nvarchar(20) NULL,
    [Custom Stylesheet] nvarchar(250) NULL,
    [Shop Footer] nvarchar(max) NULL,
    [Show Custom Shop Footer] tinyint NULL,
    [Is Embedded] bit NULL,
    [Embed URL] nvarchar(250) NULL,
    [Header and Footer Pixel Height] int NULL,
    [Google Analytics Id] nvarchar(50) NULL,
    [Agreement] uniqueidentifier NULL,
    [MerchantId] nvarchar(50) NULL,
    [Mouting Offered] int NULL,
    [Default Relative Markup] decimal(18,2) NULL,
    [Default Absolute Markup] decimal(18,2) NULL,
    [PricesIncludeVAT] bit NULL,
    [Extra Delivery Time] int NULL,
    [Delivery Days] int NULL,
    [Allow Drop Shipment] int NULL,
    [Allow Instore Pickup] int NULL,
    [Order Accept Email] nvarchar(250) NULL,
    [Contact Email] nvarchar(250) NULL,
    [Contact Phone] nvarchar(50) NULL,
    [Address] nvarchar(100) NULL,
    [City] nvarchar(50) NULL,
    [ZipCode] nvarchar(20) NULL,
    [Payment Method] int NULL,
    [Payment Fee] int NULL,
    [Card Payment Gateway] int NULL,
    [Card Payment Merchant] nvarchar(100) NULL,
    [Card Payment Shop ID] nvarchar(100) NULL,
    [Card Payment Login] nvarchar(100) NULL,
    [Card Payment Password] nvarchar(100) NULL,
    [Cards Allowed] int NULL,
    [Card Payment Mac Code] nvarchar(250) NULL,
    [Foreign Gateway Url] nvarchar(250) NULL,
    [Bank Reg No_] nvarchar(20) NULL,
    [Bank Account No_] nvarchar(30) NULL
)
GO
CREATE TABLE [cs].[DebtorSettings] (
    [Customer Id] int NOT NULL PRIMARY KEY,
    [FreeShipping] decimal(18,2) NULL,
    [MaxFreight] decimal(18,2) NULL,
    [PrivateAddressFee] decimal(18,2) NULL,
    [BusinessAddressFee] decimal(18,2) NULL,
    [ManualPickupFee] decimal(18,2) NULL,
    [PricePerUnit] decimal(18,2) NULL,
    [ShowAddressOnIndexPage] bit NULL,
    [EnableRegistrationLookup] bit NULL,
    [HomeFeatureLeft] bit NULL,
    [HomeFeatureCenter] bit NULL,
    [HomeFeatureRight] bit NULL,
    [HomeLink] nvarchar(250) NULL,
    [Language] nvarchar(10) NULL,
    [Bank] nvarchar(1000) NULL,
    [RequireOrderConfirmViaEmail] bit NULL,
    [EnableMountOnCar] bit NULL
)
GO
CREATE TABLE [cs].[Customer Shop Manufacturer Blacklist] (
    [Customer Id] int NOT NULL,
    [Manufacturer Code] nvarchar(20) NOT NULL
)
GO
CREATE TABLE [cs].[DebtorTranslationTable] (
    [Id] int NOT NULL PRIMARY KEY,
    [DebtorNo] nvarchar(20) NULL,
    [Customer Id] int NULL
)
GO
CREATE TABLE [cs].[AddOnCustomerMarkup] (
    [CustomerId] int NOT NULL,
    [ItemId] int NOT NULL,
    [Available] bit NULL,
    [AbsoluteMarkup] decimal(18,2) NULL,
    [RelativeMarkup] decimal(18,2) NULL
)
GO
CREATE TABLE [cs].[DebtorCountryOption] (
    [CustomerId] int NOT NULL,
    [TwoLetterISORegionName] nvarchar(2) NOT NULL,
    [IsDefault] bit NOT NULL,
    [IsSelectable] bit NOT NULL
)
GO
CREATE TABLE [cs].[DebtorFiles] (
    [Id] int NOT NULL IDENTITY(1,1) PRIMARY KEY,
    [Customer Id] int NOT NULL,
    [FileType] int NOT NULL
)
GO
CREATE TABLE [cs].[DebtorPages] (
    [Id] int NOT NULL IDENTITY(1,1) PRIMARY KEY,
    [Customer Id] int NOT NULL,
    [Title] nvarchar(250) NULL,
    [Body] nvarchar(max) NULL,
    [SortIndex] int NOT NULL DEFAULT 0,
    [IsActive] bit NOT NULL DEFAULT 1
)
GO
CREATE TABLE [cs].[SettingChangeCommands] (
    [CommandId] uniqueidentifier NOT NULL PRIMARY KEY,
    [CustomerId] int NULL,
    [Name] nvarchar(100) NULL,
    [JSON] nvarchar(max) NULL,
    [Created] datetime NOT NULL
)
GO
CREATE TABLE [r2].[DebtorInfo] (
    [CustomerId] int NOT NULL PRIMARY KEY,
    [DebtorNo] nvarchar(20) NULL,
    [Latitude] decimal(18,6) NULL,
    [Longitude] decimal(18,6) NULL,
    [OrganizationNo] nvarchar(20) NULL,
    [CompanyName] nvarchar(100) NULL,
    [Address] nvarchar(100) NULL,
    [Address2] nvarchar(100) NULL,
    [PostalCode] nvarchar(20) NULL,
    [City] nvarchar(50) NULL,
    [Phone] nvarchar(30) NULL,
    [Fax] nvarchar(30) NULL,
    [Email] nvarchar(100) NULL,
    [Website] nvarchar(100) NULL,
    [BillingRecipientDebtorNo] nvarchar(20) NULL,
    [AccountCreditMax] decimal(18,2) NULL,
    [RemainingPayment] decimal(18,2) NULL,
    [InterestConditionsDescription] nvarchar(100) NULL,
    [DeliveryMethodCode] nvarchar(20) NULL,
    [PaymentConditionsCode] nvarchar(20) NULL,
    [IsReferenceRequired] bit NULL
)
GO
CREATE TABLE [cs].[items] (
    [ItemId] int NOT NULL PRIMARY KEY,
    [ItemType] int NOT NULL,
    [ItemNo] nvarchar(20) NULL,
    [Text1] nvarchar(250) NULL,
    [Text2] nvarchar(250) NULL,
    [Manufacturer] nvarchar(100) NULL,
    [ManufacturerId] nvarchar(20) NULL,
    [DesignDescription] nvarchar(100) NULL,
    [MarketSegment] int NULL,
    [SalesPrice] decimal(18,2) NULL,
    [RetailPrice] decimal(18,2) NULL,
    [QtyOnStock] decimal(18,2) NULL,
    [QtyRemote] decimal(18,2) NULL,
    [QtyRS] decimal(18,2) NULL,
    [WarantyMonths] int NULL,
    [DeliveryTime] nvarchar(50) NULL,
    [CountryOfOrigin] nvarchar(50) NULL,
    [OrderBeforeDate] datetime NULL,
    [NextShippingDate] datetime NULL,
    [DeliveryPurchase] datetime NULL,
    [IsRemnant] tinyint NOT NULL DEFAULT 0,
    [IsBargain] tinyint NOT NULL DEFAULT 0,
    [IsBestseller] tinyint NOT NULL DEFAULT 0,
    [IsNews] tinyint NOT NULL DEFAULT 0,
    [DesignHighlight] tinyint NOT NULL DEFAULT 0,
    [ImagePathSmall] nvarchar(250) NULL,
    [ImagePathNormal] nvarchar(250) NULL,
    [ImagePathLarge] nvarchar(250) NULL,
    [RimSize] int NULL,
    [RimWidth] decimal(18,2) NULL,
    [RimIsWinter] tinyint NULL,
    [RimProductTypeDescription] nvarchar(100) NULL,
    [RimPCDQty] int NULL,
    [RimPCD1] decimal(18,2) NULL,
    [RimOffset] decimal(18,2) NULL,
    [RimFinish] nvarchar(100) NULL,
    [RimSubFinish] nvarchar(100) NULL,
    [RimSpokes] int NULL,
    [RimStyle] int NULL,
    [TyreSize] nvarchar(30) NULL,
    [TyreSeason] int NULL,
    [TyreLoadIndex] int NULL,
    [TyreLoadIndexMax] decimal(18,2) NULL,
    [TyreSpeedIndex] nvarchar(10) NULL,
    [TyreSpeedIndexMax] decimal(18,2) NULL,
    [TyreIsRunFlat] tinyint NOT NULL DEFAULT 0,
    [Fuel] nvarchar(10) NULL,
    [Wet] nvarchar(10) NULL,
    [NoiseLevel] int NULL,
    [NoiseDecibel] int NULL,
    [ProductCategory] nvarchar(10) NULL
)
GO
CREATE TABLE [price].[ItemPrices] (
    [CustomerId] int NOT NULL,
    [ItemId] int NOT NULL,
    [CustomerPrice] float NOT NULL,
    [MinimumPrice] float NOT NULL DEFAULT 0,
    [LocalMinPrice] float NULL,
    [LocalMaxPrice] float NULL
)
GO
CREATE TABLE [cs].[TyreSizes] (
    [Størrelse] nvarchar(30) NULL,
    [Dækbredde] nvarchar(10) NULL,
    [Dækprofil] nvarchar(10) NULL,
    [Diameter] nvarchar(10) NULL,
    [Diameter2] int NULL,
    [RulleOmkreds] int NULL,
    [MinAfvigelse] int NULL,
    [MaxAfvigelse] int NULL,
    [Bredde] decimal(18,2) NULL,
    [BreddeMin] decimal(18,2) NULL,
    [BreddeMax] decimal(18,2) NULL,
    [LIStd] nvarchar(10) NULL,
    [LIXL] nvarchar(10) NULL
)
GO
CREATE TABLE [cs].[Cars] (
    [CarId] int NOT NULL PRIMARY KEY,
    [CarEditionId] int NULL,
    [CatalogueID] int NOT NULL DEFAULT 1,
    [StandardProgram] bit NOT NULL DEFAULT 1,
    [Brand] nvarchar(50) NULL,
    [Series] nvarchar(100) NULL,
    [Model] nvarchar(100) NULL,
    [ModelType] nvarchar(50) NULL,
    [Edition] nvarchar(250) NULL,
    [EditionAggregated] nvarchar(250) NULL,
    [EngineSize] nvarchar(20) NULL,
    [YearBegin] int NULL,
    [YearEnd] int NULL,
    [TopSpeed] decimal(18,2) NULL,
    [PCD] nvarchar(20) NULL,
    [ET] int NULL,
    [Centerbore] decimal(18,2) NULL,
    [Fitting] int NULL,
    [FittingTop] int NULL,
    [FittingSize] int NULL,
    [OriginalTyreSize] nvarchar(30) NULL,
    [RecommendedTyreSizes] nvarchar(250) NULL,
    [RimSizeMin] int NULL,
    [RimSizeMax] int NULL,
    [LoadIndexMinFront] int NULL,
    [LoadIndexMinBack] int NULL,
    [TPMS] bit NULL,
    [ABEnr] nvarchar(20) NULL,
    [TypeApprovalNumber] nvarchar(20) NULL,
    [TypeApprovalSubNumber] int NULL
)
GO
CREATE TABLE [inventory].[CarItemCombinations] (
    [CarId] int NOT NULL,
    [ItemId] int NOT NULL,
    [IsFloatFixing] bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE [cs].[carRegistrations] (
    [RegistrationNumber] nvarchar(20) NOT NULL PRIMARY KEY,
    [LastUpdated] datetime NULL,
    [Description] nvarchar(250) NULL,
    [Brand] nvarchar(50) NULL,
    [Series] nvarchar(100) NULL,
    [TypeApprovalNumber] nvarchar(20) NULL,
    [TypeApprovalSubNumber] int NOT NULL,
    [EFTypeApprovalNumber] nvarchar(50) NULL,
    [InitialRegistration] datetime NULL,
    [ModelYear] datetime NULL,
    [EngineSize] int NULL,
    [Car] int NULL,
    [Quality] int NOT NULL,
    [HasPCDVariance] bit NULL,
    [RawResponse] nvarchar(max) NULL,
    [RawResponseTab1] nvarchar(max) NULL,
    [Log] nvarchar(max) NULL
)
GO
CREATE TABLE [cs].[Orders] (
    [OrderId] uniqueidentifier NOT NULL PRIMARY KEY,
    [NumericOrderId] int NULL,
    [CustomerId] int NOT NULL,
    [Status] int NOT NULL,
    [Created] datetime NOT NULL,
    [lastmodified] datetime NULL,
    [Accepted] datetime NULL,
    [ApprovalToken] uniqueidentifier NULL,
    [Name] nvarchar(250) NULL,
    [Attention] nvarchar(250) NULL,
    [Address] nvarchar(250) NULL,
    [Zipcode] nvarchar(20) NULL,
    [City] nvarchar(100) NULL,
    [Country] nvarchar(10) NULL,
    [Phone] nvarchar(50) NULL,
    [Email] nvarchar(250) NULL,
    [CustomDebtorEmail] nvarchar(250) NULL,
    [Note] nvarchar(max) NULL,
    [ShipToAddressIsSameAsSellToAddress] bit NOT NULL,
    [ShipToDealer] bit NOT NULL,
    [DeliveryName] nvarchar(250) NULL,
    [DeliveryAttention] nvarchar(250) NULL,
    [DeliveryAddress] nvarchar(250) NULL,
    [DeliveryAddress2] nvarchar(250) NULL,
    [DeliveryZipcode] nvarchar(20) NULL,
    [DeliveryCity] nvarchar(100) NULL,
    [DeliveryCountry] nvarchar(10) NULL,
    [DeliveryAddressId] uniqueidentifier NULL,
    [DeliveryInstruction] int NULL,
    [CustomDeliveryInstructions] nvarchar(500) NULL,
    [AddressType] int NOT NULL,
    [ShipmentType] int NOT NULL,
    [MountInWorkshop] bit NULL,
    [CustomerVATGroupCode] int NOT NULL,
    [PaymentId] int NULL,
    [IsOrderConfirmationSentToCustomer] bit NOT NULL,
    [IsOrderConfirmationSentToDebtor] bit NOT NULL,
    [RemoteIP] nvarchar(50) NULL,
    [RemoteClient] nvarchar(500) NULL,
    [EventsJson] nvarchar(max) NULL
)
GO
CREATE TABLE [cs].[OrderLines] (
    [OrderLineId] uniqueidentifier NOT NULL PRIMARY KEY,
    [OrderId] uniqueidentifier NOT NULL,
    [ParentId] uniqueidentifier NULL,
    [ItemId] int NOT NULL,
    [CarId] int NOT NULL,
    [RegistrationNumber] nvarchar(20) NULL,
    [Quantity] int NOT NULL,
    [UnitPrice] decimal(18,4) NOT NULL,
    [VATPercentage] decimal(18,4) NOT NULL,
    [ItemVATGroupCode] int NOT NULL,
    [LineTotalExclVAT] decimal(18,2) NULL,
    [LineTotalVAT] decimal(18,2) NULL,
    [LineTotalInclVAT] decimal(18,2) NULL,
    [ItemJson] nvarchar(max) NULL,
    [Created] datetime NOT NULL,
    [lastmodified] datetime NULL
)
GO
CREATE TABLE [cs].[PaymentOptions] (
    [Customer Id] int NOT NULL,
    [PaymentId] int NOT NULL,
    [PaymentAction] nvarchar(50) NULL,
    [PaymentName] nvarchar(100) NULL,
    [PaymentLogo] nvarchar(250) NULL,
    [PaymentOrder] int NOT NULL DEFAULT 0,
    [FeeAbsolute] int NOT NULL DEFAULT 0,
    [FeeRelative] decimal(18,2) NOT NULL DEFAULT 0
)
GO
CREATE TABLE [cs].[CardTypes] (
    [CardCode] nvarchar(20) NOT NULL,
    [PaymentId] int NOT NULL,
    [CardGroup] int NULL,
    [CardName] nvarchar(100) NULL,
    [IsForeign] bit NULL,
    [CardLogo] nvarchar(250) NULL
)
GO
CREATE TABLE [cs].[CreditcardPayments] (
    [CreditcardPaymentId] uniqueidentifier NOT NULL PRIMARY KEY,
    [Created] datetime NOT NULL,
    [OrderId] uniqueidentifier NOT NULL,
    [NumericOrderId] int NOT NULL,
    [ShopId] nvarchar(100) NULL,
    [RequestAmount] int NOT NULL,
    [RequestCurrency] int NOT NULL,
    [RequestCardType] nvarchar(250) NULL,
    [Fee] int NOT NULL,
    [IsSuccess] bit NULL,
    [ActionCode] int NULL,
    [TransactionId] nvarchar(100) NULL,
    [Error] nvarchar(max) NULL,
    [UserError] nvarchar(max) NULL,
    [PayAllPayment] nvarchar(max) NULL,
    [AuthReceived] datetime NULL,
    [AuthHostIP] nvarchar(50) NULL,
    [AuthAmount] int NULL,
    [AuthCardType] nvarchar(50) NULL,
    [AuthCurrency] int NOT NULL,
    [AuthMac] nvarchar(250) NULL,
    [CallbackReceived] datetime NULL,
    [CallbackHostIP] nvarchar(50) NULL,
    [CallbackAmount] int NULL,
    [CallbackCardType] nvarchar(50) NULL,
    [CallbackCurrency] int NOT NULL,
    [CallbackMac] nvarchar(250) NULL
)
GO
