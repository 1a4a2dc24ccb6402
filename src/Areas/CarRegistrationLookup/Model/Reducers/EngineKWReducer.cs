/*
 * Narrows the candidate cars to those whose engine text states a kW figure equal to the context's
 * EngineSize, leaving the list alone when EngineSize is missing or zero or when no car matches.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class EngineKWReducer : BaseReducer
    {
        private static readonly Regex kwRegex = new Regex(@"(\d{2,3})kw", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public EngineKWReducer(TextWriter logger = null) : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            if (!context.EngineSize.HasValue || context.EngineSize == 0)
            {
                Logger.WriteLine(string.Format("EngineKWReducer: No engineSize found: {0}.", context.EngineSize));
                return;
            }

            Logger.WriteLine(string.Format("EngineKWReducer: Found engineSize {0} trying to reduce.",
                                            context.EngineSize));
            // A car with no kW figure parses to null and never equals EngineSize, so it is dropped
            // whenever at least one car matches.
            var reduction = context.Result.Where(car => ParseKw(car) == context.EngineSize).ToList();
            if (reduction.Any())
            {
                var removedCount = context.Result.Count() - reduction.Count;
                Logger.WriteLine("EngineKWReducer: Removed {0} items out of {1} remaining: {2}", removedCount,
                                 context.Result.Count(), context);
                context.Result = reduction;
            }
            else
            {
                Logger.WriteLine("EngineKWReducer: No matches");
            }
        }

        private static int? ParseKw(Domain.Model.Car car)
        {
            // Takes two or three digits directly followed by "kw" in any case: "1.6 77kW" gives
            // 77, while "77 kW" with a space gives null.
            var match = kwRegex.Match(car.EngineSize);
            if (!match.Success || match.Groups.Count < 2)
                return null;
            var kw = match.Groups[1].Value;
            int parsed;
            if (int.TryParse(kw, out parsed))
                return parsed;
            return null;
        }
    }
}
