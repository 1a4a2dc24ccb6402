/*
 * Binds MarketingActivity documents to the "MarketingActivities" collection of the legacy Mongo
 * database and inherits every operation from its base.
 */
using CustomerShop.Domain.Areas.CRM.Models;
using Lds.MongoWrap;
using Lds.MongoWrap.CollectionBases;

namespace CustomerShop.Domain.Areas.CRM.Collections
{
	public class MarketingActivityCollection : LegacyCollectionBaseStringId<MarketingActivity>
	{
		public MarketingActivityCollection(LegacyMongoDb db)
			: base("MarketingActivities", db)
		{
		}

	}
}
