/*
 * Scores each candidate car against the words of the remaining lookup text plus the context's
 * extra words. It keeps the cars matching the most words, then among those the cars whose edition
 * and model have the fewest words missing from that list. Words first go through brand-specific
 * rewrites, so for BMW "320d" also yields "320" and " d ". With no candidates the result stays
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class OtherWordReducer : BaseReducer
    {
        public OtherWordReducer(TextWriter logger = null)
            : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            MarkPCDVariance(context);

            // Reduced is lowercased here, but the context's extra words are used as they are
            // stored.
            var words = context.Reduced.ToLowerInvariant()
                                             .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                             .Concat(context.InterestingWords)
                                             .SelectMany(w => ProcessReplacements(w, context))
                                             .ToList();
            Logger.WriteLine("Looking for words {0} {1}", string.Join(", ", words), context);

            var notMatching = context.Result.ToList();
            // Example: the words "golf" and "gti" against Model "Golf" and Edition "1.8 GTI" give
            // MatchCount 2 by substring test, and ReverseNonMatch 1 because the edition token
            // "1.8" is not among the words.
            var results = context.Result.Select(
                    i =>
                    new
                    {
                        Car = i,
                        MatchCount = words.Count(otherword => i.Edition.ToLowerInvariant().Contains(otherword) || i.Model.ToLowerInvariant().Contains(otherword)),
                        ReverseNonMatch = ParseEdition(i.Edition).Count(w => !words.Contains(w)) + ParseEdition(i.Model).Count(w => !words.Contains(w)), //How many words in element are not in keywords?
                    });

            foreach (var word in words)
            {
                Console.WriteLine(word);
            }

            // The first grouping keeps only the cars with the highest MatchCount, and the second
            // breaks ties among them by lowest ReverseNonMatch; cars still tied are all kept.
            var byMatchCount = results.GroupBy(i => i.MatchCount)
                                 .ToDictionary(i => i.Key, f => f.Where(m => m.MatchCount == f.Key).Select(i => i));

            if (byMatchCount.Keys.Any())
            {
                var maxMatches = byMatchCount.Keys.Max();
                Logger.WriteLine(string.Format("Found matches with {0} words, taking results with {1} {2} ({3})", string.Join(", ", byMatchCount.Keys.OrderBy(i => i)), maxMatches, context, byMatchCount.ContainsKey(maxMatches) ? string.Join(", ", byMatchCount[maxMatches]) : ""));
                results = byMatchCount[maxMatches];
            }

            var byExtraWordCount = results.GroupBy(i => i.ReverseNonMatch)
                                  .ToDictionary(i => i.Key, f => f.Where(m => m.ReverseNonMatch == f.Key).Select(i => i.Car));

            if (byExtraWordCount.Keys.Any())
            {
                var minNonMatches = byExtraWordCount.Keys.Min();
                Logger.WriteLine(string.Format("Found matches with {0} words too many, taking results with {1} {2} ({3})", string.Join(", ", byExtraWordCount.Keys.OrderBy(i => i)), minNonMatches, context, byExtraWordCount.ContainsKey(minNonMatches) ? string.Join(", ", byExtraWordCount[minNonMatches]) : ""));
                context.Result = byExtraWordCount[minNonMatches];
            }

            var removed = notMatching.Except(context.Result);
            Logger.WriteLine("OtherWordReducer: Removed {0} items out of {1} {2}", removed.Count(), notMatching.Count, context);
        }

        //Special cases where the term has some special formattings that might not make it to the resulting cars directly.
        private IEnumerable<string> ProcessReplacements(string source, LookupContext context)
        {
            var brand = context["brand"];

            // A blank brand has no special cases, so only the word itself is yielded.
            if (string.IsNullOrWhiteSpace(brand))
            {
                yield return source;
                yield break;
            }

            // Only the "bmw" case rewrites; other brands fall through and yield just the word
            // unchanged.
            switch (brand.ToLowerInvariant())
            {
                case "bmw":
                    var match = bmwEditionRegex.Match(source);
                    if (match.Success && match.Groups.Count == 3)
                    {
                        yield return match.Groups[1].Value; //Yield the seriesnumber without the serialletter
                        yield return " " + match.Groups[2].Value + " "; //Yield the serialletter as a lone word.
                    }
                    break;
            }
            // The original word is yielded last in every case, so rewrites add words rather than
            // replace it.
            yield return source;
        }

        /// <summary>
        /// Three digits and then one letter as a whole word; "320d" gives the groups "320" and "d".
        /// </summary>
        static Regex bmwEditionRegex = new Regex(@"\b(\d\d\d)([a-z])\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Greedy, so everything from the first "(" to the last ")" is removed, including any text
        /// between two bracketed parts.
        /// </summary>
        static Regex tireSize = new Regex(@"\(.*\)", RegexOptions.Compiled);
        /// <summary>
        /// Splits on every character other than letters, digits, comma and dot, so "1.6-16V" yields
        /// "1.6" and "16v".
        /// </summary>
        static Regex editionParts = new Regex(@"[^a-z0-9,\.]", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        public static IEnumerable<string> ParseEdition(string source)
        {
            source = tireSize.Replace(source, ""); //Remove sizes on the form ( 7.00B-15 )
            var keywords = editionParts.Split(source)
                                       .Select(i => i.ToLowerInvariant().Trim())
                                       .Where(g => !string.IsNullOrWhiteSpace(g));
            return keywords;
        }
    }
}
