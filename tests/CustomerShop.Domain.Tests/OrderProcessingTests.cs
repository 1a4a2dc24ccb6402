/*
 * Runs the order processing service against orders saved through the repository. The mails it
 * sends are read back from the SMTP pickup directory set in configuration, or counted by a task
 * that stands in for sending. One test checks which mail each order status produces, the status
 * and flags left afterwards, and that a second run mails nothing. The other starts a second run
 * while the first is still sending and checks that the order is mailed once.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.OrderProcessor;
using CustomerShop.Domain.Tasks;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class OrderProcessingTests
    {
        const int CustomerId = 23001;

        public OrderProcessingTests()
        {
            Db.Start();
        }

        [Fact]
        public void Process_mails_the_summary_the_confirmation_with_the_form_and_the_copy_once()
        {
            // The order accept address receives the copy of a confirmation, and the shop address
            // fields appear on the saved orders' shop.
            Db.Execute(@"insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Name], [Contact Email], [Order Accept Email], Address, Zipcode, City)
                         values (@CustomerId, 'Dæk og Fælge ApS', 'kontakt@job23.example.dk', 'ordre@job23.example.dk', 'Havnegade 12', '5000', 'Odense C')", new { CustomerId });
            // An OrderApproved order yields one summary mail and moves to
            // ApprovalMessageSentToCustomer. A CustomerApproved order yields a confirmation to the
            // customer plus a copy, and both sent flags are set.
            var approved = Save(230101, OrderStatus.OrderApproved, "anna@job23.example.dk");
            var customerApproved = Save(230102, OrderStatus.CustomerApproved, "bo@job23.example.dk");

            // Mails are dropped as .eml files in this directory, which is emptied first so old
            // files are not counted.
            var pickup = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).SpecifiedPickupDirectory.PickupDirectoryLocation;
            Directory.CreateDirectory(pickup);
            foreach (var file in Directory.GetFiles(pickup, "*.eml"))
                File.Delete(file);

            var service = new OrderProcessingService();
            service.Process();

            // Orders of other tests may be mailed as well; only this test's recipients are counted.
            var mails = Directory.GetFiles(pickup, "*.eml").Select(File.ReadAllText).Where(m => To(m).Contains("@job23.example.dk")).ToList();
            Assert.Equal(3, mails.Count);
            var summary = Assert.Single(mails, m => To(m).Contains("<anna@job23.example.dk>"));
            Assert.Contains("230101", summary);
            var confirmation = Assert.Single(mails, m => To(m).Contains("<bo@job23.example.dk>"));
            Assert.Contains("230102", confirmation);
            Assert.Contains("application/pdf; name=Standardfortrydelsesformular.pdf", confirmation);
            var copy = Assert.Single(mails, m => To(m).Contains("<ordre@job23.example.dk>"));
            Assert.Contains("230102", copy);

            Assert.Equal(OrderStatus.ApprovalMessageSentToCustomer, new OrderRepository()[approved].Status);
            var stored = new OrderRepository()[customerApproved];
            Assert.True(stored.IsOrderConfirmationSentToCustomer && stored.IsOrderConfirmationSentToDebtor);

            // A second run must mail nothing more, since the statuses and flags were updated; the
            // count stays at three.
            service.Process();
            Assert.Equal(3, Directory.GetFiles(pickup, "*.eml").Select(File.ReadAllText).Count(m => To(m).Contains("@job23.example.dk")));
        }

        [Fact]
        public async Task A_run_started_while_another_is_still_mailing_mails_no_order_twice()
        {
            Db.Execute("insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Name], [Contact Email]) values (23002, 'Hjulhuset', 'kontakt@job25.example.dk')");
            Save(230201, OrderStatus.CustomerApproved, "cia@job25.example.dk", 23002);
            var mail = new HeldMail();
            // HeldMail is passed as the task that sends each message.
            var service = new OrderProcessingService(null, mail, false);

            var first = Task.Run(() => service.Process());
            // This waits up to 30 seconds for the first run to reach the send, so the second run
            // starts while that send is still held.
            Assert.True(mail.Entered.Wait(TimeSpan.FromSeconds(30)));
            service.Process();
            mail.Release.Set();
            await first;

            // One mail for the one order means the run started meanwhile did not send it again.
            Assert.Equal(1, mail.Sent);
        }

        /// <summary>Counts the mails to job25's customer and holds the first until released.</summary>
        class HeldMail : DomainTask<MailMessage>
        {
            /// <summary>
            /// Entered signals that the first matching mail is being sent, and Release lets that
            /// send finish.
            /// </summary>
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim(), Release = new ManualResetEventSlim();
            public int Sent;

            public override void Execute(MailMessage message)
            {
                if (!message.To.ToString().Contains("@job25.example.dk"))
                    return;
                // Interlocked keeps the count exact when both runs call in at once, and only the
                // first mail blocks.
                if (Interlocked.Increment(ref Sent) == 1)
                {
                    Entered.Set();
                    Release.Wait();
                }
            }
        }

        /// <summary>
        /// Saves one order for the given customer, 23001 unless another is passed, and returns its
        /// id for reading it back.
        /// </summary>
        static Guid Save(int number, OrderStatus status, string email, int customerId = CustomerId)
        {
            var order = new Order(Guid.NewGuid(), customerId)
            {
                Status = status, NumericOrderId = number, Name = "Kunde " + number, Email = email,
                Address = "Kirkevej 3", Zipcode = "8000", City = "Aarhus C", Phone = "12345678"
            };
            // The delivery fee is one of the shop's fixed items.
            order.Add(9000000, 1, 99m, 0);
            new OrderRepository().SaveOrUpdate(order);
            return order.Id;
        }

        static string To(string mail)
        {
            // The first header line beginning "To:", or an empty string if there is none, so
            // Contains can be called on the result in every case.
            return mail.Split('\n').FirstOrDefault(l => l.StartsWith("To:")) ?? "";
        }
    }
}
