using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Model.Settings;
using Dapper;
using Serilog;

namespace CustomerShop.Domain.Areas.Debtor.Repositories
{
    public class NavDebtorSettingRepository
    {
        public NavShopSetting GetShopSetting(string customerNo)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
            {
                return
                    connection.Query<NavShopSetting>("cs.[Customer Shop Settings - Get]", 
                            new { CustomerNo = customerNo }, 
                            commandType: System.Data.CommandType.StoredProcedure)
                        .FirstOrDefault();
            }
        }

        public List<CustomerShopPriceSetting> GetPriceSettings(string customerNo)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
            {
                return
                    connection.Query<CustomerShopPriceSetting>("[cs].[Customer Shop Price Settings - Get]",
                            new { CustomerNo=customerNo }, 
                            commandType: System.Data.CommandType.StoredProcedure)
                        .ToList();
            }
        }

        public List<NavManufacturer> GetManufacturers(string customerNo)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
            {
                return
                    connection.Query<NavManufacturer>("[cs].[Customer Shop Manufacturers - Get]",
                            new { CustomerNo = customerNo }, 
                            commandType: System.Data.CommandType.StoredProcedure)
                        .ToList();
            }
        }

        public void SetShopGeneralSetting(NavShopSetting shopSetting)
        {
            try
            {
                using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
                {
                    connection.Execute("[cs].[Customer Shop General Settings - Update]", new
                    {
                        ShopName = shopSetting.ShopName,
                        ShopPayoff = shopSetting.ShopPayoff,
                        ContactEmail = shopSetting.ContactEmail,
                        OrderAcceptEmail = shopSetting.OrderAcceptEmail,
                        ContactPhone = shopSetting.ContactPhone,
                        RequireOrderConfirmViaEmail = shopSetting.RequireOrderConfirmViaEmail,
                        MoutingOffered = shopSetting.MoutingOffered,
                        EnableMountOnCar = shopSetting.EnableMountOnCar,
                        PriceIncludesVat = shopSetting.PriceIncludesVat,
                        ShowAddressOnIndexPage = shopSetting.ShowAddressOnIndexPage,
                        EnableRegistrationLookup = shopSetting.EnableRegistrationLookup,
                        Language = shopSetting.Language,
                        Bank = shopSetting.Bank,
                        CustomerNo = shopSetting.CustomerNo
                    },    commandType: System.Data.CommandType.StoredProcedure);
                    UpdateWebCache(shopSetting.CustomerNo, shopSetting.CustomerId);
                }
            }
            catch (Exception ex)
            {
                Log.Information(ex,$"Failed to update Shop General Settings for customerNo: {shopSetting.CustomerNo}");
                throw;
            }
        }

        public void SetShopShipmentSetting(NavShopSetting shopSetting)
        {
            try
            {
                using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
                {
                    connection.Execute("[cs].[Customer Shop Shipment Settings - Update]", new
                    {
                        ExtraDeliveryTime = shopSetting.ExtraDeliveryTime,      
                        AllowDropShipment = shopSetting.AllowDropShipment,
                        AllowInstorePickup = shopSetting.AllowInstorePickup,
                        FreeShipping = shopSetting.FreeShipping,
                        MaxFreight = shopSetting.MaxFreight,
                        PrivateAddressFee = shopSetting.PrivateAddressFee,
                        BusinessAddressFee = shopSetting.BusinessAddressFee,
                        ManualPickupFee = shopSetting.ManualPickupFee,
                        PricePerUnit = shopSetting.PricePerUnit,
                        CustomerNo = shopSetting.CustomerNo
                    },commandType: System.Data.CommandType.StoredProcedure);
                }
                UpdateWebCache(shopSetting.CustomerNo, shopSetting.CustomerId);
            }
            catch (Exception ex)
            {
                Log.Information(ex, $"Failed to update Shop Shipment Settings for customerNo: {shopSetting.CustomerNo}");
                throw;
            }
        }

        public void SetShopTechSetting(NavShopSetting shopSetting)
        {
            try
            {
                using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
                {
                    connection.Execute("[cs].[Customer Shop Tech Settings - Update]", new
                    {
                        HomeLink = shopSetting.HomeLink,
                        HomeFeatureLeft = shopSetting.HomeFeatureLeft, 
                        HomeFeatureCenter = shopSetting.HomeFeatureCenter,
                        HomeFeatureRight = shopSetting.HomeFeatureRight,
                        ShowCustomShopFooter = shopSetting.ShowCustomShopFooter,
                        ShopFooter = shopSetting.ShopFooter,
                        ShopMainColorCode = shopSetting.ShopMainColorCode,
                        IsEmbedded = shopSetting.IsEmbedded,
                        EmbedUrl = shopSetting.EmbedUrl,
                        GoogleAnalyticsId = shopSetting.GoogleAnalyticsId,
                        CustomerNo = shopSetting.CustomerNo
                    },commandType: System.Data.CommandType.StoredProcedure);
                }
                UpdateWebCache(shopSetting.CustomerNo, shopSetting.CustomerId);
            }
            catch (Exception ex)
            {
                Log.Information(ex,$"Failed to update Shop Tech Settings for customerNo: {shopSetting.CustomerNo}");
                throw;
            }
        }

        public void SetShopDefaultPriceSetting(NavShopSetting shopSetting)
        {
            try
            {
                using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
                {
                    connection.Execute("[cs].[Customer Shop Default Price Settings - Update]", new
                    {
                        DefaultRelativeMarkup = shopSetting.DefaultRelativeMarkup,
                        DefaultAbsoluteMarkup = shopSetting.DefaultAbsoluteMarkup,
                        CustomerNo = shopSetting.CustomerNo
                    },commandType: System.Data.CommandType.StoredProcedure);
                }
                UpdateWebCache(shopSetting.CustomerNo, shopSetting.CustomerId);
            }
            catch (Exception ex)
            {
                Log.Information(ex,$"Failed to update Shop Default Price Setting for customerNo: {shopSetting.CustomerNo}");
                throw;
            }
        }

        public void SetSinglePriceSetting(CustomerShopPriceSetting priceSetting, string customerNo)
        {
            try
            {
                using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
                {
                    connection.Execute("cs.[Customer Shop Price Settings - Update]", new
                    {
                        Hide = priceSetting.Hide,
                        RelativeMarkup = priceSetting.RelativeMarkup,
                        AbsoluteMarkup = priceSetting.AbsoluteMarkup,
                        Statistics = priceSetting.Statistics,
                        Quality = priceSetting.Quality,
                        Dimension = priceSetting.Dimension,
                        CustomerNo = customerNo
                    },commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch (Exception ex)
            {
                Log.Information(ex,$"Failed to update A priceSetting row for customerNo: {customerNo}");
                throw;
            }
        }

        public void SetManufacturers(string customerNo, int customerId, Dictionary<string, bool> manufacturerSetting)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
            {
                foreach (var man in manufacturerSetting)
                {
                    connection.Execute("[cs].[Customer Shop Manufacturer - Update]", new
                    {
                        CustomerNo = customerNo,
                        ManufacturerCode = man.Key,
                        Hide = man.Value
                    },commandType: System.Data.CommandType.StoredProcedure);
                }
                UpdateWebCache(customerNo, customerId);
            }
        }

        public void UpdateWebCache(string customerNo, int customerId)
        {
            if (string.IsNullOrEmpty(customerNo) || customerId < 0)
            {
                Log.Error("UpdateDebtor_Touch failed, no customerId or customerNo");
                return;
            }
            
            try
            {
                using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
                {
                    connection.Execute("[cs].[Lds_WebData_UpdateDebtor_Touch]",
                        new {CustomerNo = customerNo, CustomerId = customerId}, 
                        commandType: System.Data.CommandType.StoredProcedure);
                    
                    Log.Information($"UpdateDebtor_Touch ");
                }
            }
            catch (Exception ex)
            {
                Log.Information(ex,$"Failed to update Shop Shipment Settings for customerNo: {customerNo}");
                throw;
            }
        }

        public void CreateManufacturers(string customerNo)
        {
            using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connection-navision"].ConnectionString))
            {
                connection.ExecuteScalar("[cs].[Lds_Web_CustomerShop_Manufacturers_Create]",
                    new {
                        CustomerNo = customerNo
                    },
                    commandType: System.Data.CommandType.StoredProcedure);
            }
        }
    }
}
