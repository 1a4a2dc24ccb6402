/*
 * Reads a door count such as "5D" or "3-dørs" from the Reduced text, strips every match from it,
 * and narrows the context's cars to those whose edition or model names that count. A count of 4 or
 * 5 tries both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class DoorsReducer : BaseReducer
    {
        /// <summary>
        /// The digit must follow a word boundary or hyphen and be 2 to 7, so "5D" and "5-dørs"
        /// match but "15D" does not.
        /// </summary>
        private static readonly Regex doorsRegex = new Regex(@"(?:\b|-)([2-7])[ \-]?D(?:\b|ØRS)",
                                                             RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public DoorsReducer(TextWriter logger = null) : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            // Reduced must be non-null here, since both Parse and Replace run regexes on it.
            var doors = Parse(context.Reduced);
            context.Reduced = doorsRegex.Replace(context.Reduced, "").Trim();

            var original = context.Result.ToList();
            // Each pattern filters the list left by the previous one and only replaces it when
            // something matches, so narrowing is cumulative: for 5 doors, if " 4d " keeps cars,
            // the 5-door patterns can only narrow those further.
            foreach (var size in GetDoors(doors))
            {
                var keep = context.Result.Where(i => i.Edition.ToLowerInvariant().Contains(size) || i.Model.ToLowerInvariant().Contains(size)).ToList();
                if (keep.Any())
                    context.Result = keep;
            }

            var removed = original.Except(context.Result);
            Logger.WriteLine("DoorsReducer: Removed {0} items out of {1} remaining: {2}", removed.Count(), original.Count,
                             context.Result.Count());

        }

        private IEnumerable<string> GetDoors(int? doors)
        {
            if (!doors.HasValue)
                yield break;
            var doorsOptions = new[] { doors.Value };
            if (doors.Value == 4 || doors.Value == 5)
                doorsOptions = new[] { 4, 5 };
            foreach (var door in doorsOptions)
            {
                // Patterns are lower case to match the lowercased edition and model text they are
                // compared with.
                yield return string.Format(" {0}d)", door);
                yield return string.Format(" {0}d ", door);
                yield return string.Format("{0}dørs", door);
                yield return string.Format("{0} dørs", door);
                yield return string.Format("{0}-dørs", door);
                yield return string.Format(" {0} d ", door);
                yield return string.Format(" {0}-d ", door);
            }

        }

        private int? Parse(string source)
        {

            var potentialDoors = doorsRegex.FirstGroupMatch(source);
            if (string.IsNullOrWhiteSpace(potentialDoors))
                return null;

            return int.Parse(potentialDoors, NumberStyles.AllowDecimalPoint, new CultureInfo("EN-gb"));
        }
    }
}
