/*
 * Binds PageInfoModel to the Mongo collection "Pageinfo", with string ids.
 */
using CustomerShop.Domain.Areas.PageInfo.Model;
using Lds.MongoWrap;
using Lds.MongoWrap.CollectionBases;

namespace CustomerShop.Domain.Areas.PageInfo.Repositories
{
    public class PageInfoCollection : LegacyCollectionBaseStringId<PageInfoModel>
    {
        public PageInfoCollection(LegacyMongoDb db) : base("Pageinfo", db)
        {
        }
    }
}
