/*
 * Splits the raw source at its first comma: the text before it becomes the brand, mapped to a few
 * canonical names, and the rest becomes the context's Reduced text for later reducers. For
 * "Volkswagen, Golf 1,6 5D" the brand is "VW" and Reduced is "Golf 1,6 5D".
 */
using System.IO;
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class BrandReducer : BaseReducer
    {
        private static readonly Regex regex = new Regex(@"^([^,]+),\s*", RegexOptions.Compiled);

        public BrandReducer(TextWriter logger = null) : base(logger)
        {
        }

        internal string Replace(string source)
        {
            return regex.Replace(source, "");
        }

        public override void Reduce(LookupContext context)
        {
            // With a blank source, Reduced and the "brand" value are both left unset.
            if (string.IsNullOrWhiteSpace(context.RawSource))
                return;
            // With no comma the regex does not match, so Reduced is the whole raw source.
            context.Reduced = Replace(context.RawSource);
            context["brand"] = Parse(context.RawSource, context);
        }

        internal string Parse(string source, LookupContext context)
        {
            var potentialBrand = regex.FirstGroupMatch(source);
            if (!string.IsNullOrWhiteSpace(potentialBrand))
            {
                var brandName = ProcessReplacements(potentialBrand);
                Logger.WriteLine("Found brand {0}, replaced to {1} {2}", potentialBrand, brandName, context);
                return brandName;
            }
            return null;
        }

        private static string ProcessReplacements(string potentialBrand)
        {
            // Matching ignores case, so "Citroën" maps to "CITROEN"; names with no entry come back
            // with their original casing.
            switch (potentialBrand.ToUpperInvariant())
            {
                case "MORRIS":
                    return "MINI";
                case "CITROËN":
                    return "CITROEN";
                case "VOLKSWAGEN":
                    return "VW";
                case "MERCEDES BENZ":
                case "MERCEDES-BENZ":
                    return "MERCEDES";
                default:
                    return potentialBrand;
            }
        }
    }
}
