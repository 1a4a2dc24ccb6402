using System;
using CustomerShop.Domain.Areas.Products.Model;

namespace CustomerShop.Domain.Areas.AddonServices.Model
{
    /// <summary>
    /// This model handles the markup for non-product related orders, such as
    /// order-line that involve mounting, services, events, tpms and other things
    /// that are not recorded in the regular items-table.
    /// </summary>
    public class AddOnCustomerMarkup
    {
        /// <summary>
        /// For persistence only. Application code must use the constructor that sets the customer
        /// and item ids; the error flag makes direct calls fail to compile.
        /// </summary>
        [Obsolete("Persistence", true)]
        public AddOnCustomerMarkup()
        {
        }

        public AddOnCustomerMarkup(int customerId, int itemId)
        {
            CustomerId = customerId;
            ItemId = itemId;
        }

        public int ItemId { get; set; }



        public int CustomerId { get; set; }
        public bool Available { get; set; }


        /// <summary>
        /// An amount added to the sales price. RelativeMarkup is a percentage of the price before
        /// markup.
        /// </summary>
        public decimal AbsoluteMarkup { get; set; }
        public decimal RelativeMarkup { get; set; }
    }
}
