using Lds.MongoWrap.Interfaces;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System.Web;

namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class MongoDebtorFile : IMongoEntity
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public FileFormat Format { get; set; }
        public FileType FileType { get; set; }
        [BsonIgnore]
        public byte[] Data { get; set; }
        public string ContentType { get; set; }
        public string FileId { get; set; }
        public int CustomerId { get; set; }
        public bool Active { get; set; }

        public MongoDebtorFile()
        {

        }

        public MongoDebtorFile(DebtorFile file)
        {
            Format = file.Format;
            FileType = file.FileType;
            Data = file.Data;
            CustomerId = file.CustomerId;
            ContentType = file.ContentType();
            Active = true;
        }

        public DebtorFile ToDebtorFile()
        {
            var file = new DebtorFile
            {
                CustomerId = CustomerId,
                FileType = FileType,
                Id = FileId,
                Format = Format,
                Data = Data
            };
            return file;
        }

    }
}
