using System;
namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class CrmCustomer
    {
        public CrmCustomer()
        {
        }
        public String CustomerNo { get; set; }
        public String Name { get; set; }
        public String Address { get; set; }
        public String City { get; set; }
        public String Phone { get; set; }
        public String Zipcode { get; set; }
        public String SalespersonCode { get; set; }
        public decimal SalesAmountQuarter { get; set; }
        public decimal SalesRankingQuarter { get; set; }
        public decimal SalesRankingYear { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }
}
