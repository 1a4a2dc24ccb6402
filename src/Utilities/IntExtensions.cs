using System;
using System.Security.Cryptography;

namespace CustomerShop.Domain.Utilities
{
    public static class IntExtensions
    {
        /// <summary>
        /// The MD5 of the value's bytes, so the same int always gives the same Guid.
        /// </summary>
        public static Guid HashGuid(this int value)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(BitConverter.GetBytes(value)));
        }
    }
}
