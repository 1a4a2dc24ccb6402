using System;
using System.IO;
using System.Web;

namespace CustomerShop.Domain.Areas.Debtor.Model
{
    public class DebtorFile
    {
        public string Id { get; set; }
        public FileFormat Format { get; set; }
        public FileType FileType { get; set; }
        public byte[] Data { get; set; }
        public int CustomerId { get; set; }
        public Stream AsStream()
        {
            return new MemoryStream(Data);
        }
        public string ContentType()
        {
            switch (Format)
            {
                case FileFormat.Txt: return "text/plain";
                case FileFormat.Pdf: return "application/pdf";
                case FileFormat.Png: return "image/png";
                case FileFormat.Gif: return "image/gif";
                case FileFormat.Jpg: return "image/jpeg";
                default:
                    throw new ApplicationException("Format not found, " + Format);
            }
        }
    }
}
