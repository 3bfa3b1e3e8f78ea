/*
 * Turns a predicate over one type into a predicate over another by putting a selector's body in
 * place of the predicate's parameter. The result stays an expression tree, so a LINQ provider can
 * still translate it.
 */
using System;
using System.Linq.Expressions;

namespace Fennotor.WorkPlan.Data.Main
{
    internal static class ExpressionExtensions
    {
        /// <summary>
        /// The predicate applied to what the selector picks, e.g. a plan's predicate on a row's
        /// plan.
        /// </summary>
        public static Expression<Func<TTarget, bool>> ConvertTo<TTarget, TSource>(this Expression<Func<TSource, bool>> predicate, Expression<Func<TTarget, TSource>> selector)
        {
            // Example: p => p.Type == 2 with r => r.WorkPlan gives the body r.WorkPlan.Type == 2.
            var body = new ParameterReplacer(predicate.Parameters[0], selector.Body).Visit(predicate.Body);
            // The new lambda reuses the selector's parameter, because the substituted body refers
            // to it.
            return Expression.Lambda<Func<TTarget, bool>>(body, selector.Parameters);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression parameter;
            private readonly Expression replacement;

            public ParameterReplacer(ParameterExpression parameter, Expression replacement)
            {
                this.parameter = parameter;
                this.replacement = replacement;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // This compares by reference, so only the predicate's own parameter is replaced;
                // parameters of nested lambdas stay as they are.
                return node == parameter ? replacement : node;
            }
        }
    }
}
