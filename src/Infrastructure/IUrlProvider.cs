/*
 * Supplies the site root URI, the API root URI and the current URI.
 */
using System;

namespace CustomerShop.Domain.Infrastructure
{
    public interface IUrlProvider
    {
        Uri SiteRoot { get; }
        Uri APIRoot { get; }
        Uri Current { get; }
    }
}
