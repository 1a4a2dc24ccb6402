/*
 * Records a removed order line with its reason. Applying the event adds the reason to a dictionary
 * keyed by this event's EventId.
 */
using System;
using System.Collections.Generic;

namespace CustomerShop.Domain.Areas.Basket.Model.OrderEvents
{
	public class OrderLineRemovedEvent : OrderEvent,
		IAppliable<IDictionary<Guid, string>>
	{
		public string Reason { get; set; }
		public Guid OrderLineId { get; set; }

		public int ItemId { get; set; }

		#region IAppliable<IDictionary<Guid,string>> Members

		public void Apply(IDictionary<Guid, string> entity)
		{
			// With a plain Dictionary, applying the same event twice throws, because the key
			// already exists.
			entity.Add(EventId, Reason);
		}

		#endregion
	}
}
