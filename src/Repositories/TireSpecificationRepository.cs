/*
 * Serves tyre size specifications from cs.TyreSizes. The whole table is loaded once through the
 * "connection-webcache" setting and kept in the runtime cache under "TireSpecifications" with no
 * expiry. Alternatives looks up the given size and collects one specification per leading size
 * token that counts as its alternative. It then appends recommended sizes not already covered and
 * can narrow the result to specs that fit a rim.
 */
namespace CustomerShop.Domain.Repositories
{
    using System.Collections.Generic;
    using System.Linq;
    using Areas.Products.Model;
    using Model;

    using Utilities;

    public class TireSpecificationRepository : Repository
    {
        public IEnumerable<TireSpecification> Alternatives(string size, int? rimsize = null, Rim rim = null, IEnumerable<string> recommendedSizes = null)
        {
            // An unknown size returns an empty result rather than null.
            var tireSpec = this.All().FirstOrDefault(t => t.Størrelse == size);
            if (tireSpec == null)
            {
                return Enumerable.Empty<TireSpecification>();
            }

            var alternatives =
                this
                    .All()
                    .DistinctBy(t => t.Størrelse.Split(' ')[0])
                    .Where(t => t.IsAlternativeTo(tireSpec))
                    .ToList();

            if (recommendedSizes != null)
            {
                // Recommended sizes are compared with the alternatives' leading tokens, but looked
                // up afterwards by exact size string.
                recommendedSizes = recommendedSizes.Except(alternatives.Select(a => a.Størrelse.Split(' ')[0]));
                // A recommended size missing from the table comes back from GetBySize as null and
                // is left out.
                alternatives = alternatives.Concat(recommendedSizes.Select(this.GetBySize).Where(t => t != null)).ToList();
            }

            if (rim != null)
            {
                alternatives = alternatives.Where(t => t.Fits(rim)).ToList();
            }

            return alternatives;
        }

        public IEnumerable<TireSpecification> All()
        {
            return
                this.Cached(
                    "TireSpecifications",
                    () => this.QueryInline<TireSpecification>(@"select * from cs.TyreSizes").ToList());
        }

        protected override string ConnectionStringSettingName { get { return "connection-webcache"; } }

        public TireSpecification GetBySize(string size)
        {
            return this.All().FirstOrDefault(s => s.Størrelse == size);
        }
    }
}
