/*
 * Current and past year-to-date sales for one customer, filled by NavSalesRepository.
 */
namespace CustomerShop.Domain.Areas.CRM.Models
{
  public class CustomerSalesStat
  {
    public string CustomerNo { get; set; }
    public decimal CurrentYearToDate { get; set; }
    public decimal PastYearToDate { get; set; }
  }
}
