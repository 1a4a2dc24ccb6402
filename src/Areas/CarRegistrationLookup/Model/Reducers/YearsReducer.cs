/*
 * Keeps only the candidate cars whose production years cover the model year, and leaves the
 * candidates unchanged when no car fits or no model year is set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class YearsReducer : BaseReducer
    {
        public YearsReducer(TextWriter logger = null)
            : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            if (!context.ModelYear.HasValue)
                Logger.WriteLine("No modelyear.");
            else
            {
                var filtered =
                    context.Result.Where(i => (i.YearBegin ?? 0) <= context.ModelYear.Value.Year).ToList();

                // A missing YearBegin counts as 0, and a missing or zero YearEnd means no end;
                // with model year 2010, a car from 2008 with end 0 is kept and one starting in
                // 2011 is dropped.
                filtered =
                    filtered.Where(i => (i.YearEnd ?? int.MaxValue) >= context.ModelYear.Value.Year
                                        || (i.YearEnd ?? int.MaxValue) == 0).ToList();

                List<Car> notMatching = context.Result.ToList();
                if (filtered.Any())
                    context.Result = filtered;

                var removed = notMatching.Except(context.Result);
                Logger.WriteLine(string.Format("YearsReducer: Removed {0} matching {1} items out of {2} {3}.", removed.Count(),context.ModelYear, notMatching.Count, context));
            }
        }
    }
}
