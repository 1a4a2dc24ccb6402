// Replaces DapperExtensions' reading of the property an expression such as i => i.Id names.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace DapperExtensions
{
    static class Member
    {
        public static PropertyInfo Of<T>(Expression<Func<T, object>> expression)
        {
            var body = expression.Body as UnaryExpression;
            var member = (MemberExpression)(body != null ? body.Operand : expression.Body);
            return (PropertyInfo)member.Member;
        }
    }
}
