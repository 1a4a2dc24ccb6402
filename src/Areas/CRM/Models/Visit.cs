using System;
using Lds.MongoWrap.Interfaces;
using MongoDB.Bson.Serialization.Attributes;

namespace CustomerShop.Domain.Areas.CRM.Models
{
    /// <summary>
    /// A stored visit document, also read from the ERP. Deleted being non-null marks it as deleted.
    /// </summary>
    public class Visit : IMongoEntity
    {
        [BsonId, BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string Id { get; set; }
        public string CustomerNo { get; set; }
        public string SalesmanUserId { get; set; }
        public VisitTypes VisitType { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime ScheduleDateTime { get; set; }
        public DateTime? Deleted { get; set; }
        public bool ReadByExchange { get; set; }
    }
}
