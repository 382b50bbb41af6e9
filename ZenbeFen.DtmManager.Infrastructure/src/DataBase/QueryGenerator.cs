/*
 * Builds SQLite statement text from an entity object or from a LINQ predicate. The insert, update,
 * replace and select-for-replace builders take their column list from the entity's public
 * properties through GetColumns and bind each value by a parameter named after its column.
 * GetDynamicQuery turns a tree of comparisons joined by && and || into a WHERE clause. WalkTree
 * collects each comparison with its value, and GetGrouping collects the parentheses and joining
 * words. Both visit comparisons in the same left-to-right order, so entry i of each list belongs
 * to the same comparison.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;

namespace ZenbeFen.DtmManager.Infrastructure.DataBase
{
    public sealed class QueryGenerator
    {
        /// <summary>
        /// Drops any property whose name matches a property of IIdAware, and, while ignoreIdColumn
        /// is true, the type's id column, so the key is never written as an ordinary column.
        /// </summary>
        private static string[] GetColumns(dynamic item, bool ignoreIdColumn = true)
        {
            var idAwareProperties = typeof(IIdAware).GetProperties();
            PropertyInfo[] part = item.GetType().GetProperties();
            string itemOrigIdName = ((Type)item.GetType()).GetIdColumnName();
            return part.Select(p => p.Name).Where(s =>
                idAwareProperties.All(t => t.Name != s && (!ignoreIdColumn || s != itemOrigIdName))).ToArray();
        }

        public static string GetInsertQuery(string tableName, dynamic item)
        {
            var attributeNames = GetColumns(item);
            return string.Format("INSERT INTO {0} ({1}) VALUES (@{2})", tableName, string.Join(",", attributeNames), string.Join(",@", attributeNames));
        }

        /// <summary>
        /// Both arguments are ignored; SQLite's last_insert_rowid() reports the rowid of the latest
        /// insert on the same connection, so it must run on the connection that did the insert.
        /// </summary>
        public static string GetLastInsertedRowIdQuery(string tableName, dynamic item)
        {
            return "SELECT last_insert_rowid()";
        }

        public static string GetUpdateQuery(string tableName, dynamic item)
        {
            var attributeNames = ((string[])GetColumns(item)).Select(name => name + "=@" + name).ToList();
            // The key column is left out of SET and matched through the parameter named Id.
            return "UPDATE " + tableName + " SET " + string.Join(",", attributeNames) + " WHERE " + ((Type)item.GetType()).GetIdColumnName() + "=@Id";
        }

        public static string GetSelectForReplaceQuery(string tableName, dynamic item, IEnumerable<string> ignoredFields)
        {
            var attributeNames = ((string[])GetColumns(item)).Where(x => !ignoredFields.Contains(x));
            var readQuery = "SELECT " + ((Type)item.GetType()).GetIdColumnName() + " FROM  " + tableName + " WHERE ";
            var whereQuery = string.Join(" AND ", attributeNames.Select(column => column + " =@" + column));
            return readQuery + whereQuery;
        }

        /// <summary>
        /// SQLite's REPLACE INTO deletes any row that conflicts on a unique key before inserting,
        /// so the column list matches GetInsertQuery.
        /// </summary>
        public static string GetReplaceQuery(string tableName, dynamic item)
        {
            var attributeNames = GetColumns(item);
            return string.Format("REPLACE INTO {0} ({1}) VALUES (@{2})", tableName, string.Join(",", attributeNames), string.Join(",@", attributeNames));
        }

        /// <summary>
        /// The predicate body must be a comparison or an &amp;&amp;/|| tree of comparisons whose
        /// left side is a property of the parameter; any other body fails the casts.
        /// </summary>
        public static QueryResult GetDynamicQuery<T>(string tableName, Expression<Func<T, bool>> expression)
        {
            var queryProperties = new List<QueryParameter>();

            var body = (BinaryExpression)expression.Body;
            IDictionary<string, object> args = new ExpandoObject();
            var queryBuilder = new StringBuilder();
            WalkTree(body, ExpressionType.Default, ref queryProperties);
            var prefixes = new List<string>();
            var suffixes = new List<string>();
            // For (A == 1 || B == 2) && C == 3 this yields "((A = @p0 OR B = @p1) AND C = @p2)".
            GetGrouping(body, string.Empty, prefixes, suffixes);
            queryBuilder.Append("SELECT * FROM ");
            queryBuilder.Append(tableName);
            queryBuilder.Append(" WHERE ");

            for (var i = 0; i < queryProperties.Count; i++)
            {
                var queryParameter = queryProperties[i];
                // Each leaf is preceded by the operator joining it to the previous leaf and any opening
                // parentheses. Example: x => x.A == 1 && x.B > 2 gives "SELECT * FROM T
                // WHERE (A = @p0 AND B > @p1)".
                if (!string.IsNullOrEmpty(queryParameter.LinkingOperator) && i > 0)
                    queryBuilder.Append(string.Format("{0}{1} {2} @p{3}{4} ", prefixes[i],
                        queryParameter.PropertyName, queryParameter.QueryOperator, i, suffixes[i]));
                else
                {
                    queryBuilder.Append(string.Format("{0}{1} {2} @p{3}{4} ", prefixes[i], queryParameter.PropertyName,
                        queryParameter.QueryOperator, i, suffixes[i]));
                }

                // Parameters are keyed by leaf position, so a property used twice keeps each
                // value.
                args["p" + i] = queryParameter.PropertyValue;
            }

            return new QueryResult(queryBuilder.ToString().TrimEnd(), args);
        }

        /// <summary>
        /// Splits only on &amp;&amp; and ||; every other node is treated as a comparison. The
        /// parent's operator is recorded as the link, and the root gets Default, which maps to an
        /// empty string.
        /// </summary>
        private static void WalkTree(BinaryExpression body, ExpressionType linkingType, ref List<QueryParameter> queryProperties)
        {
            if (body.NodeType != ExpressionType.AndAlso && body.NodeType != ExpressionType.OrElse)
            {
                string propertyName = GetPropertyName(body);
                // Typed as dynamic so the GetValue overload is chosen by the runtime node type; a
                // node type with no matching overload fails at the call.
                dynamic right = body.Right;
                string opr = GetOperator(body.NodeType);

                string link = GetOperator(linkingType);
                queryProperties.Add(new QueryParameter(link, propertyName, GetValue(right), opr));
            }
            else
            {
                WalkTree((BinaryExpression)body.Left, body.NodeType, ref queryProperties);
                WalkTree((BinaryExpression)body.Right, body.NodeType, ref queryProperties);
            }
        }

        /// <summary>
        /// Each left branch adds "(" to the prefix it inherits, each right branch starts with the
        /// joining word, and the last comparison of every &amp;&amp;/|| node receives one ")". A
        /// single comparison gets neither.
        /// </summary>
        private static void GetGrouping(BinaryExpression body, string link, List<string> prefixes, List<string> suffixes)
        {
            if (body.NodeType != ExpressionType.AndAlso && body.NodeType != ExpressionType.OrElse)
            {
                prefixes.Add(link);
                suffixes.Add(string.Empty);
                return;
            }

            GetGrouping((BinaryExpression)body.Left, link + "(", prefixes, suffixes);
            GetGrouping((BinaryExpression)body.Right, GetOperator(body.NodeType) + " ", prefixes, suffixes);
            suffixes[suffixes.Count - 1] += ")";
        }

        private static dynamic GetValue(ConstantExpression constantExpression)
        {
            return constantExpression.Value;
        }

        /// <summary>
        /// Member, method-call and conversion nodes are compiled and run at once to read their
        /// current value, such as a captured local variable.
        /// </summary>
        private static dynamic GetValue(MemberExpression memberExpression)
        {
            return Expression.Lambda<Func<dynamic>>(Expression.Convert(memberExpression, typeof(object))).Compile()();
        }

        private static dynamic GetValue(MethodCallExpression methodExpression)
        {
            return Expression.Lambda<Func<dynamic>>(Expression.Convert(methodExpression, typeof(object))).Compile()();
        }

        private static dynamic GetValue(UnaryExpression methodExpression)
        {
            return Expression.Lambda<Func<dynamic>>(Expression.Convert(methodExpression, typeof(object))).Compile()();
        }

        /// <summary>
        /// Uses only the text after the first dot of the left side, so x.Name gives Name. When the
        /// left side is a conversion, closing parentheses from its text are removed.
        /// </summary>
        private static string GetPropertyName(BinaryExpression body)
        {
            string propertyName = body.Left.ToString().Split('.')[1];

            if (body.Left.NodeType == ExpressionType.Convert)
            {
                propertyName = propertyName.Replace(")", string.Empty);
            }

            return propertyName;
        }

        /// <summary>
        /// Covers only =, !=, &lt;, &gt; and the two joining words. &lt;=, &gt;= and any other node
        /// type throw NotImplementedException.
        /// </summary>
        private static string GetOperator(ExpressionType type)
        {
            switch (type)
            {
                case ExpressionType.Equal:
                    return "=";
                case ExpressionType.NotEqual:
                    return "!=";
                case ExpressionType.LessThan:
                    return "<";
                case ExpressionType.GreaterThan:
                    return ">";
                case ExpressionType.AndAlso:
                case ExpressionType.And:
                    return "AND";
                case ExpressionType.Or:
                case ExpressionType.OrElse:
                    return "OR";
                case ExpressionType.Default:
                    return string.Empty;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
