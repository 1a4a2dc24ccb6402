namespace CustomerShop.Domain.Repositories
{
    /// <summary>
    /// Runs the car catalogue queries on the database that holds cs.Cars.
    /// </summary>
    public class CarRepository2 : Repository
    {
        protected override string ConnectionStringSettingName
        {
            get { return "connection-webcache"; }
        }
    }
}
