// Replaces DapperExtensions' predicates: Predicates.Field, Operator and IFieldPredicate.
using System;
using System.Linq.Expressions;

namespace DapperExtensions
{
    public enum Operator
    {
        Eq
    }

    public interface IFieldPredicate
    {
        string PropertyName { get; }

        object Value { get; }

        bool Not { get; }
    }

    public static class Predicates
    {
        /// <summary>
        /// The op argument is ignored, so every predicate tests equality, unlike DapperExtensions,
        /// which honours the operator.
        /// </summary>
        public static IFieldPredicate Field<T>(Expression<Func<T, object>> expression, Operator op, object value, bool not = false) where T : class
        {
            return new FieldPredicate { PropertyName = Member.Of(expression).Name, Value = value, Not = not };
        }

        class FieldPredicate : IFieldPredicate
        {
            public string PropertyName { get; set; }

            public object Value { get; set; }

            public bool Not { get; set; }
        }
    }
}
