-- Web cache procedures and the customer price function.
CREATE FUNCTION [price].[CustomerPrices] (@customerId int)
RETURNS TABLE
AS
RETURN (
    select ItemId, CustomerPrice, MinimumPrice, LocalMinPrice, LocalMaxPrice
    from [price].[ItemPrices]
    where CustomerId = @customerId
)
GO
CREATE PROCEDURE [cs].[PaymentOptions Get] @CustomerID int, @OrderAmount decimal(18,2)
AS
BEGIN
    SET NOCOUNT ON;
    select PaymentId, PaymentAction, PaymentName, PaymentLogo, PaymentOrder,
        cast(FeeAbsolute + round(@OrderAmount * FeeRelative / 100, 0) as int) as PaymentFee
    from [cs].[PaymentOptions]
    where [Customer Id] = @CustomerID
    order by PaymentOrder;
END
GO
CREATE PROCEDURE [r2].[DebtorInfo GetDetails] @customerNo nvarchar(20)
AS
BEGIN
    SET NOCOUNT ON;
    select DebtorNo, OrganizationNo, Phone, Fax, BillingRecipientDebtorNo, CompanyName, Address, Address2, PostalCode, City,
        Email, Website, AccountCreditMax, RemainingPayment, InterestConditionsDescription, DeliveryMethodCode,
        PaymentConditionsCode, IsReferenceRequired
    from [r2].[DebtorInfo]
    where DebtorNo = @customerNo;
END
GO
CREATE PROCEDURE [cs].[Debtor_PageLoad] @Id int
AS
BEGIN
    SET NOCOUNT ON;
    select Id, Title, Body, SortIndex, IsActive
    from [cs].[DebtorPages]
    where Id = @Id;
END
GO
