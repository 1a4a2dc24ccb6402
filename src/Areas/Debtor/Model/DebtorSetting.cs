using CustomerShop.Domain.Model.Settings;
using log4net;
using Serilog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;

namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class DebtorSetting
    {
        public int CustomerId { get; set; }
        public decimal? FreeShipping { get; set; }
        public decimal? MaxFreight { get; set; }
        public decimal? PrivateAddressFee { get; set; }
        public decimal? BusinessAddressFee { get; set; }
        public decimal? ManualPickupFee { get; set; }
        public decimal? PricePerUnit { get; set; }
        public bool ShowAddressOnIndexPage { get; set; }
        public bool EnableRegistrationLookup { get; set; }
        public bool HomeFeatureLeft { get; set; }
        public bool HomeFeatureCenter { get; set; }
        public bool HomeFeatureRight { get; set; }
        public string HomeLink { get; set; }
        public string Language { get; set; }
        public string Bank { get; set; }
        public bool RequireOrderConfirmViaEmail { get; set; }
        public bool EnableMountOnCar { get; set; }

        public Uri GetHomepageUrl()
        {
            return GetHomeLink() ?? new Uri("/", UriKind.Relative);
        }

        public Uri GetHomeLink()
        {
            Uri uri;
            if (Uri.TryCreate(HomeLink, UriKind.Absolute, out uri))
                return uri;
            if (Uri.TryCreate("http://" + HomeLink, UriKind.Absolute, out uri))
                return uri;
            return null;
        }

        public bool HasHomeLink()
        {
            return GetHomeLink() != null;
        }

        public IEnumerable<string> BankInformations()
        {
            if (String.IsNullOrWhiteSpace(Bank))
                return Enumerable.Empty<string>();
            var nowhite = from d in Bank.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                          select d.Trim();
            return nowhite;
        }

        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CultureInfo GetLangauge()
        {
            CultureInfo cultureInfo = null;
            var overrideLocale = ConfigurationManager.AppSettings["Override-Locale"];
            if (!String.IsNullOrWhiteSpace(overrideLocale))
                return new CultureInfo(overrideLocale);

            if (!String.IsNullOrWhiteSpace(Language))
            {
                try
                {
                    cultureInfo = new CultureInfo(Language);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            return cultureInfo ?? new CultureInfo("da-DK");
        }

        public static DebtorSetting Default(int customerId)
        {
            return new DebtorSetting()
            {
                EnableRegistrationLookup = true,
                ShowAddressOnIndexPage = true,
                CustomerId = customerId
            };
        }
    }
}
