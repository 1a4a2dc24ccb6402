/*
 * Maps a price-markup setting row and turns its integer codes into meanings. Dimension becomes a
 * range of rim sizes, Quality a market segment, and Statistics the item type the setting applies
 * to. It also computes a relative markup as a percentage of a base price.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;

namespace CustomerShop.Domain.Model.Settings
{
    [Table]
    public class CustomerShopPriceSetting
    {
        [Column(Name = "Absolute Markup")]
        public decimal AbsoluteMarkup { get; set; }
        [Column]
        public int Dimension { get; set; }
        public int Statistics { get; set; }
        public int Quality { get; set; }
        public byte Hide { get; set; }
        /// <summary>
        /// Only a value of 1 counts as hidden.
        /// </summary>
        public bool IsHidden() => Hide == 1;
        public decimal RelativeMarkup { get; set; }

        public IEnumerable<int> Sizes
        {
            get
            {
                // The codes give 0 as sizes 1 to 16, 1 as 17 to 19, 2 as 20 to 30, and 3 as 1 to
                // 30. Any other code throws, and so does ToString.
                switch (Dimension)
                {
                    case 0:
                        return Enumerable.Range(1, 16);
                    case 1:
                        return Enumerable.Range(17, 3);
                    case 2:
                        return Enumerable.Range(20, 11);
                    case 3:
                        return Enumerable.Range(1, 30);
                    default:
                        throw new ArgumentOutOfRangeException(nameof(Dimension));
                }
            }
        }

        public MarketSegmentType? MarketSegment
        {
            get
            {
                // An unknown quality code gives null, meaning no segment.
                switch (Quality)
                {
                    case 2:
                        return MarketSegmentType.Premium;
                    case 1:
                        return MarketSegmentType.Fashion;
                    case 0:
                        return MarketSegmentType.Economy;
                    default:
                        return null;
                }
            }
        }

        public Type ItemType {
            get
            {
                switch (Statistics)
                {
                    case 1:
                        return typeof(Areas.Products.Model.Rim);
                    case 2:
                        return typeof(Areas.Products.Model.SteelRim);
                    case 4:
                        return typeof(Areas.Products.Model.Tire);
                    case 6:
                        return typeof(Areas.Upsale.Model.UpsaleItem);
                    case 8:
                        return typeof(Areas.Products.Model.Service);
                    default:
                        // An unknown statistics code returns this class's own type.
                        return typeof(CustomerShopPriceSetting);
                }
            }
        }

        public override string ToString()
        {
            return $"{ItemType.Name} {MarketSegment} {string.Join(",", Sizes)} {AbsoluteMarkup} {RelativeMarkup}";
        }

        public double CalculateRelative(float basePrice)
        {
            // RelativeMarkup is a percentage, so a base price of 1000 with a markup of 12.5 gives
            // 10 × 12.5 = 125.
            return (basePrice/100 * (double)RelativeMarkup);
        }
    }
}
