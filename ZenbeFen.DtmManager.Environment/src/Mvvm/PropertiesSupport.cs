/*
 * Gets a property's name from a lambda, so change notifications need no hand-typed names.
 */
using System;
using System.Linq.Expressions;

namespace ZenbeFen.DtmManager.Environment.Mvvm
{
    public static class PropertiesSupport
    {
        /// <summary>
        /// The name of the property a lambda such as () => item.Name reads.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression.Body;
            // A conversion, as when a value-type property is read through Func<object>, wraps the
            // member access and is peeled off.
            if (body is UnaryExpression unary)
                body = unary.Operand;
            if (!(body is MemberExpression member))
                throw new ArgumentException("The expression does not name a property.", nameof(propertyExpression));
            return member.Member.Name;
        }
    }
}
