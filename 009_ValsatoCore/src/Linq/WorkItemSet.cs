using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Valsato.TeamSystem;
using Valsato.TeamSystem.Model;

namespace Valsato.Core.Linq
{
    /// <summary>
    /// LINQ access to the work items of a server.
    /// </summary>
    public static class WorkItemSetExtensions
    {
        /// <summary>
        /// Gets every work item of the server as a query. Where clauses on the properties tagged with
        /// <see cref="FieldAttribute"/> are translated into WIQL and run on the server when the query is enumerated.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns>The work items of the server, by id.</returns>
        public static IQueryable<WorkItem> WorkItemSet(this TeamFoundationServer server)
        {
            if (server == null)
                throw new ArgumentNullException("server");
            return new WorkItemQueryable(server, null);
        }
    }

    /// <summary>
    /// A query on the work items of a server, and its own provider: Where (chained) with ||, &amp;&amp;, !,
    /// string.Contains and the comparisons between a [Field] property and a value. It runs each time it is enumerated.
    /// </summary>
    internal sealed class WorkItemQueryable : IQueryable<WorkItem>, IQueryProvider
    {
        private TeamFoundationServer _server;

        public WorkItemQueryable(TeamFoundationServer server, Expression expression)
        {
            _server = server;
            // The root query stands for itself in the expression tree.
            Expression = expression ?? Expression.Constant(this, typeof(IQueryable<WorkItem>));
        }

        public Type ElementType
        {
            get { return typeof(WorkItem); }
        }

        public Expression Expression { get; private set; }

        public IQueryProvider Provider
        {
            get { return this; }
        }

        public IEnumerator<WorkItem> GetEnumerator()
        {
            WorkItemQuery query = new WorkItemQuery(_server, null, "WorkItemSet", ToWiql(Expression), null);
            return ((IEnumerable<WorkItem>)query.GetWorkItems()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return (IQueryable<TElement>)CreateQuery(expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            // Only Where keeps a work item query; its predicate is translated when the query runs.
            if (!IsWhere(expression))
                throw Unsupported(expression);
            return new WorkItemQueryable(_server, expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return (TResult)Execute(expression);
        }

        public object Execute(Expression expression)
        {
            throw new NotSupportedException("A work item query supports only Where and enumeration.");
        }

        // The WIQL of a query: its Where conditions joined with AND, all the work items of the server when there is none.
        internal static string ToWiql(Expression expression)
        {
            string where = null;
            while (!(expression is ConstantExpression && ((ConstantExpression)expression).Value is WorkItemQueryable))
            {
                if (!IsWhere(expression))
                    throw Unsupported(expression);
                MethodCallExpression call = (MethodCallExpression)expression;
                LambdaExpression lambda = (LambdaExpression)((UnaryExpression)call.Arguments[1]).Operand;
                if (lambda.Parameters.Count != 1)
                    throw Unsupported(lambda);
                string condition = Condition(lambda.Body, lambda.Parameters[0]);
                where = where == null ? condition : condition + " AND " + where;
                expression = call.Arguments[0];
            }
            return "SELECT [System.Id] FROM WorkItems" + (where == null ? string.Empty : " WHERE " + where) + " ORDER BY [System.Id]";
        }

        private static bool IsWhere(Expression expression)
        {
            MethodCallExpression call = expression as MethodCallExpression;
            return call != null && call.Method.DeclaringType == typeof(Queryable) && call.Method.Name == "Where";
        }

        private static string Condition(Expression e, ParameterExpression p)
        {
            BinaryExpression b = e as BinaryExpression;
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso:
                case ExpressionType.And:
                case ExpressionType.OrElse:
                case ExpressionType.Or:
                    string join = e.NodeType == ExpressionType.AndAlso || e.NodeType == ExpressionType.And ? " AND " : " OR ";
                    return "(" + Condition(b.Left, p) + join + Condition(b.Right, p) + ")";
                case ExpressionType.Not:
                    return "NOT " + Condition(((UnaryExpression)e).Operand, p);
                case ExpressionType.Equal: return Comparison(b, "=", p);
                case ExpressionType.NotEqual: return Comparison(b, "<>", p);
                case ExpressionType.LessThan: return Comparison(b, "<", p);
                case ExpressionType.LessThanOrEqual: return Comparison(b, "<=", p);
                case ExpressionType.GreaterThan: return Comparison(b, ">", p);
                case ExpressionType.GreaterThanOrEqual: return Comparison(b, ">=", p);
                case ExpressionType.Call:
                    MethodCallExpression call = (MethodCallExpression)e;
                    string field = call.Object == null ? null : FieldOf(call.Object, p);
                    if (call.Method.DeclaringType == typeof(string) && call.Method.Name == "Contains" && field != null
                        && !DependsOn(call.Arguments[0], p))
                        return field + " CONTAINS " + Literal(Evaluate(call.Arguments[0]));
                    break;
            }
            throw Unsupported(e);
        }

        private static string Comparison(BinaryExpression b, string op, ParameterExpression p)
        {
            string field = FieldOf(b.Left, p);
            Expression value = b.Right;
            if (field == null)
            {
                // value op field: the operator is turned round.
                field = FieldOf(b.Right, p);
                value = b.Left;
                op = op == "<" ? ">" : op == ">" ? "<" : op == "<=" ? ">=" : op == ">=" ? "<=" : op;
            }
            if (field == null || DependsOn(value, p))
                throw Unsupported(b);
            return field + " " + op + " " + Literal(Evaluate(value));
        }

        // "[reference name]" when the expression is a [Field] property of the parameter, else null.
        private static string FieldOf(Expression e, ParameterExpression p)
        {
            while (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked)
                e = ((UnaryExpression)e).Operand;
            MemberExpression member = e as MemberExpression;
            if (member == null || member.Expression != p)
                return null;
            FieldAttribute attribute = (FieldAttribute)Attribute.GetCustomAttribute(member.Member, typeof(FieldAttribute));
            return attribute == null ? null : "[" + attribute.ReferenceName + "]";
        }

        private static bool DependsOn(Expression e, ParameterExpression p)
        {
            ParameterFinder finder = new ParameterFinder { Parameter = p };
            finder.Visit(e);
            return finder.Found;
        }

        // The value of a sub-expression that does not use the parameter (a constant, a captured variable).
        private static object Evaluate(Expression e)
        {
            return Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile()();
        }

        // A WIQL literal: numbers bare, anything else (dates, text, a project or node by its core value) quoted.
        private static string Literal(object value)
        {
            IWorkItemCoreValueTranslator translator = value as IWorkItemCoreValueTranslator;
            if (translator != null)
                value = translator.GetWorkItemCoreValue();
            if (value is int || value is long || value is short || value is byte || value is double || value is float || value is decimal)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            string text = value is DateTime ? ((DateTime)value).ToString("s", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            return "'" + text.Replace("'", "''") + "'";
        }

        private static NotSupportedException Unsupported(Expression e)
        {
            return new NotSupportedException("The expression '" + e + "' cannot be translated into WIQL.");
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            public ParameterExpression Parameter { get; set; }

            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = Found || node == Parameter;
                return node;
            }
        }
    }
}
