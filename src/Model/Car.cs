/*
 * Maps a car edition row and derives tyre and rim data from it. It works out the rim-size range,
 * builds recommended tyre sizes from a comma-separated column with the original size put first,
 * and takes a default rim diameter from the first recommendation. It also produces display
 * strings. Size lookups compare the end of the size text, so a diameter of 16 matches "205/55-16".
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Model
{
    [Table]
    public class Car
    {
        /// <summary>
        /// This is greedy, so it removes everything from the first "(" to the last ")". For
        /// example, "1.6 (77kW)" becomes "1.6" after Trim.
        /// </summary>
        static readonly Regex ShortEditionRegex = new Regex(@"\(.*\)", RegexOptions.Compiled);
        /// <summary>
        /// Because the leading .* is greedy, the two digits after the last hyphen are captured, so
        /// "205/55-16" gives 16.
        /// </summary>
        static readonly Regex SizeRegex = new Regex(@".*-(\d{2})", RegexOptions.Compiled);

        /// <summary>
        /// This holds the raw comma-separated list that RecommendedTyreSizes reads.
        /// </summary>
        [Column]
        private string recommendedTyreSizes { get; set; }

        [Column]
        public int CarEditionId { get; set; }
        [Column]
        public int CarId { get; set; }
        [Column]
        public string Brand { get; set; }
        [Column]
        public string Series { get; set; }
        [Column]
        public string Model { get; set; }
        [Column]
        public string ModelType { get; set; }
        [Column]
        public string PCD { get; set; }
        [Column]
        public string Edition { get; set; }
        [Column]
        public decimal? TopSpeed { get; set; }
        [Column]
        public string OriginalTyreSize { get; set; }
        /// <summary>
        /// The rim size bounds have private getters and are read only through RimSizes.
        /// </summary>
        [Column]
        public int? RimSizeMin { private get; set; }
        [Column]
        public int? RimSizeMax { private get; set; }
        [Column]
        public int? YearBegin { get; set; }
        [Column]
        public int? YearEnd { get; set; }
        [Column]
        public int? LoadIndexMinFront { get; set; }
        [Column]
        public bool TPMS { get; set; }
        [Column]
        public int? LoadIndexMinBack { get; set; }
        
        public string ABEnr { get; set; }

        public IEnumerable<int> RimSizes()
        {
            // Equal bounds such as 16 and 16 give {16}; a maximum below the minimum gives an empty
            // list.
            if (RimSizeMax.HasValue && RimSizeMin.HasValue && RimSizeMax.Value >= RimSizeMin.Value)
                return Enumerable.Range(RimSizeMin.Value, RimSizeMax.Value - RimSizeMin.Value + 1);
            
            return Enumerable.Empty<int>();
        }



        public string ShortEdition => string.IsNullOrWhiteSpace(Edition) ? string.Empty : ShortEditionRegex.Replace(Edition, string.Empty).Trim();
        public int Year { get; set; }

        public override string ToString()
        {
            // The year is left out when it is 0, and an Edition of "-" is left out.
            return $"{CarId}:{Brand} {Model}{(Year != 0 ? " " + Year : string.Empty)} {(Edition != "-" ? Edition : string.Empty)}";
        }

        public string GetRecommendedSize(int size)
        {
            // A size of 0 returns the original tyre size. Any other size returns the first
            // recommended size ending in that number, or null.
            return size == 0 ? OriginalTyreSize : GetRecommendedSizes(size).FirstOrDefault();
        }

        public IEnumerable<string> GetRecommendedSizes(int size)
        {
            return RecommendedTyreSizes.Where(r => r.EndsWith(size.ToString()));
        }

        public int DefaultSize
        {
            get
            {
                // The first entry is the original tyre size whenever that is non-empty. Text that
                // does not match and digits that fail to parse both give 0.
                if (!RecommendedTyreSizes.Any()) return 0;

                var recommended = RecommendedTyreSizes.First();

                var match = SizeRegex.Match(recommended);

                if (!match.Success) return 0;

                int size;
                int.TryParse(match.Groups[1].Value, out size);

                return size;
            }
        }

        /// <summary>
        /// This is empty when the recommended column is blank, even if OriginalTyreSize is set.
        /// Otherwise the original size comes first, and blank entries are dropped without removing
        /// duplicates. For example, "205/55-16" with "225/45-17, ,215/50-17" gives three sizes.
        /// </summary>
        public IEnumerable<string> RecommendedTyreSizes => string.IsNullOrWhiteSpace(recommendedTyreSizes) ? Enumerable.Empty<string>() : (OriginalTyreSize + "," + recommendedTyreSizes).Split(',').Select(r => r.Trim()).Where(r => !string.IsNullOrWhiteSpace(r));

        public string FullSpec
        {
            get
            {
                int yearMax = DateTime.UtcNow.Year;
                StringBuilder str = new StringBuilder()
                    .Append(Brand + " ")
                    .Append(Series + " ")
                    .Append(Model + " ")
                    .Append(Edition + " ");

                // Years are listed only when YearBegin is strictly between 1900 and 2100; a null
                // YearBegin fails this test. A missing YearEnd uses the current UTC year, and an
                // end before the start gives no years. For example, 2015 to 2017 gives "2015 2016
                // 2017".
                if (YearBegin > 1900 && YearBegin < 2100) { 
                    str.Append(string.Join(" ", Enumerable.Range(YearBegin.Value, Math.Max(0, (YearEnd ?? yearMax) - YearBegin.Value + 1))));
                }
                return str.ToString();
            }
        }

        public string EngineSize { get; set; }

        public bool IsReccomended(string størrelse)
        {
            if (string.IsNullOrWhiteSpace(størrelse)) return false;
            // This uses exact string equality against every entry, including the original size.
            return RecommendedTyreSizes.Any(r => r == størrelse);
        }
    }
}
