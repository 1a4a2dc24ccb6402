/*
 * Maps a tyre size row and checks compatibility. It tests whether another tyre is an alternative
 * by rolling circumference and width, whether this tyre fits a rim's width range and diameter, and
 * whether its load index meets a car's requirement. Load indexes and width are parsed from text on
 * demand, and values that do not parse become null.
 */
using System;
using System.Data.Linq.Mapping;

namespace CustomerShop.Domain.Model
{
    [Table]
    public class TireSpecification
    {
        [Column] internal string LIXL;
                            
        [Column] internal string LIStd;

        int? LoadIndexStandard
        {
            get
            {
                int li;
                return int.TryParse(LIStd, out li) ? li : (int?)null;
            }
        }

        int? LoadIndexExtraLoad
        {
            get
            {
                int li;
                return int.TryParse(LIXL, out li) ? li : (int?)null;
            }
        }

        private string størrelse;

        public string Størrelse
        {
            // An explicitly set value wins. Otherwise the size is built from width, profile and
            // Diameter2, such as "205/55-16".
            get => størrelse ?? $"{Dækbredde}/{Dækprofil}-{Diameter2}";
            set => størrelse = value;
        }

        [Column] public int RulleOmkreds { get; set; }
        [Column] public int MinAfvigelse { get; set; }
        [Column] public int MaxAfvigelse { get; set; }
        [Column] public string Dækbredde { get; set; }
        [Column] public string Dækprofil { get; set; }
        [Column] public object Diameter { get; set; }
        [Column] public int Diameter2 { get; set; }
        [Column] public decimal Bredde { get; set; }
        [Column] public decimal BreddeMin { get; set; }
        [Column] public decimal BreddeMax { get; set; }

        /// <summary>
        /// This takes the digits before the first "/", so "205/55-16" gives 205. No slash or a
        /// non-number gives null.
        /// </summary>
        public int? Width => Størrelse.Contains("/") ? int.TryParse(Størrelse.Substring(0, Størrelse.IndexOf("/")), out var x) ? x : (int?) null : null;

        public int? Profile => int.TryParse(Dækprofil, out var x) ? x : (int?) null;

        public bool IsAlternativeTo(TireSpecification source)
        {
            // This tyre's circumference must lie within the source's inclusive deviation bounds.
            if (RulleOmkreds > source.MaxAfvigelse) return false;
            if (RulleOmkreds < source.MinAfvigelse) return false;

            if (source.Width == null || Width == null)
                return false;

            // The source width must be within 25% above and 20% below this width. With 205, a
            // source of 260 is above 256.25 and is rejected, and 160 is below 164 and is rejected.
            if (source.Width > Width && (source.Width > Width * 1.25))
                return false;
            if (source.Width < Width && (source.Width < Width * 0.8))
                return false;

            var difference = RulleOmkredsDifferenceTo(source);

            if (Math.Abs(difference) > 2)
                return false;

            return true;
        }

        public decimal RulleOmkredsDifferenceTo(TireSpecification alternative)
        {
            // This gives the difference as a percent of this tyre's circumference. For example,
            // 2000 against 2030 gives a difference of 30, a ratio of about 66.67, and 1.5. A zero
            // difference returns before the division.
            var difference = (decimal)(alternative.RulleOmkreds - RulleOmkreds);
            if (difference == 0) return 0;
            var ratio = RulleOmkreds / difference;
            if (ratio == 0) return 0;
            return 100 / ratio;
        }

        public override string ToString()
        {
            return $"{base.ToString()} {Størrelse}";
        }

        public bool Fits(Areas.Products.Model.Rim rim)
        {
            // The rim width must fall inclusively within the width range, and the diameter must
            // match exactly.
            return rim.RimWidth >= BreddeMin && rim.RimWidth <= BreddeMax && rim.RimSize == Diameter2;
        }

        public bool Fits(Car car)
        {
            // This takes the stricter of the front and back requirements and the higher of the
            // standard and extra-load indexes. Missing data on either side counts as a fit.
            var requiredLoadIndex = System.Math.Max(car.LoadIndexMinFront ?? 0, car.LoadIndexMinBack ?? 0);
            var loadIndex = System.Math.Max(LoadIndexStandard ?? 0, LoadIndexExtraLoad ?? 0);

            if (loadIndex <= 0 || requiredLoadIndex <= 0) return true;

            return loadIndex >= requiredLoadIndex;
        }

        public bool IsAbsoluteMatch(Areas.Products.Model.Rim rim)
        {
            // This matches only when the minimum and maximum widths both equal the rim width.
            return rim.RimWidth == BreddeMin && rim.RimWidth == BreddeMax && rim.RimSize == Diameter2;
        }
    }
}
