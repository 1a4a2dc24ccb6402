// Replaces the legacy MongoDB driver's GridFS: uploaded files kept in process with a new ObjectId, name and content type.
using System.Collections.Generic;
using System.IO;
using MongoDB.Bson;

namespace MongoDB.Driver.GridFS
{
    public class MongoGridFS
    {
        readonly Dictionary<BsonValue, MongoGridFSFileInfo> _files = new Dictionary<BsonValue, MongoGridFSFileInfo>();

        public MongoGridFSFileInfo Upload(Stream stream, string remoteFileName, MongoGridFSCreateOptions createOptions)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            // A new ObjectId is always made and only the content type is kept, while the driver's
            // create options also set an id, aliases, metadata and chunk size.
            var file = new MongoGridFSFileInfo(ObjectId.GenerateNewId(), remoteFileName, createOptions.ContentType, data.ToArray());
            lock (_files)
                _files.Add(file.Id, file);
            return file;
        }

        /// <summary>
        /// Null when no file has the id.
        /// </summary>
        public MongoGridFSFileInfo FindOneById(BsonValue id)
        {
            lock (_files)
                return _files.TryGetValue(id, out var file) ? file : null;
        }

        public void DeleteById(BsonValue id)
        {
            lock (_files)
                _files.Remove(id);
        }
    }

    public class MongoGridFSCreateOptions
    {
        public string ContentType { get; set; }
    }

    public class MongoGridFSFileInfo
    {
        readonly byte[] _data;

        internal MongoGridFSFileInfo(BsonValue id, string name, string contentType, byte[] data)
        {
            Id = id;
            Name = name;
            ContentType = contentType;
            _data = data;
        }

        public BsonValue Id { get; }
        public string Name { get; }
        public string ContentType { get; }

        public Stream OpenRead()
        {
            return new MemoryStream(_data, false);
        }
    }
}
