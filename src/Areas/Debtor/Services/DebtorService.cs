/*
 * Builds the per-shop DebtorContext by gathering settings, file ids, price groups, manufacturer
 * blacklist and add-on markups from several repositories. A request resolves its customer in one
 * of two ways: a customer id placed in HttpContext.Items by SetCurrent, or the shop domain taken
 * from the request URL or a set subdomain. Contexts resolved either way are kept in the ASP.NET
 * runtime cache for one minute. All state is static, so every instance returned by Instance shares
 * the same mock, subdomain and cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Caching;
using CustomerShop.Domain.Areas.AddonServices.Queries;
using CustomerShop.Domain.Areas.Debtor.Extensions;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Queries;
using CustomerShop.Domain.Areas.Debtor.Repositories;
using CustomerShop.Domain.Areas.Debtor.Repositories.Queries;
using CustomerShop.Domain.Repositories;
using CustomerShop.Domain.Repositories.Queries;
using CustomerShop.Domain.Utilities;

namespace CustomerShop.Domain.Areas.Debtor.Services
{
    /// <summary>
    /// Service for finding out what context the user is in.
    /// Determines what shop a user is looking at, by customer id or by shop domain.
    /// If the Cache is empty it should read in the latest data from the db
    /// </summary>
    public class DebtorService
    {
        /// <summary>
        /// Cache keys are this prefix followed by a customer id or a domain, for example
        /// ":debtorContext42" or ":debtorContextshop".
        /// </summary>
        private const string CachePrefixKey = ":debtorContext";
        internal static Cache Cache => HttpRuntime.Cache;
        private static readonly DapperRepository repository = new DapperRepository();
        internal static string subdomain;

        /// <summary>
        /// When set, Context returns this value for every caller and ignores the customer id and
        /// the cache.
        /// </summary>
        private static DebtorContext mocked;
        /// <summary>
        /// Outside a web request this falls back to a context for a placeholder URL, so reading
        /// Items and Request does not throw.
        /// </summary>
        private static HttpContextWrapper WebContext => new HttpContextWrapper(
            HttpContext.Current ?? new HttpContext(new HttpRequest("", "http://dummy", ""), new HttpResponse(TextWriter.Null)));

        public static DebtorService Instance => new DebtorService();

        private static int? CustomerId
        {
            get
            {
                if (!(WebContext.Items["customerId"] is int)) return null;
                return (int) WebContext.Items["customerId"];
            }
        }

        public static void SetMocked(DebtorContext context)
        {
            mocked = context;
        }

        /// <summary>
        /// A customer id passed explicitly always builds a fresh context without the cache. With no
        /// id, the cached lookup based on the request is used.
        /// </summary>
        public DebtorContext Context(int? customerId = null)
        {
            if (mocked != null) return mocked;
            if (customerId.HasValue) return GetContext(customerId.Value);
            return GetContext();
        }

        /// <summary>
        /// Assembles the context directly from the stores. Logo and terms ids are the Id of the
        /// first file of each type, or null when none exists.
        /// </summary>
        private static DebtorContext GetContext(int customerId)
        {
            var shopSetting = repository.Get<ShopSetting, int>(customerId);
            var debtorFileRepository = new DebtorFileRepository();
            var fileLookup = debtorFileRepository.GetFiles(customerId).ToLookup(k => k.FileType, d => d);
            DebtorSetting debtorSetting;
            using (var debtorRepository = new DebtorSettingRepository())
            {
                debtorSetting = debtorRepository[customerId] ?? DebtorSetting.Default(customerId);
            }
            
            var context = new DebtorContext
            {
                DebtorSetting = debtorSetting,
                ShopSetting = shopSetting,
                LogoId = fileLookup.Contains(FileType.Logo) ? fileLookup[FileType.Logo].First().Id : null,
                TermsId = fileLookup.Contains(FileType.Terms) ? fileLookup[FileType.Terms].First().Id : null,
                Profit = new Profit()
                {
                    ProfitGroups = new ShopPriceSettingRepository().GetPriceSettings(customerId)
                },
                ManufacturerBlackList =
                    new DapperRepository().Query(new ManufacturerBlacklistQuery(customerId)),
                AddOnCustomerMarkups =
                    new DapperRepository().Query(new AddOnCustomerMarkupByCustomerIdQuery(customerId))
            };

            return context;
        }

        internal static void SetSubdomain(string name)
        {
            subdomain = name;
        }
        
        /// <summary>
        /// A customer id set for the request wins over the domain. On a cache miss the domain is
        /// mapped to a customer through ShopSettingByUrlQuery, and the loader returns null when no
        /// shop matches that domain.
        /// </summary>
        private static DebtorContext GetContext()
        {
            if (CustomerId != null)
                return Cache.Ensure($"{CachePrefixKey}{CustomerId.Value}", TimeSpan.FromMinutes(1), () => GetContext(CustomerId.Value));
            var domain = subdomain ?? WebContext.Request.Url.ShopDomainFragment();
            return Cache.Ensure(CachePrefixKey + domain, TimeSpan.FromMinutes(1),
                () =>
                {
                    var shopSetting = new DapperRepository().Query(new ShopSettingByUrlQuery(domain));
                    return shopSetting == null ? null : GetContext(shopSetting.CustomerId);
                });
        }

        /// <summary>
        /// Removes only the entry keyed by customer id. A context cached under a domain key stays
        /// until its minute runs out.
        /// </summary>
        public static void Evict(int customerId)
        {
            Cache.Remove($"{CachePrefixKey}{customerId}");
        }

        /// <summary>
        /// Stores or overwrites the id in the current request's Items, where CustomerId reads it.
        /// </summary>
        public static void SetCurrent(int customerId)
        {
            if (WebContext.Items.Contains("customerId"))
                WebContext.Items["customerId"] = customerId;
            else
                WebContext.Items.Add("customerId", customerId);
        }
    }
}
