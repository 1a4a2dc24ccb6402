/*
 * Reads a litre figure such as "1,6" or "2.0" from the Reduced text, falling back to the context's
 * EngineSize, strips the figure from the text and narrows the candidate cars to those whose
 * edition contains it. Both comma and dot spellings are tried, first with a trailing space and
 * then without.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class EngineSizeReducer : BaseReducer
    {
        private static readonly Regex engineSizeRegex = new Regex(@"\b([0-5][,.][0-9])\b?", RegexOptions.Compiled);

        public EngineSizeReducer(TextWriter logger = null) : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            var engineSize = Parse(context.Reduced);
            if (engineSize.HasValue)
            {
                Logger.WriteLine(string.Format("Found enginesize in description: {0}", engineSize));
            }
            else
            {
                // EngineSize, an int?, widens to decimal here, so 2 is matched as "2,0 " and "2.0
                // ".
                engineSize = context.EngineSize;
                Logger.WriteLine(string.Format("Using enginesize from parsed source: {0}", engineSize));
            }
            context.Reduced = engineSizeRegex.Replace(context.Reduced, "").Trim();

            var original = context.Result.ToList();
            var engineSizes = GetEngineSizes(engineSize).ToList();

            // The trimmed retry runs only when no spaced pattern matched at all, which lets an
            // edition ending right after the figure still match.
            if (!(TryMatching(context, engineSizes)))
                TryMatching(context, engineSizes.Select(i => i.Trim()));

            var removed = original.Except(context.Result);
            Logger.WriteLine("EngineSizeReducer: Removed {0} items out of {1} remaining: {2}", removed.Count(), original.Count, context);
        }

        private static bool TryMatching(LookupContext context, IEnumerable<string> engineSizes)
        {
            var moved = false;
            foreach (var size in engineSizes)
            {
                // Each size filters the list left by the previous one, keeping it when nothing
                // matches; moved reports whether any size narrowed it.
                var keep = context.Result.Where(i => i.Edition.Contains(size)).ToList();
                if (keep.Any())
                {
                    context.Result = keep;
                    moved = true;
                }
            }
            return moved;
        }

        private IEnumerable<string> GetEngineSizes(decimal? engineSize)
        {
            if (!engineSize.HasValue)
                yield break;
            // The literal space in the format is kept: 1.6 gives "1,6 " for da-DK and "1.6 " for
            // en-GB.
            yield return engineSize.Value.ToString("0.0 ", new CultureInfo("DA-dk"));
            yield return engineSize.Value.ToString("0.0 ", new CultureInfo("EN-gb"));
        }

        private decimal? Parse(string source)
        {
            var potentialEngineSize = engineSizeRegex.FirstGroupMatch(source);
            if (string.IsNullOrWhiteSpace(potentialEngineSize))
                return null;

            var normalizedString = potentialEngineSize.Replace(',', '.');
            return decimal.Parse(normalizedString, NumberStyles.AllowDecimalPoint, new CultureInfo("EN-gb"));
        }
    }
}
