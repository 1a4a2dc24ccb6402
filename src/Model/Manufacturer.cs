/*
 * Maps a manufacturer row whose properties read the manufacturerId, manufacturer and MarketSegment
 * columns.
 */
using System.Data.Linq.Mapping;

namespace CustomerShop.Domain.Model
{
    [Table]
    public class Manufacturer
    {
        [Column(Name = "manufacturerId")]
        public string Id { get; set; }
        [Column(Name = "manufacturer")]
        public string Name { get; set; }
        [Column(Name = "MarketSegment")]
        public MarketSegmentType MarketSegment { get; set; }
    }
}
