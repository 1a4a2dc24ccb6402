/*
 * Maps an edition row whose raw rim-fitting columns are private and shows them as display text.
 * The PCD is normalised, and the fitting type, thread size and top are looked up by code or index
 * in fixed tables. It also gives the centre bore and a combined rim-info string. Clone copies
 * every field, including the private ones, and the overload also replaces EditionAggregated.
 */
using System.Data.Linq.Mapping;

namespace CustomerShop.Domain.Model
{
    [Table]
    public class EditionSpecification
    {
        /// <summary>
        /// The size and top columns hold indexes into these tables. Index 0 and any index outside a
        /// table give empty text.
        /// </summary>
        static readonly string[] FittingSizes = { "", "12x1.25", "12x1.50", "12x1.75", "14x1.25", "14x1.50", "14x2.00", "1/2\"", "3/8\"", "7/16\"", "9/16\"" };
        static readonly string[] FittingTops = { "", "-17", "-19", "-21", "-22" };

        [Column]
        public int CarId { get; set; }
        [Column]
        private decimal? centerbore;
        [Column(Name = "Fitting")]
        private int? fitting;
        [Column(Name = "FittingTop")]
        private int? fittingTop;
        [Column(Name = "FittingSize")]
        private int? fittingSize;
        [Column(Name = "PCD")]
        private string pcd;

        [Column]
        public int RimSizeMin { get; set; }
        [Column]
        public int? YearBegin { get; set; }
        [Column]
        public decimal? TopSpeed { get; set; }
        [Column]
        public string EngineSize { get; set; }
        [Column]
        public string Edition { get; set; }
        [Column]
        public string EditionAggregated { get; set; }
        [Column]
        public string Modeltype { get; set; }
        [Column]
        public string OriginalTyreSize { get; set; }
        [Column]
        public int ET { get; set; }

        /// <summary>
        /// This needs a non-null column. It removes spaces and turns commas into points, so "5 x
        /// 114,3" becomes "5x114.3".
        /// </summary>
        public string PCD => pcd.Replace(" ", "").Replace(",", ".");

        public string Fitting
        {
            get
            {
                // Only codes 1 and 2 have labels. A null or any other code gives empty text.
                switch (fitting)
                {
                    case 1:
                        return "Bolt";
                    case 2:
                        return "Møtrik";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// For example, this gives "(5x112, ET45, Bolt, Ø 57.10)".
        /// </summary>
        public string Riminfo => $"({PCD}, ET{ET}, {Fitting}, {Centerbore})";

        /// <summary>
        /// For example, fitting 1, size index 1 and top index 2 give "Bolt 12x1.25-19".
        /// </summary>
        public string FittingDescription => $"{Fitting} {FittingSize}{FittingTop}";

        protected string FittingSize
        {
            get
            {
                if (!fittingSize.HasValue || fittingSize.Value < 0 || fittingSize.Value > FittingSizes.Length - 1) return string.Empty;
                return FittingSizes[fittingSize.Value];
            }
        }

        protected string FittingTop
        {
            get
            {
                if (!fittingTop.HasValue || fittingTop.Value < 0 || fittingTop.Value > FittingTops.Length - 1) return string.Empty;
                return FittingTops[fittingTop.Value];
            }
        }

        public string Centerbore
        {
            get
            {
                if (!centerbore.HasValue) return string.Empty;
                // "0.00" formats with the current culture, and the comma replacement makes the
                // output use a point either way, so 57.1 becomes "Ø 57.10".
                return $"Ø {centerbore.Value.ToString("0.00").Replace(",", ".")}";
            }
        }

        public int EngineSizeNumber
        {
            get
            {
                int engine;
                // A null or non-numeric EngineSize gives 0.
                int.TryParse(EngineSize, out engine);
                return engine;
            }
        }

        public EditionSpecification Clone()
        {
            return new EditionSpecification
            {
                centerbore = centerbore,
                fitting = fitting,
                fittingTop = fittingTop,
                fittingSize = fittingSize,
                pcd = pcd,
                CarId = CarId,
                RimSizeMin = RimSizeMin,
                YearBegin = YearBegin,
                TopSpeed = TopSpeed,
                EngineSize = EngineSize,
                Edition = Edition,
                EditionAggregated = EditionAggregated,
                Modeltype = Modeltype,
                OriginalTyreSize = OriginalTyreSize,
                ET = ET
            };
        }

        public EditionSpecification Clone(string editionAggregated)
        {
            var clone = Clone();
            clone.EditionAggregated = editionAggregated;
            return clone;
        }

        public override string ToString()
        {
            // The base call gives the type name.
            return base.ToString() + " " + Edition + " " + EngineSize;
        }
    }
}
