/*
 * Base for reducers that narrow a LookupContext's candidate cars; each writes its type name to the
 * logger when built, and the logger falls back to Console.Out when none is given.
 */
using System;
using System.IO;
using System.Linq;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal abstract class BaseReducer : IReducer
    {
        protected TextWriter Logger;

        protected BaseReducer(TextWriter logger = null)
        {
            Logger = logger ?? Console.Out;
            Logger.WriteLine(GetType().Name);
        }

        public abstract void Reduce(LookupContext context);

        /// <summary>
        /// Marks the context once its cars have more than one distinct PCD.
        /// </summary>
        protected void MarkPCDVariance(LookupContext context)
        {
            // Once set, the flag is left as is and later calls skip the parse; distinctness
            // depends on how parsed PCD values compare.
            if (!context.HasPCDVariance)
            {
                var pcds = context.Result.Select(i => i.PCD).Select(PitchCircleDiameter.Parse).Distinct().ToList();
                var hasPcdVariance = pcds.Count > 1;
                if (hasPcdVariance)
                {
                    Logger.WriteLine("Multiple PCD's found, marking in result. ({0} ... )", string.Join(", ", pcds.Take(10)));
                    context.HasPCDVariance = true;
                }
            }
        }
    }
}
