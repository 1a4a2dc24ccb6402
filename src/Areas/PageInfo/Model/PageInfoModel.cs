/*
 * Page text stored in MongoDB and keyed by the page's local path. The path constructor marks a
 * page as new with empty texts. IsNew is never stored, so a loaded page reads false.
 */
using Lds.MongoWrap.Interfaces;
using MongoDB.Bson.Serialization.Attributes;
using System.Web.Mvc;

namespace CustomerShop.Domain.Areas.PageInfo.Model
{
    public class PageInfoModel : IMongoEntity
    {
        public PageInfoModel() { }

        public PageInfoModel(string localPath)
        {
            IsNew = true;
            Id = localPath;
            Title = "";
            Subtitle = "";
            Text = "";
        }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        /// <summary>
        /// AllowHtml lets MVC model binding accept markup in this field.
        /// </summary>
        [AllowHtml]
        public string Text { get; set; }

        [BsonId]
        public string Id { get; set; }

        public bool? IsInternal { get; set; }

        [BsonIgnore]
        public bool IsNew { get; }

        public bool IsActive { get; set; }
    }
}
