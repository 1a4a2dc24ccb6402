/*
 * A customer comment stored as a MongoDB document, keyed by CustomerNo and optionally by a
 * contact. Before each save, CommentPreview is rebuilt from Comment: the HTML is converted to text
 * and cut with SmartTruncate(50). Deleted holds a timestamp. OnBeforeDelete does nothing.
 */
using System;
using CustomerShop.Domain.Repositories.Base;
using Lds.MongoWrap.Interfaces;
using MongoDB.Bson.Serialization.Attributes;

namespace CustomerShop.Domain.Areas.CRM.Models
{
    public class CustomerComment: IMongoEntity, IDeleteProtected, IWithEvents
    {
        /// <summary>
        /// The id is a string in C# but is stored as an ObjectId, so it must be a valid ObjectId
        /// hex string.
        /// </summary>
        [BsonId, BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string Id { get; set; }
        public string CustomerNo { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime LastModified { get; set; }
        public string CustomerContactId { get; set; }
        public string CommentPreview { get; set; }
        public string Comment { get; set; }
        public string SalesmanUserId { get; set; }
        public DateTime? Deleted { get; set; }
        public void OnBeforeSave()
        {
            // Saving without a Comment fails here, before a preview can be computed from null.
            if (Comment == null) throw new ArgumentNullException(nameof(Comment));
            CommentPreview = HtmlToText.ConvertHtml(Comment).SmartTruncate(50);
        }
        public void OnBeforeDelete()
        {

        }
    }
}
