using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Web;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Debtor.Services;
using CustomerShop.Domain.Areas.Localization.Extensions;
using CustomerShop.Domain.Areas.Products.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Products.Repositories.Queries;
using CustomerShop.Domain.Extensions;
using CustomerShop.Domain.Tasks;
using CustomerShop.Domain.Utilities;

namespace CustomerShop.Domain.Areas.OrderProcessor.Tasks
{
    /// <summary>
    /// Loads the order, mails it from its shop with the lines and totals, then saves what the
    /// subclass marks as sent, so the order is not picked for this mail again. The mail is sent
    /// before the mark is saved: a failed save sends it again on the next run.
    /// </summary>
    public abstract class OrderMailTask
    {
        private readonly DomainTask<MailMessage> mailMessageDomainTask;
        private readonly ItemRepository itemRepository;
        private readonly OrderRepository orderRepository = new OrderRepository();

        protected OrderMailTask(DomainTask<MailMessage> mailMessageDomainTask, ItemRepository itemRepository)
        {
            this.mailMessageDomainTask = mailMessageDomainTask;
            this.itemRepository = itemRepository;
        }

        public void Execute(Guid orderId)
        {
            var order = orderRepository[orderId];
            var context = DebtorService.Instance.Context(order.CustomerId);
            var shop = context.ShopSetting;

            using (var message = new MailMessage
            {
                From = new MailAddress(shop.ContactEmail, shop.ShopName),
                Subject = Subject(order, shop),
                SubjectEncoding = Encoding.UTF8,
                Body = Body(order, context),
                BodyEncoding = Encoding.UTF8,
                IsBodyHtml = true
            })
            {
                message.To.Add(Recipient(order, shop));
                Attach(message, order, context);
                mailMessageDomainTask.Execute(message);
            }

            MarkSent(order);
            orderRepository.Update(order);
        }

        protected abstract MailAddress Recipient(Order order, ShopSetting shop);

        protected abstract string Subject(Order order, ShopSetting shop);

        /// <summary>
        /// The opening text of the mail, before the order; line breaks are kept.
        /// </summary>
        protected abstract string Introduction(Order order, ShopSetting shop);

        protected virtual void Attach(MailMessage message, Order order, DebtorContext context)
        {
        }

        protected abstract void MarkSent(Order order);

        private string Body(Order order, DebtorContext context)
        {
            var shop = context.ShopSetting;
            var items = Items(order, context);
            var body = new StringBuilder()
                .AppendFormat("<p>{0}</p>", Encode(Introduction(order, shop)).Replace("\n", "<br />"))
                .AppendFormat("<p>Ordrenummer: {0}<br />Bestilt: {1}</p>", order.NumericOrderId, (order.Accepted ?? order.Created).StyleDate())
                .Append("<table>");

            // Lines of item 0 only group their children, and removed lines keep a quantity of 0.
            foreach (var line in order.DecendingOrderLines.Where(l => l.ItemId != 0 && l.Quantity > 0))
            {
                var item = items.FirstOrDefault(i => i.ItemId == line.ItemId) ?? line.Item;
                var text = item != null ? $"{item.Text1} {item.Text2}" : $"Varenr. {line.ItemId}";
                body.AppendFormat("<tr><td>{0} stk.</td><td>{1}</td><td>{2}</td></tr>", line.Quantity, Encode(text), Money(line.TotalPrice, context));
            }

            return body
                .AppendFormat("<tr><td></td><td>I alt ekskl. moms</td><td>{0}</td></tr>", Money(order.TotalPrice, context))
                .AppendFormat("<tr><td></td><td>Moms</td><td>{0}</td></tr>", Money(order.TotalVat, context))
                .AppendFormat("<tr><td></td><td>I alt inkl. moms</td><td>{0}</td></tr>", Money(order.TotalInclVat, context))
                .Append("</table>")
                .AppendFormat("<p>Bestilt af:<br />{0}<br />{1}<br />{2} {3}<br />{4}<br />{5}</p>",
                    Encode(order.Name), Encode(order.Address), Encode(order.Zipcode), Encode(order.City), Encode(order.Phone), Encode(order.Email))
                .AppendFormat("<p>Med venlig hilsen<br />{0}<br />{1}<br />{2} {3}<br />{4} {5}</p>",
                    Encode(shop.ShopName), Encode(shop.Address), Encode(shop.Zipcode), Encode(shop.City), Encode(shop.ContactPhone), Encode(shop.ContactEmail))
                .ToString();
        }

        /// <summary>
        /// ItemsByIdsQuery and the fixed items take the shop from the current request, which a
        /// service has not, so the order's shop stands in for it while the items are read.
        /// </summary>
        private IEnumerable<Item> Items(Order order, DebtorContext context)
        {
            DebtorService.SetMocked(context);
            try
            {
                return itemRepository.Query(new ItemsByIdsQuery(order.CustomerId, order.DecendingOrderLines.Select(l => l.ItemId)));
            }
            finally
            {
                DebtorService.SetMocked(null);
            }
        }

        private static object Money(decimal amount, DebtorContext context)
        {
            return amount.MoneyString().Money(Compability.Mail, debtorContext: context);
        }

        private static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }
    }
}
