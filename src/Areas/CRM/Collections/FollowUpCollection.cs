/*
 * Binds FollowUp documents to the "FollowUps" collection and inherits its storage operations from
 * the string-id base.
 */
using CustomerShop.Domain.Areas.CRM.Models;
using Lds.MongoWrap;
using Lds.MongoWrap.CollectionBases;

namespace CustomerShop.Domain.Areas.CRM.Collections
{
	public class FollowUpCollection : LegacyCollectionBaseStringId<FollowUp>
	{
		public FollowUpCollection(LegacyMongoDb db)
			: base("FollowUps", db)
		{
		}
	}
}
