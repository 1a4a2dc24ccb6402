/*
 * Base for order events: each instance gets a fresh EventId and UTC creation time, while OrderId
 * is left for the creator to set.
 */
using System;

namespace CustomerShop.Domain.Areas.Basket.Model.OrderEvents
{
	public abstract class OrderEvent
	{
		protected OrderEvent()
		{
			EventId = Guid.NewGuid();
			Created = DateTime.UtcNow;
		}

		public DateTime Created { get; set; }

		public Guid EventId { get; set; }

		public Guid OrderId { get; set; }
	}
}
