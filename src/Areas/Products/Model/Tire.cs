/*
 * A tire product item that maps tire columns and normalizes them for display: season, run-flat
 * flag, rim size taken from the size string, and a category label. Fits rejects a tire for a car
 * on four checks: speed rating (skipped for Winter and Nordic), rim size, a van category with a
 * low front load index, or a load index below the car's minimum.
 */
namespace CustomerShop.Domain.Areas.Products.Model {
    using System;
    using System.Data.Linq.Mapping;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Lds.MongoWrap;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using CustomerShop.Domain.Model;
    using Repositories;
    using Repositories.Queries;

    public class Tire : Item {
        public override int SortOrder { get { return 1; } }
        /// <summary>
        /// The setter ignores assignments, so the value is always true.
        /// </summary>
        public override bool QuantityFollowsParent { get { return true; } set { } }

        [Column, JsonProperty]
        public string TyreSize { get; set; }

        [Column] public int TyreLoadIndex { get; set; }

        [Column]
        public string TyreSpeedIndex { get; set; }

        [Column]
        public decimal? TyreSpeedIndexMax { get; set; }

        [Column] public decimal? TyreLoadIndexMax { get; set; }

        [Column]
        public string Fuel { get; set; }

        [Column]
        public string Wet { get; set; }

        [Column]
        public int NoiseLevel { get; set; }

        [Column]
        public int NoiseDecibel { get; set; }

        [Column]
        private SeasonType? tyreSeason;

        public SeasonType Season
        {
            get
            {
                // A null season reads as Allyear, and StuddedTires reads as Nordic, so Season
                // never returns StuddedTires.
                if (tyreSeason == null)
                    return SeasonType.Allyear;

                if (tyreSeason == SeasonType.StuddedTires)
                    return SeasonType.Nordic;

                return tyreSeason.Value;
            }
        }

        [Column]
        private Byte tyreIsRunFlat;

        public bool IsRunFlat {
            get { return tyreIsRunFlat == 1; }
            // Stored as 1 for true and 0 for false.
            set { tyreIsRunFlat = value == true ? (byte)1 : (byte)0; }
        }

        public static string TranslateSeason(SeasonType seasonType)
        {
            switch (seasonType)
            {
                case SeasonType.Winter:
                    return "Vinterdæk";
                case SeasonType.Summer:
                    return "Sommerdæk";
                case SeasonType.Allyear:
                    return "Helårsdæk";
                case SeasonType.Nordic:
                    return "Nordiske vinterdæk";
                default:
                    // Seasons not listed, such as StuddedTires, give an empty string.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Captures the two digits after the last hyphen; for example, "205/55-16" gives 16. A size
        /// without a hyphen and two digits gives null, which Fits treats as no rim-size limit.
        /// </summary>
        private static readonly Regex SizeRegex = new Regex(@"(?:\d{3}/\d{2}|.*)-(\d{2})", RegexOptions.Compiled);
        public int? Size
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TyreSize))
                    return null;
                var m = SizeRegex.Match(TyreSize);
                if (!m.Success || m.Groups.Count < 2)
                    return null;
                int size;
                if (!int.TryParse(m.Groups[1].Value, out size))
                    return null;
                return size;
            }
        }

        public bool Fits(Car car)
        {
            // This check uses the raw column, so StuddedTires is not exempt. A null or zero speed
            // value on either side skips it, because lifted comparisons with null are false.
            if (tyreSeason != SeasonType.Winter && tyreSeason != SeasonType.Nordic && car.TopSpeed > 0 && TyreSpeedIndexMax > 0 && car.TopSpeed > TyreSpeedIndexMax)
                return false;

            if (Size!=null && !car.RimSizes().Contains(Size.Value))
                return false;
                            
            // Matches "var" in any letter case, while ProductCategory's label needs exactly "VAR".
            // A null front load index compares false here, so it does not reject.
            if (String.Equals(productCategory, "var", StringComparison.InvariantCultureIgnoreCase) && car.LoadIndexMinFront < 99)
                return false;

            // Uses the larger of the front and back minimums, with missing values as 0. For
            // example, front 91 and back 94 give 94, so a tire with load index 93 fails; a tire
            // load index of 0 skips the check.
            var loadIndex = Math.Max(car.LoadIndexMinFront ?? 0, car.LoadIndexMinBack ?? 0);
            if (TyreLoadIndex > 0 && loadIndex > 0 && TyreLoadIndex < loadIndex)
                return false;

            return true;
        }

        [Column]
        internal string productCategory { get; set; }
        /// <summary>
        /// Any code other than the four exact upper-case values gives an empty string.
        /// </summary>
        public string ProductCategory {
            get {
                switch(productCategory) {
                    case "LAS":
                        return "Lastvogn";
                    case "OFF":
                        return "4x4/Offroad";
                    case "PER":
                        return "Personvogn";
                    case "VAR":
                        return "Varevogn";
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
