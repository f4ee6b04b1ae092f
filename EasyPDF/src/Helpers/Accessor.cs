using System;
using System.Linq.Expressions;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Holds compiled setter and getter calls to easily set and get 
    /// values of properties / fields e.g. when properties are passwed to classes.
    /// Naturally this is a considerable overhead for the required getting / setting
    /// of values, so use with care.
    /// </summary>
    /// <typeparam name="T">type of the accessible content</typeparam>
    public class Accessor<T>
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="expression">accessor expression, e.g. () => PropName</param>
        public Accessor(Expression<Func<T>> expression)
        {
            // Only a plain member access such as () => Prop can be turned into an assignment; a
            // method call or a computed value is rejected here.
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null) throw new ArgumentException(
                $"{nameof(expression)} must directly refer to a field or property");
            var valueParam = Expression.Parameter(typeof(T));

            _getter = expression.Compile();
            // The setter is built as the expression "member = value", so it throws at construction
            // if the member is read-only.
            _setter = Expression.Lambda<Action<T>>(Expression.Assign(memberExpression, valueParam), valueParam).Compile();
        }

        /// <summary>
        /// A null expression gives a null accessor, which callers read as "not used".
        /// </summary>
        public static Accessor<T> FromExpression(Expression<Func<T>> expression)
        {
            return expression == null ? null : new Accessor<T>(expression);
        }

        /// <summary>
        /// Gets the value behind the encapsulated accessor expression.
        /// </summary>
        /// <returns>value behind expression</returns>
        public T Get()
        {
            return _getter.Invoke();
        }

        /// <summary>
        /// Sets the value behind the encapsulated accessor expression.
        /// </summary>
        /// <param name="value">value to set</param>
        public void Set(T value)
        {
            _setter.Invoke(value);
        }
    }
}
