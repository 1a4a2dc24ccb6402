// The library's example: one visitor's basket in a shop, as the web shop builds it.
using System;
using System.Globalization;
using System.Linq;
using CustomerShop.Domain.Areas.Basket.Services;
using CustomerShop.Domain.Areas.Debtor.Extensions;
using CustomerShop.Domain.Areas.Debtor.Queries;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Repositories;

namespace Example
{
    static class Program
    {
        static void Main()
        {
            // The web shop serves each shop on its own subdomain: the shop is found by it and its context
            // is fixed for the rest of the request (here, without a web request, through SetMocked).
            var shop = new DapperRepository().Query(new ShopSettingByUrlQuery(new Uri("https://daekbutikken.drabelix.dk/").ShopDomainFragment()));
            var context = DebtorService.Instance.Context(shop.CustomerId);
            DebtorService.SetMocked(context);
            CultureInfo.CurrentCulture = context.Language;
            Console.WriteLine($"Shop: {context.ShopSetting.ShopName} (customer {context.CustomerId})");

            BasketService.Initialize(() => "127.0.0.1", () => "example");
            var baskets = new BasketService();
            var order = baskets.CreateOrRetrive(null, context.CustomerId);

            var tire = new TireRepository().BySize(context.ShopSetting, context.CustomerId, 205, 55, 16).OrderBy(t => t.ItemId).First();
            order.Add(context, tire, 4, 0);
            baskets.Update(order);

            Console.WriteLine($"Basket {order.Id}");
            foreach (var line in order.DecendingOrderLines)
                Console.WriteLine($"  {line.Quantity,2} x {line.Item?.Text1,-28} {line.UnitPrice,10:N2} {line.TotalPrice,10:N2}");
            Console.WriteLine($"  Total excl. VAT {order.TotalPrice,27:N2}");
            Console.WriteLine($"  VAT             {order.TotalVat,27:N2}");
            Console.WriteLine($"  Total incl. VAT {order.TotalInclVat,27:N2}");
        }
    }
}
