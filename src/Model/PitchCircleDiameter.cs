/*
 * Represents a wheel bolt pattern as a bolt count and a distance, parsed from text such as "5 x
 * 112". Equality and hashing compare both values, and any invalid text parses to null instead of
 * throwing.
 */
using System;
using System.Globalization;
using System.Linq;

namespace CustomerShop.Domain.Model
{
    public class PitchCircleDiameter
    {
        public PitchCircleDiameter(int boltCount, decimal distance)
        {
            BoltCount = boltCount;
            Distance = distance;
        }

        public int BoltCount { get; private set; }
        public decimal Distance { get; private set; }

        public static PitchCircleDiameter Parse(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return null;

            // Lowercasing lets "X" act as the separator too, and there must be exactly one
            // separator.
            var split = source.ToLowerInvariant().Split('x').Select(i => i.Trim()).ToList();
            if (split.Count != 2)
                return null;

            int boltCount;
            if (!int.TryParse(split[0], out boltCount))
                return null;
            // Zero or negative bolt counts are rejected, and so are zero or negative distances
            // below.
            if (boltCount <= 0)
                return null;

            decimal distance;
            // Danish culture with only AllowDecimalPoint makes the comma the decimal mark, so
            // "114,3" parses as 114.3 while "114.3" fails and returns null.
            if (!decimal.TryParse(split[1], NumberStyles.AllowDecimalPoint, new CultureInfo("DA-dk"), out distance))
                return null;
            if (distance <= 0)
                return null;

            return new PitchCircleDiameter(boltCount, distance);

        }

        protected bool Equals(PitchCircleDiameter other)
        {
            return BoltCount == other.BoltCount && Distance == other.Distance;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so an instance of a subclass never equals a
            // base instance.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((PitchCircleDiameter)obj);
        }

        public override string ToString()
        {
            return $"{BoltCount} x {Distance}";
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // This combines the same two values that Equals compares, so equal patterns hash
                // alike.
                return (BoltCount * 397) ^ Distance.GetHashCode();
            }
        }
    }
}
