/*
 * A typed collection of MongoDebtorFile documents with string ids, bound to the "DebtorFiles"
 * collection of the given database.
 */
using CustomerShop.Domain.Areas.Debtor.Model;
using Lds.MongoWrap;
using Lds.MongoWrap.CollectionBases;

namespace CustomerShop.Domain.Areas.Debtor.Collections
{
    public class DebtorFileCollection : LegacyCollectionBaseStringId<MongoDebtorFile>
    {
        public DebtorFileCollection(LegacyMongoDb db)
            : base("DebtorFiles", db)
        {
        }
    }
}
