using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Model.Settings;
using CustomerShop.Domain.Repositories;

namespace CustomerShop.Domain.Areas.Debtor.Repositories
{
    public class ShopPriceSettingRepository
    {
        /// <summary>
        /// The ERP keys the markup groups by debtor number; a customer id with no debtor gives no
        /// groups.
        /// </summary>
        public IEnumerable<CustomerShopPriceSetting> GetPriceSettings(int customerId)
        {
            var debtor = new DebtorRepository()[customerId];
            if (debtor == null) return Enumerable.Empty<CustomerShopPriceSetting>();
            return new NavDebtorSettingRepository().GetPriceSettings(debtor.DebtorNo);
        }
    }
}
