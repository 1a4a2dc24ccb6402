/*
 * Reads a horsepower figure such as "110 hk" from the Reduced text, removes all such figures from
 * it, and narrows the candidate cars to those whose edition or engine text contains "110hk" or
 * "110 hk". When no figure is found or no car matches, the list is kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class HorsepowersReducer : BaseReducer
    {
        // On format: 
        // ~3 numbers, possibly space, Hk
        // to avoid matching MB223, try to find whole "word" (word-boundary \b)
        private static readonly Regex hkRegex = new Regex(@"(?:\b|\b\()(\d{2,3})[ ]?HK(?:\b|\)\b)",
                                                          RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public HorsepowersReducer(TextWriter logger = null) : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            var hp = Parse(context.Reduced);
            context.Reduced = hkRegex.Replace(context.Reduced, "");
            var original = context.Result.ToList();
            // The second spelling filters what the first kept, so when "110hk" already matched,
            // "110 hk" narrows further only if some of those cars also contain it.
            foreach (var size in GetHorsepowers(hp))
            {
                // && binds tighter than ||, so each side checks its own field for null before
                // lowercasing; a car with both fields null is never kept.
                var keep = context.Result.Where(i => i.Edition != null && i.Edition.ToLowerInvariant().Contains(size) || i.EngineSize != null && i.EngineSize.ToLowerInvariant().Contains(size)).ToList();
                if (keep.Any())
                    context.Result = keep;
            }

            var removed = original.Except(context.Result);
            Logger.WriteLine("HorsepowersReducer: Removed {0} items out of {1} remaining: {2}", removed.Count(), original.Count,
                             context);

        }

        private int? Parse(string source)
        {
            var potentialHp = hkRegex.FirstGroupMatch(source);
            if (string.IsNullOrWhiteSpace(potentialHp))
                return null;

            return int.Parse(potentialHp, NumberStyles.AllowDecimalPoint, new CultureInfo("EN-gb"));
        }

        private IEnumerable<string> GetHorsepowers(int? hp)
        {
            if (!hp.HasValue)
                yield break;
            yield return hp.Value + "hk";
            yield return hp.Value + " hk";
        }
    }
}
