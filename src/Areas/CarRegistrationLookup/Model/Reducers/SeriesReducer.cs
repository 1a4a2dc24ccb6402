/*
 * Finds candidate cars in the repository by brand and series, taking the series as the text before
 * the first comma of the remaining lookup text and removing it from that text. Brand-specific
 * rewrites may turn one series into several search terms and add extra words to the context. Each
 * search stage runs only if the stages before it found nothing: the terms as given, then each with
 * "%" prepended, then "%" plus only the first word of each term. The cars found replace the
 * previous candidates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CustomerShop.Domain.Model;
using CustomerShop.Domain.Queries;
using CustomerShop.Domain.Repositories;
using CustomerShop.Domain.Repositories.Queries;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class SeriesReducer : BaseReducer
    {
        public SeriesReducer(TextWriter logger = null)
            : base(logger)
        {
        }

        /// <summary>
        /// Captures everything before the first comma; Replace strips that part plus the comma and
        /// the spaces after it, so "Golf 4, 1.6 Comfortline" gives the series "Golf 4" and leaves
        /// "1.6 Comfortline".
        /// </summary>
        static Regex regex = new Regex(@"^([^,]+),\s*", RegexOptions.Compiled);
        /// <summary>
        /// Unanchored, so a series passes if it contains any letter or digit anywhere.
        /// </summary>
        static Regex ValidSeries = new Regex(@"[a-z0-9]+", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        internal string Replace(string source)
        {
            return regex.Replace(source, "");
        }

        public override void Reduce(LookupContext context)
        {
            var brand = context["brand"];
            Logger.WriteLine("Source: {0}", context.Reduced);

            if (string.IsNullOrWhiteSpace(context.Reduced))
                return;

            // Null when Reduced has no comma, which is no valid series either.
            var potentialSeries = regex.FirstGroupMatch(context.Reduced);


            if (potentialSeries == null || !ValidSeries.IsMatch(potentialSeries))
            {
                // An unusable series clears every candidate instead of leaving the list
                // unfiltered.
                context.Result = Enumerable.Empty<Car>();
                Logger.WriteLine("Series '{0}' not valid, aborting {1}", potentialSeries, context);
                return;
            }


            var series = ProcessReplacements(brand, potentialSeries, context).ToList();

            Logger.WriteLine("Found series {0}, replaced to {1} {2}", potentialSeries, string.Join(",", series), context);

            context.Reduced = Replace(context.Reduced);

            context.Result = new List<Car>();
            var res = new List<Car>();
            foreach (var replacement in series)
            {
                res = res.Concat(GetResults(brand, replacement)).ToList();
            }

            if (!res.Any())
            {
                foreach (var replacement in series)
                {
                    var r = "%" + replacement;
                    Logger.WriteLine("None found on {0}, trying {1} {2}", replacement, r, context);
                    res = res.Concat(GetResults(brand, r)).ToList();
                }
            }

            if (!res.Any())
            {
                foreach (var replacement in series)
                {
                    // Example: "golf iv variant" is searched as "%golf", and "iv" and "variant"
                    // are added as extra words of the context.
                    var splitReplacement = replacement.Split(' ');
                    var r = "%" + splitReplacement[0];
                    context.AddInterestingWords(splitReplacement.Skip(1).ToArray());
                    Logger.WriteLine("Still none found on {0}, trying {1} {2}", series, r, context);
                    res = res.Concat(GetResults(brand, r)).ToList();
                }
            }

            context.Result = context.Result.Concat(res).ToList();
            Logger.WriteLine("{0} results found", context.Result.Count());
        }

        private static IEnumerable<Car> GetResults(string brand, string replacement)
        {
            using (var repo = new CarRepository())
            {
                // ToList runs the query before the repository is disposed at the end of the using
                // block.
                return repo.Query(new CarByBrandAndServiesQuery(brand, replacement)).
                             ToList();
            }
        }

        private static IEnumerable<string> ProcessReplacements(string brand, string potentialSeries, LookupContext context)
        {

            // Lowercased so that the lowercase literals in the cases below can match.
            potentialSeries = potentialSeries.ToLowerInvariant();

            switch (brand.ToLowerInvariant())
            {
                case "mazda":
                    if (potentialSeries.Contains("mx"))
                    {
                        context.AddInterestingWords(potentialSeries); //In case .. only search mazda-mx
                        // Both the shared "mx-serie" term and the series itself are searched.
                        return new[] { "mx-serie", potentialSeries };
                    }

                    var numberMatch = new Regex(@"mazda\s?(\d{1,3})").Match(potentialSeries);
                    if (numberMatch.Success && numberMatch.Groups.Count > 1)
                    {
                        // Example: "mazda 3" gives the terms "3" and "mazda 3"; a Mazda series
                        // that fits neither case falls through to the unchanged series at the end.
                        return new[] {numberMatch.Groups[1].Value, potentialSeries};
                    }
                        break;
                case "bmw":
                    // Both "3'er-serie" and "3 serie" become "3-serie".
                    return new[] { potentialSeries.Trim().Replace("'er-serie", "-serie").Replace(" serie", "-serie") };
                case "vw":
                    if (potentialSeries.Contains("kassevogn syncro"))
                    {
                        potentialSeries = "transporter";
                        context.AddInterestingWords("syncro");
                    }
                    // Order matters: "cheer up!" is replaced before "up!", which would otherwise
                    // leave "cheer up".
                    return new[] { potentialSeries.Trim().Replace("cheer up!", "up").Replace("up!", "up").Replace("transport.kassevogn", "transporter").Replace("golf 1", "golf").Replace("golf 2", "golf ii").Replace("golf 3", "golf iii").Replace("golf 4", "golf iv").Replace("golf 5", "golf v").Replace("golf 6", "golf vi").Replace("golf 7", "golf vii").Replace("golf 8", "golf viii") };
                case "renault":
                    return new[] { potentialSeries.Trim().Replace("ny clio", "clio").Replace("fluence z.e.", "fluence") };
                case "ford":
                    string[] checklist = new[] {"stationsvogn", "stationcar"};
                    foreach (var s in checklist)
                    {
                        if (potentialSeries.ToLowerInvariant().Contains(s))
                        {
                            // Both station-wagon words are added as extra words and the one found
                            // is removed, so "focus stationcar" is searched as "focus".
                            context.AddInterestingWords(checklist);
                            return new[] { potentialSeries.ToLowerInvariant().Replace(s, "").Trim() };
                        }
                    }
                    break;
                case "toyota":
                    // "m r 2" becomes "mr2".
                    return new[] { potentialSeries.Trim().Replace("m r ", "mr") };
            }
            return new[] { potentialSeries };
        }
    }
}
