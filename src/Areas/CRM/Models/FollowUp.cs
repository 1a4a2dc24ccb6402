/*
 * A Mongo wrapper entity that holds nothing but its string Id.
 */
using Lds.MongoWrap.Interfaces;

namespace CustomerShop.Domain.Areas.CRM.Models
{
    public class FollowUp : IMongoEntity
    {
        public string Id { get; set; }
    }
}
