/*
 * Reads and writes a customer's Navision shop settings, price settings and manufacturer choices.
 * Every method creates a new NavDebtorSettingRepository and passes the call through. Only the shop
 * settings read changes the data: it copies in the customer id and turns the store's "not set"
 * marker on the six fee and price fields into null.
 */
using System.Collections.Generic;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Repositories;
using CustomerShop.Domain.Model.Settings;

namespace CustomerShop.Domain.Areas.Debtor.Services
{
    public class NavDebtorService
    {
        /// <summary>
        /// Returns null when the repository finds no settings for the customer number.
        /// </summary>
        public NavShopSetting GetNavShopSetting(string customerNo, int customerId)
        {
            // The settings store uses -1 to mean "not set".
            const int notSet = -1;
            var repo = new NavDebtorSettingRepository();
            var shopSetting = repo.GetShopSetting(customerNo);
            if (shopSetting == null)
            {
                return null;
            }

            // The customer id comes from the caller, not from the settings store.
            shopSetting.CustomerId = customerId;
            // Only the exact marker becomes null. For example, MaxFreight -1 becomes null, while 0
            // stays 0.
            shopSetting.FreeShipping = shopSetting.FreeShipping == notSet ? null : shopSetting.FreeShipping;
            shopSetting.MaxFreight = shopSetting.MaxFreight == notSet ? null : shopSetting.MaxFreight;
            shopSetting.PrivateAddressFee = shopSetting.PrivateAddressFee == notSet ? null : shopSetting.PrivateAddressFee;
            shopSetting.BusinessAddressFee = shopSetting.BusinessAddressFee == notSet ? null : shopSetting.BusinessAddressFee;
            shopSetting.ManualPickupFee = shopSetting.ManualPickupFee == notSet ? null : shopSetting.ManualPickupFee;
            shopSetting.PricePerUnit = shopSetting.PricePerUnit == notSet ? null : shopSetting.PricePerUnit;
            return shopSetting;
        }

        public List<CustomerShopPriceSetting> GetShopPriceSetting(string customerNo)
        {
            var repo = new NavDebtorSettingRepository();
            var priceSettings = repo.GetPriceSettings(customerNo);

            return priceSettings;
        }


        public void SaveShopGeneralSetting(NavShopSetting setting) {
            var repo = new NavDebtorSettingRepository();
            repo.SetShopGeneralSetting(setting);
        }

        public void SaveShopShipmentSettings(NavShopSetting shopSetting)
        {
            var repo = new NavDebtorSettingRepository();
            repo.SetShopShipmentSetting(shopSetting);
        }

        public void SaveTechSettings(NavShopSetting shopSetting)
        {
            var repo = new NavDebtorSettingRepository();
            repo.SetShopTechSetting(shopSetting);
        }
        public void SaveShopDefaultPriceMarkups(NavShopSetting shopSetting)
        {
            var repo = new NavDebtorSettingRepository();
            repo.SetShopDefaultPriceSetting(shopSetting);
        }

        /// <summary>
        /// Saves one price setting row, scoped by the customer number passed alongside it.
        /// </summary>
        public void SavePriceSettingRow(CustomerShopPriceSetting priceSetting, string customerNo)
        {
            var repo = new NavDebtorSettingRepository();
            repo.SetSinglePriceSetting(priceSetting, customerNo);
        }

        /// <summary>
        /// Calls CreateManufacturers for the customer number before reading, so the read follows
        /// that call on the same repository.
        /// </summary>
        public List<NavManufacturer> GetManufacturers(string customerNo)
        {

            var repo = new NavDebtorSettingRepository();
            repo.CreateManufacturers(customerNo);
            var manufacturers = repo.GetManufacturers(customerNo);
            return manufacturers;
        }

        /// <summary>
        /// The dictionary is passed to the repository unchanged, together with both the customer
        /// number and the id.
        /// </summary>
        public void SaveManufacturers(string customerNo, int customerId, Dictionary<string, bool> manufacturerSetting)
        {
            var repo = new NavDebtorSettingRepository();
            repo.SetManufacturers(customerNo, customerId, manufacturerSetting);
        }
    }
}
