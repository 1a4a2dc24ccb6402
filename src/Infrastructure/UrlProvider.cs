using System;

namespace CustomerShop.Domain.Infrastructure
{
    /// <summary>
    /// Builds site URLs from the current request URL given by the delegate, read again on every
    /// access.
    /// </summary>
    public class UrlProvider : IUrlProvider
    {
        private readonly Func<Uri> _urlAction;

        public UrlProvider(Func<Uri> urlAction)
        {
            _urlAction = urlAction;
        }

        /// <summary>
        /// "/" resolves against the host, so any path in the current URL is dropped.
        /// </summary>
        public Uri SiteRoot => new Uri(_urlAction(), "/");
        public Uri Current => _urlAction();
        /// <summary>
        /// Absolute "/api/" always sits directly under the site root.
        /// </summary>
        public Uri APIRoot => new Uri(SiteRoot, "/api/");
    }
}
