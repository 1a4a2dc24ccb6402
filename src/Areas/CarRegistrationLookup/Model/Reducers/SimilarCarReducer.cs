/*
 * Collapses the candidates to one car when there are several and some have rim sizes, choosing the
 * first car that has the smallest rim size of all. It clears them when there are more than 100.
 * Quality records the count before any change; a single candidate, or candidates without rim
 * sizes, are left as they are.
 */
using System;
using System.IO;
using System.Linq;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class SimilarCarReducer : BaseReducer
    {
        public SimilarCarReducer(TextWriter logger = null) : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            var results = context.Result.ToList();

            context.Quality = context.Result.Count();
            if (results.Count() > 100)
            {
                Logger.WriteLine("{0} results, clearing results", results.Count());
                context.Result = Enumerable.Empty<Car>();
            }
            else if (context.Result.Count() > 1 && context.Result.Any(i => i.RimSizes().Any()))
            {
                MarkPCDVariance(context);

                if (context.Result.Any(i => i.RimSizes().Any()))
                {
                    // Cars without rim sizes count as int.MaxValue, so they never set the minimum;
                    // with sizes {15, 16} and {14} the second car is chosen.
                    var smallestTireSize = context.Result.Min(i => i.RimSizes().Any() ? i.RimSizes().Min() : int.MaxValue);
                    Logger.WriteLine("{0} results, selecting smallest tiresize - {1} {2}", results.Count(), smallestTireSize, context);
                    context.Result = new []{context.Result.FirstOrDefault(i => i.RimSizes().Any(p => p == smallestTireSize)) ?? results.FirstOrDefault()};
                }
                else
                {
                    Logger.WriteLine("{0} results, but no sizes, selecting first {1}", results.Count(), context);
                    context.Result = new[] { results.FirstOrDefault() };
                }
            }
        }
    }
}
