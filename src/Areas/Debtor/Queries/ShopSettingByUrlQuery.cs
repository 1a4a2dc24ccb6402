using System.Data;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Repositories.Queries;
using DapperExtensions;

namespace CustomerShop.Domain.Areas.Debtor.Queries
{
    public class ShopSettingByUrlQuery : IQuery<ShopSetting>
    {
        private readonly string shopSubdomain;

        public ShopSettingByUrlQuery(string shopSubdomain)
        {
            this.shopSubdomain = shopSubdomain;
        }

        public ShopSetting Execute(IDbConnection connection)
        {
            var predicate = Predicates.Field<ShopSetting>(f => f.ShopSubdomain, Operator.Eq, shopSubdomain);
            var setting = connection.GetList<ShopSetting>(predicate).FirstOrDefault();
            return setting;
        }
    }
}
