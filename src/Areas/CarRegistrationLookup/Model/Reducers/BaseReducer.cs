using System;
using System.IO;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal abstract class BaseReducer : IReducer
    {
        protected TextWriter Logger;

        /// <summary>
        /// A null logger falls back to Console.Out, and each reducer writes its type name when it
        /// is created.
        /// </summary>
        protected BaseReducer(TextWriter logger = null)
        {
            Logger = logger ?? Console.Out;
            Logger.WriteLine(GetType().Name);
        }

        public abstract void Reduce(LookupContext context);
    }
}
