/*
 * Parses and formats tyre dimension text as width/height-diameter, and converting from a string
 * runs it through the Text setter.
 */
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Model
{
    public class Dimension
    {
        /// <summary>
        /// The pattern needs a three-digit width, then "/" or "--", then a two-digit height, a
        /// hyphen and a two-digit diameter, such as "205/55-16" or "205--55-16". It may match
        /// anywhere in the text.
        /// </summary>
        static readonly Regex SizeRegex = new Regex(@"(\d{3})(?:/|--)(\d{2})-(\d{2})", RegexOptions.Compiled);

        public string Text
        {
            // This always formats, so an empty dimension reads "0/0-0". Check HasValue before
            // using it.
            get => string.Format("{0}/{1}-{2}", Width, Height, Diameter);
            set
            {
                // All three parts are reset first, so a failed parse leaves no values from
                // earlier.
                Width = 0;
                Height = 0;
                Diameter = 0;
                if (string.IsNullOrWhiteSpace(value)) return;

                var match = SizeRegex.Match(value);
                if (!match.Success || match.Groups.Count < 3)
                {
                    // A lone number such as "16" sets only Diameter. Any other text that does not
                    // match leaves all three parts at zero.
                    int i;
                    if (int.TryParse(value, out i))
                        Diameter = i;
                    return;
                }

                int w;
                if (!int.TryParse(match.Groups[1].Value, out w)) return;
                int h;
                if (!int.TryParse(match.Groups[2].Value, out h)) return;
                int d;
                if (!int.TryParse(match.Groups[3].Value, out d)) return;

                Width = w;
                Height = h;
                Diameter = d;
            }
        }

        public bool HasValue => Width != 0 && Height != 0 && Diameter != 0;
        public bool HasDiameter => Diameter != 0;
        public int Width { get; set; }
        public int Height { get; set; }
        public int Diameter { get; set; }

        public static Dimension Empty => new Dimension();

        public static implicit operator Dimension(string source)
        {
            return new Dimension { Text = source };
        }
    }
}
