/*
 * A settable creation time and an optional last-modified time that is read-only here.
 */
using System;

namespace CustomerShop.Domain.Model
{
    public interface IEntity
    {
        DateTime Created { get; set; }
        DateTime? LastModified { get; }
    }
}
