using System;
namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class DebtorContact
    {
        public DebtorContact()
        {
        }
        public String Contact { get; set; }
        public String ContactFullName { get; set; }
        public String ContactNo { get; set; }
        public String JobPosition { get; set; }
    }
}
