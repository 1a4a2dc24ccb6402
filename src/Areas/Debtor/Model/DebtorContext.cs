using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CustomerShop.Domain.Areas.AddonServices.Model;
using CustomerShop.Domain.Areas.VAT;
using System.Globalization;
using CustomerShop.Domain.Areas.Debtor.Repositories;

namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class DebtorContext
    {
        public DebtorContext()
        {
            DebtorSetting = new DebtorSetting();
            ManufacturerBlackList = new Collection<string>();
            AddOnCustomerMarkups = Enumerable.Empty<AddOnCustomerMarkup>();
        }
        public DebtorSetting DebtorSetting { get; set; }

        public ShopSetting ShopSetting { get; set; } = new ShopSetting();

        public int CustomerId => ShopSetting.CustomerId;

        public Profit Profit { get; set; } = new Profit();

        public string LogoId { get; set; }

        public string TermsId { get; set; }

        public CultureInfo Language => DebtorSetting.GetLangauge();

        public ICollection<string> ManufacturerBlackList { get; set; }
        public IEnumerable<AddOnCustomerMarkup> AddOnCustomerMarkups { get; set; }
        public VATService VATService => new VATService();
    }
}
