/*
 * Guard helpers that return their argument, so a check can sit inline in an assignment or a call
 * chain.
 */
using System;

namespace CustomerShop.Domain.Extensions
{
    public static class ObjectExtensions
    {
        public static T ThrowIfNull<T>(this T argument, string argumentName)
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
            return argument;
        }

        public static string ThrowIfEmpty(this string argument, string argumentName)
        {
            // Empty and whitespace-only strings are rejected too, still with
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(argument))
                throw new ArgumentNullException(argumentName);
            return argument;
        }
    }
}
