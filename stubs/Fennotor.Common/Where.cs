// Stands in for the maker's common library (Fennotor.Common): range filters for reports, as query
// expressions and as a printed description.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Fennotor.Common.Utils.ObjectExtensions;

namespace Fennotor.Common.Utils
{
    public static class WhereUtils
    {
        /// <summary>
        /// from &lt;= property &lt;= to; an empty bound is left out, so two empty bounds match all.
        /// </summary>
        public static Expression<Func<T, bool>> MakeBetween<T, TProp>(Expression<Func<T, TProp>> property, object from, object to)
        {
            Expression body = Expression.Constant(true);
            if (!IsEmpty(from))
                body = Expression.AndAlso(body, Expression.GreaterThanOrEqual(property.Body, Expression.Constant(from.To<TProp>(), typeof(TProp))));
            if (!IsEmpty(to))
                body = Expression.AndAlso(body, Expression.LessThanOrEqual(property.Body, Expression.Constant(to.To<TProp>(), typeof(TProp))));
            return Expression.Lambda<Func<T, bool>>(body, property.Parameters);
        }

        internal static bool IsEmpty(object value)
        {
            return value == null || value as string == string.Empty;
        }
    }
}

namespace Fennotor.Common.Utils.WhereExtensions
{
    public static class WhereExtensions
    {
        /// <summary>
        /// Both conditions; a null left side gives the right side.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            if (left == null)
                return right;
            var rightBody = new ParameterReplacer(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, rightBody), left.Parameters);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression from;
            private readonly ParameterExpression to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                this.from = from;
                this.to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == from ? to : node;
            }
        }
    }
}

namespace Fennotor.Common.Utils.Filters
{
    /// <summary>
    /// Collects a report's range filters for the description printed above it.
    /// </summary>
    public class SimpleSqlFilterManager
    {
        private readonly List<string> descriptions = new List<string>();

        /// <summary>
        /// Only the description is kept; a filter with both bounds empty is not described.
        /// </summary>
        public void AddBetween(string name, string caption, string field, object from, object to, bool quote = true, string table = "", string format = "{0}")
        {
            if (WhereUtils.IsEmpty(from) && WhereUtils.IsEmpty(to))
                return;
            descriptions.Add(string.Format("{0}: {1} - {2}", caption, WhereUtils.IsEmpty(from) ? "" : string.Format(format, from), WhereUtils.IsEmpty(to) ? "" : string.Format(format, to)));
        }

        /// <summary>
        /// The filters one per line, or noFilterText when there are none.
        /// </summary>
        public string GetDescriptionString(string noFilterText)
        {
            return descriptions.Any() ? string.Join(Environment.NewLine, descriptions) : noFilterText;
        }
    }
}
