/*
 * Finds every concrete class in an assembly that is assignable to T, including T itself when it is
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CustomerShop.Domain.Extensions
{
    public static class TypeExtensions
    {
        public static IEnumerable<Type> GetTypesThatInheritFrom<T>(this Assembly asm)
        {
            // GetTypes throws ReflectionTypeLoadException if any type fails to load. The filtering
            // is deferred until enumeration.
            return asm.
                GetTypes().
                Where(t => t.IsClass).
                Where(t => !t.IsAbstract).
                Where(t => typeof(T).IsAssignableFrom(t));
        }
    }
}
