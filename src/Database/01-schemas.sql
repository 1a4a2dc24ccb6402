-- Schemas: cs, r2, price and inventory of the web cache (cs also holds the ERP's procedures); the ERP's tables are in dbo.
CREATE SCHEMA [cs]
GO
CREATE SCHEMA [r2]
GO
CREATE SCHEMA [price]
GO
CREATE SCHEMA [inventory]
GO
