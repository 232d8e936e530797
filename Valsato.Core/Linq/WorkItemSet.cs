using System;
using System.Collections;
using System.Collections.Generic;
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
    /// A query on the work items of a server, and its own provider: one Where with || and string.Contains
    /// on a [Field] property. It runs each time it is enumerated.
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

        // The WIQL of a query: its one Where on the work items of the server.
        internal static string ToWiql(Expression expression)
        {
            MethodCallExpression call = expression as MethodCallExpression;
            if (!IsWhere(expression) || !(call.Arguments[0] is ConstantExpression))
                throw Unsupported(expression);
            LambdaExpression lambda = (LambdaExpression)((UnaryExpression)call.Arguments[1]).Operand;
            return "SELECT [System.Id] FROM WorkItems WHERE " + Condition(lambda.Body, lambda.Parameters[0]) + " ORDER BY [System.Id]";
        }

        private static bool IsWhere(Expression expression)
        {
            MethodCallExpression call = expression as MethodCallExpression;
            return call != null && call.Method.DeclaringType == typeof(Queryable) && call.Method.Name == "Where";
        }

        private static string Condition(Expression e, ParameterExpression p)
        {
            if (e.NodeType == ExpressionType.OrElse)
            {
                BinaryExpression b = (BinaryExpression)e;
                return "(" + Condition(b.Left, p) + " OR " + Condition(b.Right, p) + ")";
            }
            MethodCallExpression call = e as MethodCallExpression;
            string field = call == null || call.Object == null ? null : FieldOf(call.Object, p);
            if (field != null && call.Method.DeclaringType == typeof(string) && call.Method.Name == "Contains")
                return field + " CONTAINS " + Literal(Evaluate(call.Arguments[0]));
            throw Unsupported(e);
        }

        // "[reference name]" when the expression is a [Field] property of the parameter, else null.
        private static string FieldOf(Expression e, ParameterExpression p)
        {
            MemberExpression member = e as MemberExpression;
            if (member == null || member.Expression != p)
                return null;
            FieldAttribute attribute = (FieldAttribute)Attribute.GetCustomAttribute(member.Member, typeof(FieldAttribute));
            return attribute == null ? null : "[" + attribute.ReferenceName + "]";
        }

        // The value of a sub-expression that does not use the parameter (a constant, a captured variable).
        private static string Evaluate(Expression e)
        {
            return Expression.Lambda<Func<string>>(e).Compile()();
        }

        // A WIQL text literal.
        private static string Literal(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }

        private static NotSupportedException Unsupported(Expression e)
        {
            return new NotSupportedException("The expression '" + e + "' cannot be translated into WIQL.");
        }
    }
}
