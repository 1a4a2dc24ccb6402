using System.Net.Mail;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Tasks;

namespace CustomerShop.Domain.Areas.OrderProcessor.Tasks.OrderConfirmationCopy
{
    /// <summary>
    /// Mails the shop a copy of the confirmation of an order the customer approved, to the order's
    /// own debtor e-mail when it has one, else to the shop's order e-mail.
    /// </summary>
    public class OrderConfirmationCopyMailTask : OrderMailTask
    {
        public OrderConfirmationCopyMailTask(DomainTask<MailMessage> mailMessageDomainTask, ItemRepository itemRepository)
            : base(mailMessageDomainTask, itemRepository)
        {
        }

        protected override MailAddress Recipient(Order order, ShopSetting shop)
        {
            return new MailAddress(string.IsNullOrWhiteSpace(order.CustomDebtorEmail) ? shop.OrderAcceptEmail : order.CustomDebtorEmail, shop.ShopName);
        }

        protected override string Subject(Order order, ShopSetting shop)
        {
            return $"Kopi af ordrebekræftelse - ordre {order.NumericOrderId} fra {order.Name}";
        }

        protected override string Introduction(Order order, ShopSetting shop)
        {
            return $"Kopi af ordrebekræftelsen sendt til {order.Name} ({order.Email}).";
        }

        protected override void MarkSent(Order order)
        {
            order.IsOrderConfirmationSentToDebtor = true;
        }
    }
}
