/*
 * A rim product item that maps rim columns and derives display values. The width is parsed from
 * Text1, NavHoleSize from Text2, and a style label from a numeric code. SortOrder 0 places rims
 * before tires, whose SortOrder is 1.
 */
namespace CustomerShop.Domain.Areas.Products.Model {
    using System;
    using System.Data.Linq.Mapping;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Lds.MongoWrap;
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Repositories;
    using Repositories.Queries;

    public class Rim : Item {
        public override int SortOrder { get { return 0; } }
        /// <summary>
        /// The setter ignores assignments, so the value is always true.
        /// </summary>
        public override bool QuantityFollowsParent { get { return true; } set { } }

        [Column]
        public int RimSize { get; set; }

        public decimal RimWidth
        {
            get
            {
                // The pattern needs whitespace, a number, up to three characters, then "x" and a
                // value from 10 to 29 followed by whitespace or the end. For example, "Alu
                // 7.5Jx17" gives 7.5. No match, or a number that fails to parse, gives 0.
                var m = widthRegex.Match(Text1);
                if (!m.Success)
                    return decimal.Zero;
                decimal result;
                decimal.TryParse(m.Groups[1].Value, NumberStyles.AllowDecimalPoint, CultureInfo.GetCultureInfo("en-gb"), out result);
                return result;
            }
        }

        [Column]
        private Byte? RimIsWinter { get; set; }
        /// <summary>
        /// True for any SteelRim; otherwise true only when RimIsWinter is exactly 1, with null
        /// meaning false.
        /// </summary>
        public bool IsWinter { get { return (this is SteelRim) || !(RimIsWinter == null || RimIsWinter != 1); } }

        [Column]
        public string RimProductTypeDescription { get; set; }

        [Column]
        public int RimPCDQty { get; set; }

        [Column]
        public decimal RimPCD1 { get; set; }

        [Column]
        public decimal RimOffset { get; set; }

        [Column]
        public string RimSubFinish { get; set; }

        [Column]
        public string RimFinish { get; set; }

        public decimal NavHoleSize
        {
            get
            {
                decimal res = 0.0m;

                if (string.IsNullOrWhiteSpace(Text2))
                    return res;

                var indexOfNavS = Text2.IndexOf("Ø");

                // An Ø at position 0 or none at all gives 0.
                if (indexOfNavS <= 0)
                    return res;

                // With no comma after Ø, IndexOf returns -1, this becomes -2, and the method
                // returns 0.
                var indexBeforeComma = Text2.IndexOf(",", indexOfNavS) - 1;

                if (indexBeforeComma <= 0)
                    return res; // hole size out of bounds

                // Takes exactly the characters between Ø and the comma. For example, in "ET35
                // Ø72.6,x", Ø is at 5 and the comma at 10, so Substring(6, 4) is "72.6". Text that
                // fails to parse leaves 0.
                decimal.TryParse(Text2.Substring(indexOfNavS + 1, (indexBeforeComma - indexOfNavS)), NumberStyles.AllowDecimalPoint, new CultureInfo("en-gb"), out res);

                return res;
            }
        }

        /// <summary>
        /// Each access creates a new instance.
        /// </summary>
        public static Rim Empty { get { return new Rim(); } }

        static readonly Regex widthRegex = new Regex(@".*\s(\d+\.?\d*).{0,3}x[1-2][0-9](\s|$)", RegexOptions.Compiled);

        public decimal? CombinedStock { get; set; }

        public override string AlphabeticSortItem { get { return DesignDescription; } }

        [Column]
        public int? RimSpokes { get; set; }

        [Column]
        private int? rimStyle { get; set; }

        public string RimStyle
        {
            get
            {
                // Codes 1–5 map to style names; null or any other code gives "Andet".
                switch (rimStyle)
                {
                    case 1:
                        return "Cross";
                    case 2:
                        return "Multi";
                    case 3:
                        return "Single";
                    case 4:
                        return "Twin";
                    case 5:
                        return "Y";
                    default:
                        return "Andet";
                }
            }
        }

    }
}
