// Replaces UriExtend's UriExtensions.AddQuery: an object's public properties appended to a Uri's query.
using System;
using System.Globalization;
using System.Linq;

namespace UriExtend
{
    public static class UriExtensions
    {
        /// <summary>
        /// Each property becomes an encoded name=value pair after the query the Uri already has.
        /// </summary>
        public static Uri AddQuery(this Uri uri, object parameters)
        {
            var pairs = parameters.GetType().GetProperties()
                .Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(Convert.ToString(p.GetValue(parameters), CultureInfo.InvariantCulture)));
            var builder = new UriBuilder(uri);
            var query = builder.Query.TrimStart('?');
            builder.Query = string.Join("&", new[] { query }.Where(q => q.Length > 0).Concat(pairs));
            return builder.Uri;
        }
    }
}
