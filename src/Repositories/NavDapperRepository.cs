namespace CustomerShop.Domain.Repositories
{
    /// <summary>
    /// The queries of DapperRepository on the ERP database.
    /// </summary>
    public class NavDapperRepository : Repository
    {
        protected override string ConnectionStringSettingName
        {
            get { return "connection-navision"; }
        }
    }
}
