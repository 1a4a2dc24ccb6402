/*
 * Narrows the candidate cars to those whose ABE number is a prefix of the looked-up number, both
 * compared lowercase and trimmed. When none match, it cuts the looked-up number at its last "*"
 * once and tries again. If that also fails, the candidates stay as they were.
 */
using System;
using System.IO;
using System.Linq;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class ABENumberReducer : BaseReducer
    {
        public ABENumberReducer(TextWriter logger = null)
            : base(logger)
        {
        }

        public override void Reduce(LookupContext context)
        {
            // Numbers shorter than three characters are ignored, so a blank or short number
            // removes nothing.
            if (string.IsNullOrWhiteSpace(context.AbeNumber) || context.AbeNumber.Length < 3)
                return;

            context.AbeNumber = context.AbeNumber.ToLowerInvariant().Trim();


            var filtered = context.Result.Where(i => !string.IsNullOrWhiteSpace(i.ABEnr))
                .Where(i => context.AbeNumber.StartsWith(i.ABEnr.ToLowerInvariant().Trim())).ToList();
            var notMatching = context.Result.ToList();

            if (filtered.Any())
                context.Result = filtered;
            else
            {
                // The flag is set before the recursive call, so the truncated retry runs at most
                // once for this context and cannot recurse again.
                if (context["first-try"] == null)
                {
                    context["first-try"] = "";
                    var starPos = context.AbeNumber.LastIndexOf("*", StringComparison.Ordinal);
                    // starPos > 0 excludes a leading "*", which would leave an empty prefix that
                    // every car matches.
                    if (starPos > 0 && starPos < context.AbeNumber.Length)
                    {
                        context.AbeNumber = context.AbeNumber.Substring(0, starPos); //replace X-15*H*6 with X-15*H
                        Reduce(context);
                    }
                }
            }
            var removed = notMatching.Except(context.Result);
            Logger.WriteLine("ABENumberReducer: Removed {0} items out of {1} {2}", removed.Count(), notMatching.Count, context);
        }
    }
}
