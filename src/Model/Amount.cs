/*
 * Holds a money amount as an integer count of hundredths, with implicit conversions from int and
 * to decimal and Danish-formatted text.
 */
using System.Globalization;

namespace CustomerShop.Domain.Model
{
    public class Amount
    {
        readonly int _amountMinor;

        Amount(int amountMinor)
        {
            _amountMinor = amountMinor;
        }

        public int Minor => _amountMinor;

        /// <summary>
        /// The cast to decimal comes before the division, so 150 gives 1.5 and not 1.
        /// </summary>
        public decimal Value => (decimal)_amountMinor / 100;

        public static implicit operator Amount(int amount)
        {
            return new Amount(amount);
        }

        public static implicit operator decimal(Amount amount)
        {
            return amount.Value;
        }

        public static implicit operator string(Amount amount)
        {
            // For example, 123456 becomes 1234.56 and is shown as "1.234,56".
            return amount.Value.ToString("#,##0.00", new CultureInfo("da-DK"));
        }

        public override string ToString()
        {
            // This returns through the implicit string conversion.
            return this;
        }
    }
}
