using System.Web;

namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class NavManufacturer
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Hidden { get; set; }
        public ProductCategories ProductCategory { get; set; }
        public QualityRatings QualityRating { get; set; }
    }
}
