namespace CustomerShop.Domain.Areas.Setup.Model
{
    /// <summary>
    /// A shop setup setting that SetupManager stores as JSON per customer.
    /// </summary>
    public interface ISetting
    {
    }
}
