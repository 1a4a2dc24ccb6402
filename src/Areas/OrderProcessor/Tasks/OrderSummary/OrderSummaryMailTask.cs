/*
 * Supplies the summary mail's recipient, texts and sent mark to OrderMailTask, which sends the
 * mail and then saves the order. The mark here is a status change rather than a flag, so the saved
 * Status is what records that this mail went out.
 */
using System.Net.Mail;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Tasks;

namespace CustomerShop.Domain.Areas.OrderProcessor.Tasks.OrderSummary
{
    /// <summary>
    /// Mails the customer a summary of an approved order and moves it on to
    /// ApprovalMessageSentToCustomer.
    /// </summary>
    public class OrderSummaryMailTask : OrderMailTask
    {
        public OrderSummaryMailTask(DomainTask<MailMessage> mailMessageDomainTask, ItemRepository itemRepository)
            : base(mailMessageDomainTask, itemRepository)
        {
        }

        protected override MailAddress Recipient(Order order, ShopSetting shop)
        {
            return new MailAddress(order.Email, order.Name);
        }

        protected override string Subject(Order order, ShopSetting shop)
        {
            return $"Din bestilling hos {shop.ShopName} - ordre {order.NumericOrderId}";
        }

        protected override string Introduction(Order order, ShopSetting shop)
        {
            return $"Kære {order.Name}\n\nTak for din bestilling. Her er en oversigt over ordren.";
        }

        protected override void MarkSent(Order order)
        {
            // This is set only after the send has returned, and the base then writes it with
            // OrderRepository.Update.
            order.Status = OrderStatus.ApprovalMessageSentToCustomer;
        }
    }
}
