/*
 * Reads member names from lambda expressions and gets or sets a property through the PropertyInfo
 * found in a lambda body, using reflection on the given target.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.IxvaVex.Utils;

public static class ExpressionExtensions
{
    public static string BodyName<T>(this Expression<Func<T>> memberExpression)
    {
        // Direct cast: a body that is not a member access throws InvalidCastException, and fields
        // are accepted as well as properties.
        var body = (MemberExpression)memberExpression.Body;
        return body.Member.Name;
    }

    public static string GetPropertyName<T>([NotNull] this Expression<Func<T>> propertyExpression)
    {
        if (propertyExpression == null)
        {
            throw new ArgumentNullException(nameof(propertyExpression));
        }

        if (propertyExpression.Body is not MemberExpression memberExpression)
        {
            throw new ArgumentException("Invalid argument", nameof(propertyExpression));
        }

        if (memberExpression.Member is not PropertyInfo member)
        {
            throw new ArgumentException("Argument is not a property", nameof(propertyExpression));
        }

        return member.Name;
    }

    public static void SetPropertyValue<T, TValue>(this T target, Expression<Func<T, TValue>> memberLambda, TValue value)
    {
        // Anything other than a property access is ignored silently. The PropertyInfo is applied
        // to target itself, so only single-step lambdas such as x => x.Name fit.
        if (memberLambda.Body is MemberExpression body)
        {
            if (body.Member is PropertyInfo member)
            {
                member.SetValue(target, value);
            }
        }
    }

    public static TValue? GetPropertyValue<T, TValue>(this T target, Expression<Func<T, TValue>> memberLambda, TValue? @default)
    {
        if (memberLambda.Body is MemberExpression body)
        {
            if (body.Member is PropertyInfo member)
            {
                return (TValue?)member.GetValue(target);
            }
        }

        // The default is used only when the lambda is not a property access; a property holding
        // null returns null.
        return @default;
    }
}
