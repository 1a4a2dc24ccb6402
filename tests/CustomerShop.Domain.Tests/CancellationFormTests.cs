/*
 * Fills the cancellation form service by reflection with an order and the details of both parties,
 * then reads the PDF it returns with iTextSharp. The test expects one page and no remaining form
 * fields, which means the form was flattened. It also expects every value in the drawn text. Text
 * collects the strings drawn by Tj operators in every stream of the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CustomerShop.Domain.Areas.Localization.Service;
using iTextSharp.text.pdf;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class CancellationFormTests
    {
        [Fact]
        public void GetStream_returns_the_form_flattened_with_the_order_and_both_parties()
        {
            // The service is internal to the library, so it is reached by reflection.
            var type = typeof(LocalizationService).Assembly.GetType("CustomerShop.Domain.Areas.CancellationForm.CancellationFormService");
            // Passing true allows a non-public constructor.
            var form = Activator.CreateInstance(type, true);
            var values = new Dictionary<string, object>
            {
                ["OrderNumber"] = 104711, ["OrderDate"] = new DateTime(2024, 3, 5),
                ["Name"] = "Jens Hansen", ["Address"] = "Kirkevej 3", ["Zipcode"] = "8000", ["City"] = "Aarhus C", ["Email"] = "jens@example.dk",
                ["DebtorName"] = "Dæk og Fælge ApS", ["DebtorAddress"] = "Havnegade 12", ["DebtorZipcode"] = "5000", ["DebtorCity"] = "Odense C", ["DebtorEmail"] = "ordre@daekogfaelge.dk",
            };
            foreach (var value in values)
                type.GetProperty(value.Key).SetValue(form, value.Value);

            string text;
            using (var stream = (Stream)type.GetMethod("GetStream").Invoke(form, null))
            {
                var reader = new PdfReader(stream);
                Assert.Equal(1, reader.NumberOfPages);
                // An empty field list means no fillable fields remain after flattening.
                Assert.Empty(reader.AcroFields.Fields);
                text = Text(reader);
            }

            // The zip codes and cities are expected on one line, separated by a space, so the form
            // joins them.
            Assert.Contains("Ordrenummer 104711", text);
            foreach (var part in new[] { "Jens Hansen", "Kirkevej 3", "8000 Aarhus C", "jens@example.dk", "Dæk og Fælge ApS", "Havnegade 12", "5000 Odense C", "ordre@daekogfaelge.dk" })
                Assert.Contains(part, text);
        }

        // The strings shown by the content streams of the document, one a line.
        static string Text(PdfReader reader)
        {
            var lines = new List<string>();
            // Walks every indirect object number from 1 up to below XrefSize and parses each
            // object that is a stream.
            for (int i = 1; i < reader.XrefSize; i++)
            {
                var stream = reader.GetPdfObject(i) as PrStream;
                if (stream == null)
                    continue;
                var parser = new PdfContentParser(new PrTokeniser(PdfReader.GetStreamBytes(stream)));
                var operands = new List<PdfObject>();
                // Parse fills operands with one operator and its operands, with the operator last.
                // A count of 0 ends the stream. For Tj, the string is the first operand.
                while (parser.Parse(operands).Count > 0)
                    if (operands[operands.Count - 1].ToString() == "Tj")
                        lines.Add(((PdfString)operands[0]).ToUnicodeString());
            }
            return string.Join("\n", lines);
        }
    }
}
