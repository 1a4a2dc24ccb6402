/*
 * Marks a removal as seen by removing the dictionary entry that an OrderLineRemovedEvent added,
 * when TargetEventId holds that event's EventId.
 */
using System;
using System.Collections.Generic;

namespace CustomerShop.Domain.Areas.Basket.Model.OrderEvents
{
	public class OrderLineRemovedSeenByUserEvent : OrderEvent,
		IAppliable<IDictionary<Guid, string>>
	{
		public Guid TargetEventId { get; set; }

		#region IAppliable<IDictionary<Guid,string>> Members

		public void Apply(IDictionary<Guid, string> entity)
		{
			// A missing key is ignored, so applying this event twice, or before the removal event,
			// does nothing.
			if(entity.ContainsKey(this.TargetEventId))
				entity.Remove(this.TargetEventId);
		}

		#endregion
	}
}
