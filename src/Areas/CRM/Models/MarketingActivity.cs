/*
 * A Mongo wrapper entity whose only member is its string Id.
 */
using Lds.MongoWrap.Interfaces;

namespace CustomerShop.Domain.Areas.CRM.Models
{
    public class MarketingActivity : IMongoEntity
    {
        public string Id { get; set; }
    }
}
