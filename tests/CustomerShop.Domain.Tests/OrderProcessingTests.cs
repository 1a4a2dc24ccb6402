using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using CustomerShop.Domain.Areas.Basket.Model;
using CustomerShop.Domain.Areas.Basket.Repositories;
using CustomerShop.Domain.Areas.OrderProcessor;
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
            Db.Execute(@"insert into cs.[Customer Shop Settings] ([Customer Id], [Shop Name], [Contact Email], [Order Accept Email], Address, Zipcode, City)
                         values (@CustomerId, 'Dæk og Fælge ApS', 'kontakt@job23.example.dk', 'ordre@job23.example.dk', 'Havnegade 12', '5000', 'Odense C')", new { CustomerId });
            var approved = Save(230101, OrderStatus.OrderApproved, "anna@job23.example.dk");
            var customerApproved = Save(230102, OrderStatus.CustomerApproved, "bo@job23.example.dk");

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

            service.Process();
            Assert.Equal(3, Directory.GetFiles(pickup, "*.eml").Select(File.ReadAllText).Count(m => To(m).Contains("@job23.example.dk")));
        }

        static Guid Save(int number, OrderStatus status, string email)
        {
            var order = new Order(Guid.NewGuid(), CustomerId)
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
            return mail.Split('\n').FirstOrDefault(l => l.StartsWith("To:")) ?? "";
        }
    }
}
