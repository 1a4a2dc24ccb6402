-- Sample rows for the example: one shop (customer 100, subdomain daekbutikken), its freight setting and three tires with its prices.
INSERT INTO [cs].[Customer Shop Settings] ([Customer Id], [Shop Active], [Shop Name], [Shop Subdomain], [PricesIncludeVAT], [Payment Fee], [Address], [City], [ZipCode])
VALUES (100, 1, 'Dækbutikken', 'daekbutikken', 1, 0, 'Industrivej 4', 'Vejle', '7100')
GO
INSERT INTO [cs].[DebtorSettings] ([Customer Id], [PricePerUnit], [MaxFreight], [ShowAddressOnIndexPage], [EnableRegistrationLookup])
VALUES (100, 50, 150, 1, 1)
GO
INSERT INTO [cs].[items] ([ItemId], [ItemType], [ItemNo], [Text1], [Text2], [Manufacturer], [ManufacturerId], [TyreSize], [TyreSeason], [QtyOnStock], [SalesPrice], [RetailPrice])
VALUES (500001, 4, 'NOK-20555-16', 'Nokian Wetproof', 'Sommer', 'Nokian', 'NOK', '205/55-16', 1, 40, 520, 899),
       (500002, 4, 'CON-20555-16', 'Continental EcoContact 6', 'Sommer', 'Continental', 'CON', '205/55-16', 1, 12, 610, 1049),
       (500003, 4, 'MIC-19565-15', 'Michelin Primacy 4', 'Sommer', 'Michelin', 'MIC', '195/65-15', 1, 8, 580, 999)
GO
INSERT INTO [price].[ItemPrices] ([CustomerId], [ItemId], [CustomerPrice], [MinimumPrice])
VALUES (100, 500001, 560, 0), (100, 500002, 640, 0), (100, 500003, 600, 0)
GO
