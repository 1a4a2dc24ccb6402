/*
 * Fills in the abstract parts of OrderMailTask for the customer's confirmation, while the base
 * loads the order, builds and sends the mail, and saves it after MarkSent. This class addresses
 * the mail to the order's own e-mail and marks it sent with IsOrderConfirmationSentToCustomer. It
 * also adds the cancellation form PDF as the mail's one attachment.
 */
using System.Net.Mail;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.CancellationForm;
using CustomerShop.Domain.Areas.CancellationForm.Model;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Areas.Products.Repositories;
using CustomerShop.Domain.Areas.Setup;
using CustomerShop.Domain.Tasks;

namespace CustomerShop.Domain.Areas.OrderProcessor.Tasks.OrderConfirmation
{
    /// <summary>
    /// Mails the customer the confirmation of an order the customer approved, with the shop's
    /// cancellation form unless the shop's CancellationFormSetting turns it off.
    /// </summary>
    public class OrderConfirmationMailTask : OrderMailTask
    {
        public OrderConfirmationMailTask(DomainTask<MailMessage> mailMessageDomainTask, ItemRepository itemRepository)
            : base(mailMessageDomainTask, itemRepository)
        {
        }

        protected override MailAddress Recipient(Order order, ShopSetting shop)
        {
            // MailAddress throws on an empty or malformed e-mail, which stops Execute before
            // anything is sent or marked.
            return new MailAddress(order.Email, order.Name);
        }

        protected override string Subject(Order order, ShopSetting shop)
        {
            // A null NumericOrderId prints as nothing, so the subject then ends in "ordre ".
            return $"Ordrebekræftelse fra {shop.ShopName} - ordre {order.NumericOrderId}";
        }

        protected override string Introduction(Order order, ShopSetting shop)
        {
            return $"Kære {order.Name}\n\nTak for din ordre. Hermed bekræfter vi din bestilling.";
        }

        protected override void Attach(MailMessage message, Order order, DebtorContext context)
        {
            // The setting is read for the order's customer on every mail. When it is off, the mail
            // goes without the form and is still marked sent.
            if (!new SetupManager().Get<CancellationFormSetting>(order.CustomerId).EnableSendingCancellationForm)
                return;

            var shop = context.ShopSetting;
            var form = new CancellationFormService
            {
                OrderNumber = order.NumericOrderId ?? 0,
                OrderDate = order.Accepted ?? order.Created,
                Name = order.Name,
                Address = order.Address,
                Zipcode = order.Zipcode,
                City = order.City,
                Email = order.Email,
                DebtorName = shop.ShopName,
                DebtorAddress = shop.Address,
                DebtorZipcode = shop.Zipcode,
                DebtorCity = shop.City,
                DebtorEmail = shop.ContactEmail
            };
            // The attachment owns the stream and closes it with the message.
            message.Attachments.Add(new Attachment(form.GetStream(), "Standardfortrydelsesformular.pdf", "application/pdf"));
        }

        protected override void MarkSent(Order order)
        {
            order.IsOrderConfirmationSentToCustomer = true;
        }
    }
}
