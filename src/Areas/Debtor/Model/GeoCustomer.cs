namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class GeoCustomer
    {
        public GeoCustomer()
        {
        }

        public int CustomerId { get; set; }
        public string Name { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public string SalespersonCode { get; set; }
    }
}
