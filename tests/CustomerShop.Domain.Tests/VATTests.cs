/*
 * Checks that VATService.Update fills in the missing side of a price from the VAT group codes it
 * is given.
 */
using CustomerShop.Domain.Areas.VAT;
using CustomerShop.Domain.Areas.VAT.Models;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class VATTests
    {
        /// <summary>
        /// One object supplies both codes, so the same instance serves as item and customer
        /// provider; only the customer code is set.
        /// </summary>
        class Codes : IItemVATGroupCodeProvider, ICustomerVATGroupCodeProvider
        {
            public ItemVATGroupCode ItemVATGroupCode { get; set; }
            public CustomerVATGroupCode CustomerVATGroupCode { get; set; }
        }

        [Fact]
        public void Update_completes_a_price_for_national_and_outside_EU_customers()
        {
            var national = new Codes { CustomerVATGroupCode = CustomerVATGroupCode.National };
            var outside = new Codes { CustomerVATGroupCode = CustomerVATGroupCode.OutsideEU };
            var service = new VATService();

            // National 25 %: 100 net becomes 125 with 25 VAT, and 125 with VAT gives back 100 net
            // and the 25 % rate.
            var fromNet = service.Update(Price.WithoutVAT(100m), national, national);
            Assert.Equal(PriceState.Full, fromNet.State);
            Assert.Equal(125m, fromNet.AmountWithVAT);
            Assert.Equal(25m, fromNet.AmountVAT);

            var fromGross = service.Update(Price.WithVAT(125m), national, national);
            Assert.Equal(100m, fromGross.AmountWithoutVAT);
            Assert.Equal(25m, fromGross.VATPercentage);

            // Outside the EU the 125 entered with VAT is expected back as the net amount, with no
            // VAT.
            var exported = service.Update(Price.WithVAT(125m), outside, outside);
            Assert.Equal(125m, exported.AmountWithoutVAT);
            Assert.Equal(0m, exported.AmountVAT);
        }
    }
}
