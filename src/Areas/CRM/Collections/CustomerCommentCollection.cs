/*
 * Binds CustomerComment documents to the "CustomerComments" collection of the legacy Mongo
 * database and inherits its storage operations from the string-id base.
 */
using CustomerShop.Domain.Areas.CRM.Models;
using Lds.MongoWrap;
using Lds.MongoWrap.CollectionBases;

namespace CustomerShop.Domain.Areas.CRM.Collections
{
	public class CustomerCommentCollection : LegacyCollectionBaseStringId<CustomerComment>
	{
		public CustomerCommentCollection(LegacyMongoDb db)
			: base("CustomerComments", db)
		{
		}
	}
}
