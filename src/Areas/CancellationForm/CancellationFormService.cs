/*
 * Fills the fields of a PDF form, read from an assembly resource scoped to this type's namespace,
 * with the order, customer and debtor details held in the properties, and returns the result
 * flattened in a memory stream. Set the properties before calling GetStream; each call builds a
 * new stream, which the caller then owns and must dispose.
 */
using System;
using System.IO;
using iTextSharp.text.pdf;
using CustomerShop.Domain.Extensions;

namespace CustomerShop.Domain.Areas.CancellationForm
{
	class CancellationFormService
	{
		public int OrderNumber { get; set; }
		public DateTime OrderDate { get; set; }

		public string Name { get; set; }
		public string Address { get; set; }
		public string Zipcode { get; set; }
		public string City { get; set; }
		public string Email { get; set; }

		public string DebtorName { get; set; }
		public string DebtorAddress { get; set; }
		public string DebtorZipcode { get; set; }
		public string DebtorCity { get; set; }
		public string DebtorEmail { get; set; }

		public Stream GetStream()
		{
			var ms = new MemoryStream();
			PdfReader reader = null;
			PdfStamper stamper = null;

			using (Stream stream = GetType().Assembly.GetManifestResourceStream(GetType(), "Standardfortrydelsesformular.pdf"))
			{
				try
				{
					reader = new PdfReader(stream);
					stamper = new PdfStamper(reader, ms);
					// Keeps ms open when the stamper is closed in the finally block, so it can
					// still be rewound and returned.
					stamper.Writer.CloseStream = false;
					AcroFields fields = stamper.AcroFields;
					fields.GenerateAppearances = true;
					fields.SetField("order", string.Format("   Ordrenummer {0}\n   Bestilt {1}", OrderNumber, OrderDate.StyleDate()));
					fields.SetField("ordered-by", string.Format("   {0}\n   {1}\n   {2} {3}\n   {4}",
						Name, Address, Zipcode, City, Email));

					fields.SetField("debtor", string.Format("   {0}\n   {1}\n   {2} {3}",
						DebtorName, DebtorAddress, DebtorZipcode, DebtorCity));
					fields.SetField("debtor-email", string.Format("   {0}", DebtorEmail));
					// Flattening turns the filled fields into fixed page content, so the returned
					// PDF has no editable fields.
					stamper.FormFlattening = true;
				}
				finally
				{
					// The stamper writes the PDF into ms on Close and reads from the reader while it
					// does, so the reader is closed after it.
					if (stamper != null) stamper.Close();
					if (reader != null) reader.Close();
				}
			}
			// Rewound so the caller reads the PDF from its start.
			ms.Position = 0;
			return ms;
		}
	}
}
