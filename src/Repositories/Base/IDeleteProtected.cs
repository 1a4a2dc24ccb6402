using System;

namespace CustomerShop.Domain.Repositories.Base
{
    /// <summary>
    /// A document that is marked deleted instead of removed: Deleted non-null marks it.
    /// </summary>
    public interface IDeleteProtected
    {
        DateTime? Deleted { get; set; }
    }
}
