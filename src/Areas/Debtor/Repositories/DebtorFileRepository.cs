/*
 * Stores one logo file and one terms file per customer. Each file's metadata document lives in a
 * Mongo collection, and its bytes live in GridFS. The metadata's FileId holds the GridFS ObjectId
 * as a string, which links the two stores. Reads look up the metadata, fetch the GridFS file by
 * that id and copy its stream into a byte array on the DebtorFile. Every public method that
 * catches an exception logs it and rethrows it unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using CustomerShop.Domain.Areas.Debtor.Collections;
using CustomerShop.Domain.Areas.Debtor.Model;
using CustomerShop.Domain.Infrastructure.Database;
using MongoDB.Bson;
using Serilog;

namespace CustomerShop.Domain.Areas.Debtor.Repositories
{
    public class DebtorFileRepository
    {
        /// <summary>
        /// Collection wrapper built once per repository over the shared Mongo database. Some
        /// methods still create their own wrapper over the same database.
        /// </summary>
        private DebtorFileCollection _coll;

        public DebtorFileRepository()
        {
            _coll = new DebtorFileCollection(MongoSingleton.Instance.Db);
        }

        /// <summary>
        /// Returns metadata only for every file of the customer; no GridFS bytes are loaded.
        /// DebtorService uses it to pick the logo and terms ids.
        /// </summary>
        public List<DebtorFile> GetFiles(int customerId)
        {
            List<DebtorFile> retval;
            try
            {
                // Materialising the query before converting keeps the Mongo query to a plain
                // filter on CustomerId.
                var docs = _coll.Queryable.Where(f => f.CustomerId == customerId).ToList();
                retval = docs.Select(f => f.ToDebtorFile()).ToList();
            }
            catch (Exception)
            {
                Log.Error($"Failed to get DebtorFiles for customer {customerId}");
                throw;
            }

            return retval;
        }

        /// <summary>
        /// Looks the document up by its GridFS id, not by the metadata id. It returns null when no
        /// document matches, and then GridFS is not touched.
        /// </summary>
        public DebtorFile GetFile(string id)
        {
            DebtorFile retval;
            try
            {
                var doc = _coll.Queryable.FirstOrDefault(f => f.FileId == id);
                if (doc != null)
                {
                    // The string FileId is parsed back into an ObjectId for the GridFS lookup.
                    var file = MongoSingleton.Instance.Db.Database.GridFS.FindOneById(new ObjectId(doc.FileId));
                    doc.Data = GetBytes(file);
                    retval = doc.ToDebtorFile();
                }
                else
                {
                    retval = null;
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, $"Failed to get DebtorFile, fileId: {id}");
                throw;
            }

            return retval;
        }


        /// <summary>
        /// Upserts the file of the given type for the customer. The existing metadata document is
        /// reused when one matches customer and type; otherwise a new one is built from the input.
        /// The old GridFS content is removed before the new bytes are uploaded, and the metadata
        /// then points at the new upload.
        /// </summary>
        public MongoDebtorFile UpdateFile(DebtorFile file)
        {
            MongoDebtorFile retval;
            try
            {
                var coll = new DebtorFileCollection(MongoSingleton.Instance.Db);
                var existing = coll.Queryable.FirstOrDefault(f => f.CustomerId == file.CustomerId && f.FileType == file.FileType);
                var doc = existing ?? new MongoDebtorFile(file);

                // Builds the GridFS file name from the type, customer id and format. For example,
                // customer 42 uploading a Logo in png format gives "logo_42.png". Any other type
                // gives "terms_42.png".
                string name = file.FileType == FileType.Logo ? $"logo_{file.CustomerId}.{file.Format}" : $"terms_{file.CustomerId}.{file.Format}";
                var options = new MongoDB.Driver.GridFS.MongoGridFSCreateOptions
                {
                    ContentType = file.ContentType()
                };
                // A new document has no FileId yet, so there is nothing to delete.
                if (!string.IsNullOrEmpty(doc.FileId))
                    MongoSingleton.Instance.Db.Database.GridFS.DeleteById(new ObjectId(doc.FileId));
                var objectId = MongoSingleton.Instance.Db.Database.GridFS.Upload(new MemoryStream(file.Data), name, options);
                // The new ObjectId replaces the stored one, so later lookups by FileId find the
                // new upload.
                doc.FileId = objectId.Id.ToString();
                doc.Format = file.Format;
                doc.ContentType = file.ContentType();
                doc.Active = true;
                _coll.Update(doc);
                retval = doc;
            }
            catch (Exception e)
            {
                Log.Warning(e, $"Failed to add DebtorFile for user {file.CustomerId}");
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Removes both the GridFS content and the metadata document that points at it, found by
        /// GridFS id.
        /// </summary>
        public void Delete(string fileId)
        {
            try
            {
                var coll = new DebtorFileCollection(MongoSingleton.Instance.Db);
                var doc = coll.Queryable.FirstOrDefault(f => f.FileId == fileId);
                MongoSingleton.Instance.Db.Database.GridFS.DeleteById(new ObjectId(doc.FileId));
                coll.Delete(doc);
            }
            catch (Exception e)
            {
                Log.Warning(e, $"Failed to add Delete DebtorFile, fileId: {fileId}");
                throw;
            }

        }
        /// <summary>
        /// Loads the first file of the given type for the customer, bytes included. It returns null
        /// when the customer has none of that type.
        /// </summary>
        public DebtorFile GetFromCustomerId(int customerId, FileType type)
        {
            DebtorFile retval;
            try
            {
                var coll = new DebtorFileCollection(MongoSingleton.Instance.Db);
                var list = coll.Queryable.Where(f => f.CustomerId == customerId && f.FileType == type).ToList();
                if (list.Any())
                {
                    var doc = list.First();
                    var file = MongoSingleton.Instance.Db.Database.GridFS.FindOneById(new ObjectId(doc.FileId));
                    // The GridFS read stream is wrapped in a FileStreamResult, and the using block
                    // disposes that stream after it has been copied into memory.
                    FileStreamResult fsr = new FileStreamResult(file.OpenRead(), file.ContentType);
                    using (fsr.FileStream)
                    using (var ms = new MemoryStream())
                    {
                        fsr.FileStream.CopyTo(ms);
                        doc.Data = ms.ToArray();
                        retval = doc.ToDebtorFile();
                    }
                }
                else
                {
                    retval = null;
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, $"Failed to get DebtorFile for user {customerId}");
                throw;
            }
            return retval;
        }

        /// <summary>
        /// Copies the whole GridFS file into memory and disposes both streams. ToArray returns the
        /// full buffer whatever the stream position is.
        /// </summary>
        public byte[] GetBytes(MongoDB.Driver.GridFS.MongoGridFSFileInfo fileInfo)
        {
            using (var ds = fileInfo.OpenRead())
            {
                using (var ms = new System.IO.MemoryStream())
                {
                    ds.CopyTo(ms);
                    ms.Position = 0;
                    return ms.ToArray();
                }
            }
        }
    }
}
