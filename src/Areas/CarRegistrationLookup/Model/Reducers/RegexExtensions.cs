/*
 * Returns the first capture group of a regex's first match, or null when there is no match or no
 * group.
 */
using System.Text.RegularExpressions;

namespace CustomerShop.Domain.Areas.CarRegistrationLookup.Model.Reducers
{
    public static class RegexExtensions
    {
        public static string FirstGroupMatch(this Regex regex, string source)
        {
            var match = regex.Match(source);
            if (match.Success && match.Groups.Count > 1)
                return match.Groups[1].Value;
            return null;
        }
    }
}
