// Replacement for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql), not the real package: its SQL generator.
namespace Npgsql
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;

    /// <summary>
    /// Writes PostgreSQL SQL for the query trees of simple LINQ lookups: Scan, Filter, Limit and
    /// Project over a row of columns, with comparisons (=, &lt;&gt;), AND/OR/NOT and IS NULL in
    /// predicates. Tree parameters become @name; constants other than numbers and booleans become
    /// parameters added to the command. Anything else throws NotSupportedException.
    /// </summary>
    internal class SqlGenerator
    {
        private readonly NpgsqlCommand command;
        private int aliasCount;
        private int constantCount;

        public SqlGenerator(NpgsqlCommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// A SELECT statement for a relational expression.
        /// </summary>
        public string Generate(DbExpression expression)
        {
            switch (expression)
            {
                case DbScanExpression scan:
                    return "SELECT * FROM " + Table(scan);
                case DbFilterExpression filter:
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Scalar(filter.Predicate);
                case DbProjectExpression project:
                    return "SELECT " + Columns(project.Projection) + " FROM " + From(project.Input);
                case DbLimitExpression limit when !limit.WithTies:
                    var argument = Generate(limit.Argument);
                    if (limit.Argument is DbLimitExpression)
                    {
                        argument = "SELECT * FROM (" + argument + ") AS " + Quote("Limit_" + ++aliasCount);
                    }
                    return argument + " LIMIT " + Scalar(limit.Limit);
                default:
                    // Sort, Join, Skip, GroupBy and other nodes throw in this stub; the real
                    // provider translates them.
                    throw Unsupported(expression);
            }
        }

        private string From(DbExpressionBinding binding)
        {
            var source = binding.Expression is DbScanExpression scan ? Table(scan) : "(" + Generate(binding.Expression) + ")";
            return source + " AS " + Quote(binding.VariableName);
        }

        private static string Table(DbScanExpression scan)
        {
            var set = scan.Target as EntitySet;
            if (set == null)
            {
                throw Unsupported(scan);
            }
            var table = Quote(set.Table ?? set.Name);
            return set.Schema == null ? table : Quote(set.Schema) + "." + table;
        }

        /// <summary>
        /// The select list: each argument of the row, named after its row property, in row order.
        /// </summary>
        private string Columns(DbExpression projection)
        {
            var row = projection as DbNewInstanceExpression;
            var rowType = projection.ResultType.EdmType as RowType;
            if (row == null || rowType == null)
            {
                throw Unsupported(projection);
            }
            return string.Join(", ", row.Arguments.Select((argument, i) => Scalar(argument) + " AS " + Quote(rowType.Properties[i].Name)));
        }

        private string Scalar(DbExpression expression)
        {
            switch (expression)
            {
                case DbPropertyExpression property when property.Instance is DbVariableReferenceExpression variable:
                    return Quote(variable.VariableName) + "." + Quote(property.Property.Name);
                case DbComparisonExpression comparison when comparison.ExpressionKind == DbExpressionKind.Equals:
                    return "(" + Scalar(comparison.Left) + " = " + Scalar(comparison.Right) + ")";
                case DbComparisonExpression comparison when comparison.ExpressionKind == DbExpressionKind.NotEquals:
                    return "(" + Scalar(comparison.Left) + " <> " + Scalar(comparison.Right) + ")";
                case DbAndExpression and:
                    return "(" + Scalar(and.Left) + " AND " + Scalar(and.Right) + ")";
                case DbOrExpression or:
                    return "(" + Scalar(or.Left) + " OR " + Scalar(or.Right) + ")";
                case DbNotExpression not:
                    return "(NOT " + Scalar(not.Argument) + ")";
                case DbIsNullExpression isNull:
                    return "(" + Scalar(isNull.Argument) + " IS NULL)";
                case DbParameterReferenceExpression parameter:
                    return "@" + parameter.ParameterName;
                case DbConstantExpression constant:
                    return Constant(constant);
                default:
                    throw Unsupported(expression);
            }
        }

        private string Constant(DbConstantExpression constant)
        {
            switch (constant.Value)
            {
                case bool flag:
                    return flag ? "TRUE" : "FALSE";
                case int _:
                case long _:
                case short _:
                case byte _:
                    return Convert.ToString(constant.Value, CultureInfo.InvariantCulture);
                default:
                    var name = "const_" + constantCount++;
                    command.Parameters.Add(NpgsqlServices.CreateParameter(name, constant.ResultType, constant.Value));
                    return "@" + name;
            }
        }

        private static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        private static NotSupportedException Unsupported(DbExpression expression)
        {
            return new NotSupportedException("The PostgreSQL provider stand-in does not support " + expression.ExpressionKind + " expressions here.");
        }
    }
}
