/*
 * Shared state handed from reducer to reducer: the raw source, the Reduced text that each reducer
 * strips of what it recognised, and the Result list of candidate cars they narrow in turn.
 * Reducers also pass named values through the string indexer, as the brand reducer does under
 * "brand", and set HasPCDVariance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerShop.Domain.Model;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    internal class LookupContext
    {
        private readonly List<string> interestingWords = new List<string>();
        private readonly IDictionary<string, string> intermediateValues = new Dictionary<string, string>();

        public LookupContext(string rawSource, DateTime? modelYear, string abeNumber = null, int? engineSize = null)
        {
            EngineSize = engineSize;

            RawSource = rawSource;
            ModelYear = modelYear;
            AbeNumber = abeNumber;
        }

        public string RawSource { get; private set; }

        public DateTime? ModelYear { get; set; }

        public string AbeNumber { get; set; }
        public string Reduced { get; set; }
        public int? EngineSize { get; }
        public IEnumerable<Car> Result { get; set; }

        public IEnumerable<string> InterestingWords
        {
            get { return interestingWords; }
        }

        public int Quality { get; set; }

        public bool HasPCDVariance { get; set; }

        public string this[string key]
        {
            // A missing key reads as null instead of throwing; setting a key again overwrites it.
            get { return intermediateValues.ContainsKey(key) ? intermediateValues[key] : null; }
            set { intermediateValues[key] = value; }
        }

        public void AddInterestingWords(params string[] words)
        {
            interestingWords.AddRange(words);
        }

        public override string ToString()
        {
            if (Result == null)
                return "LookupContext: NULL result";
            // Used in log lines: lists at most ten car ids and adds "..." when more exist, so 12
            // cars print as 12 with ten ids and "..."; Result is enumerated more than once.
            var carIds = Result.Select(i => i.CarId.ToString()).Take(10).ToList();
            if (Result.Count() > carIds.Count)
                carIds.Add("...");
            return string.Format(" [LookupContext: {0} cars ({1})] ", Result.Count(), string.Join(", ", carIds));
        }
    }
}
