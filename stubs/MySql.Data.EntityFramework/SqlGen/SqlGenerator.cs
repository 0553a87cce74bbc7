// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// Turns EF6 command-tree expressions into MariaDB SQL.
//
// Every relational expression becomes a SelectStatement whose element (the shape of one row) is
// written in terms of its FROM tables. An operator is merged into the statement of its input when
// SQL allows it (WHERE over a plain SELECT, ORDER BY, LIMIT, projection, GROUP BY, joins); otherwise
// the input is wrapped into a derived table. MariaDB does not let a derived table refer to columns of
// an enclosing query, so merging is also what keeps correlated subqueries valid.

using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework.SqlGen
{
    internal sealed partial class SqlGenerator
    {
        private readonly List<KeyValuePair<string, Shape>> scope = new List<KeyValuePair<string, Shape>>();
        private readonly bool parameterizeConstants;
        private int aliasCount;

        /// <param name="parameterizeConstants">True for modification commands: constants become parameters.</param>
        public SqlGenerator(bool parameterizeConstants)
        {
            this.parameterizeConstants = parameterizeConstants;
        }

        /// <summary>Parameters made from constants (modification commands only).</summary>
        public List<MySqlParameter> Parameters { get; } = new List<MySqlParameter>();

        public static string GenerateQuery(DbQueryCommandTree tree)
        {
            var generator = new SqlGenerator(false);
            if (!(tree.Query.ResultType.EdmType is CollectionType))
            {
                return "SELECT " + generator.Scalar(tree.Query) + " AS `C`";
            }
            return generator.Relational(tree.Query).ToSql(true);
        }

        // ---------------------------------------------------------------- variables

        public void Bind(string variableName, Shape shape)
        {
            scope.Add(new KeyValuePair<string, Shape>(variableName, shape));
        }

        public void Unbind(int count)
        {
            scope.RemoveRange(scope.Count - count, count);
        }

        private Shape Lookup(string variableName)
        {
            for (var i = scope.Count - 1; i >= 0; i--)
            {
                if (scope[i].Key == variableName)
                {
                    return scope[i].Value;
                }
            }
            throw new InvalidOperationException("MariaDB provider: unknown variable '" + variableName + "'.");
        }

        private string NewAlias()
        {
            aliasCount++;
            return "t" + aliasCount.ToString(CultureInfo.InvariantCulture);
        }

        // ---------------------------------------------------------------- relational expressions

        public SelectStatement Relational(DbExpression expression)
        {
            switch (expression)
            {
                case DbScanExpression scan:
                    return Scan(scan);
                case DbFilterExpression filter:
                    return Filter(filter);
                case DbProjectExpression project:
                    return Project(project);
                case DbSortExpression sort:
                    return Sort(sort);
                case DbLimitExpression limit:
                    return Limit(limit);
                case DbDistinctExpression distinct:
                    return Distinct(distinct);
                case DbGroupByExpression groupBy:
                    return GroupBy(groupBy);
                case DbJoinExpression join:
                    return Join(join);
                case DbCrossJoinExpression crossJoin:
                    return CrossJoin(crossJoin);
                case DbApplyExpression apply:
                    return Apply(apply);
                case DbUnionAllExpression unionAll:
                    return SetOperation(unionAll.Left, unionAll.Right, "UNION ALL");
                case DbNewInstanceExpression multiset when multiset.ResultType.EdmType is CollectionType:
                    return Multiset(multiset);
                // Collection kinds without a case here are refused, among them the
                // DbSkipExpression that Skip() produces, which the library's generator translates.
                default:
                    throw new NotSupportedException(
                        "MariaDB provider: the collection expression " + expression.ExpressionKind + " is not supported.");
            }
        }

        private SelectStatement Scan(DbScanExpression scan)
        {
            var set = scan.Target;
            var alias = NewAlias();
            // The schema (Code First's "dbo") is ignored: tables live in the connection's database.
            var table = set.DefiningQuery != null ? "(" + set.DefiningQuery + ")" : SqlText.Quote(set.Table ?? set.Name);
            var properties = set.ElementType.Members.OfType<EdmProperty>().ToList();
            var marker = set.ElementType.KeyMembers.FirstOrDefault() ?? properties.FirstOrDefault(p => !p.Nullable);
            return new SelectStatement
            {
                From = table + " AS " + SqlText.Quote(alias),
                FromIsSingle = true,
                Element = new RowShape(properties.Select(
                    p => new KeyValuePair<string, Shape>(p.Name, new ScalarShape(SqlText.Column(alias, p.Name), true)))),
                RowMarker = marker == null ? null : SqlText.Column(alias, marker.Name),
            };
        }

        private SelectStatement Filter(DbFilterExpression filter)
        {
            var statement = Relational(filter.Input.Expression);
            if (!statement.IsPlain)
            {
                statement = Wrap(statement);
            }
            Bind(filter.Input.VariableName, statement.Element);
            statement.Where.Add(Scalar(filter.Predicate));
            Unbind(1);
            return statement;
        }

        private SelectStatement Project(DbProjectExpression project)
        {
            var statement = Relational(project.Input.Expression);
            if (statement.Distinct)
            {
                statement = Wrap(statement);
            }
            Bind(project.Input.VariableName, statement.Element);
            statement.Element = Value(project.Projection);
            Unbind(1);
            return statement;
        }

        private SelectStatement Sort(DbSortExpression sort)
        {
            var statement = Relational(sort.Input.Expression);
            if (statement.Distinct || statement.Limit != null || statement.Offset != null)
            {
                statement = Wrap(statement);
            }
            Bind(sort.Input.VariableName, statement.Element);
            statement.OrderBy = SortKeys(sort.SortOrder);
            Unbind(1);
            return statement;
        }

        private SelectStatement Limit(DbLimitExpression limit)
        {
            if (limit.WithTies)
            {
                throw new NotSupportedException("MariaDB provider: TOP ... WITH TIES is not supported.");
            }
            var statement = Relational(limit.Argument);
            if (statement.Limit != null)
            {
                statement = Wrap(statement);
            }
            statement.Limit = Scalar(limit.Limit);
            return statement;
        }

        private SelectStatement Distinct(DbDistinctExpression distinct)
        {
            var statement = Relational(distinct.Argument);
            if (statement.Distinct || statement.Limit != null || statement.Offset != null)
            {
                statement = Wrap(statement);
            }
            statement.OrderBy = null;
            statement.Distinct = true;
            return statement;
        }

        private SelectStatement GroupBy(DbGroupByExpression groupBy)
        {
            var statement = Relational(groupBy.Input.Expression);
            if (groupBy.Keys.Count == 0 && TryAggregateDistinct(groupBy, statement))
            {
                return statement;
            }
            if (!statement.IsPlain)
            {
                statement = Wrap(statement);
            }
            statement.OrderBy = null;
            Bind(groupBy.Input.VariableName, statement.Element);
            Bind(groupBy.Input.GroupVariableName, statement.Element);
            var keys = groupBy.Keys.Select(Scalar).ToList();
            var aggregates = groupBy.Aggregates.Select(Aggregate).ToList();
            Unbind(2);

            var rowType = (RowType)((CollectionType)groupBy.ResultType.EdmType).TypeUsage.EdmType;
            var values = keys.Concat(aggregates).ToList();
            statement.Element = new RowShape(rowType.Properties.Select(
                (p, i) => new KeyValuePair<string, Shape>(p.Name, new ScalarShape(values[i], false))));
            for (var i = 0; i < keys.Count; i++)
            {
                // A bare number in GROUP BY would mean a column position.
                statement.GroupBy.Add(IsConstant(groupBy.Keys[i]) ? "CONCAT(" + keys[i] + ")" : keys[i]);
            }
            statement.IsGrouped = true;
            return statement;
        }

        /// <summary>
        /// Aggregates over the distinct values of one column (e.g. g.Select(x => x.A).Distinct().Count())
        /// are written as COUNT(DISTINCT a) rather than over a derived table: in a correlated subquery
        /// MariaDB could not resolve the outer columns inside the derived table.
        /// </summary>
        private bool TryAggregateDistinct(DbGroupByExpression groupBy, SelectStatement statement)
        {
            if (!statement.Distinct || statement.IsGrouped || statement.Limit != null || statement.Offset != null)
            {
                return false;
            }
            var leaves = SelectStatement.Leaves(statement.Element);
            if (leaves.Count != 1)
            {
                return false;
            }
            var value = leaves[0].Value.Sql;
            var elementType = ((CollectionType)groupBy.Input.Expression.ResultType.EdmType).TypeUsage;
            var valueType = elementType.EdmType is RowType row ? row.Properties[0].TypeUsage : elementType;
            var nullable = !(valueType.Facets.TryGetValue("Nullable", false, out var facet) && facet.Value is bool b && !b);

            Bind(groupBy.Input.VariableName, statement.Element);
            Bind(groupBy.Input.GroupVariableName, statement.Element);
            var aggregates = new List<string>();
            foreach (var aggregate in groupBy.Aggregates)
            {
                var sql = aggregate is DbFunctionAggregate function && function.Function.NamespaceName == "Edm" && function.Arguments.Count == 1
                    ? DistinctAggregate(function, value, nullable)
                    : null;
                if (sql == null)
                {
                    Unbind(2);
                    return false;
                }
                aggregates.Add(sql);
            }
            Unbind(2);

            var rowType = (RowType)((CollectionType)groupBy.ResultType.EdmType).TypeUsage.EdmType;
            statement.Distinct = false;
            statement.OrderBy = null;
            statement.IsGrouped = true;
            statement.Element = new RowShape(rowType.Properties.Select(
                (p, i) => new KeyValuePair<string, Shape>(p.Name, new ScalarShape(aggregates[i], false))));
            return true;
        }

        private string DistinctAggregate(DbFunctionAggregate aggregate, string value, bool nullable)
        {
            var argument = aggregate.Arguments[0];
            var onValue = !IsConstant(argument) && Scalar(argument) == value;
            switch (aggregate.Function.Name)
            {
                case "Count":
                case "BigCount":
                    if (onValue)
                    {
                        return "COUNT(DISTINCT " + value + ")";
                    }
                    if (!(argument is DbConstantExpression))
                    {
                        return null;
                    }
                    // Counting distinct rows counts NULL once; COUNT(DISTINCT) skips it.
                    return nullable
                        ? "(COUNT(DISTINCT " + value + ") + COALESCE(MAX(" + value + " IS NULL), 0))"
                        : "COUNT(DISTINCT " + value + ")";
                case "Sum":
                case "Max":
                case "Min":
                case "Avg":
                    return onValue ? aggregate.Function.Name.ToUpperInvariant() + "(DISTINCT " + value + ")" : null;
                default:
                    return null;
            }
        }

        private string Aggregate(DbAggregate aggregate)
        {
            if (!(aggregate is DbFunctionAggregate functionAggregate))
            {
                throw new NotSupportedException("MariaDB provider: the aggregate " + aggregate.GetType().Name + " is not supported.");
            }
            var function = functionAggregate.Function;
            string name;
            switch (function.NamespaceName == "Edm" ? function.Name : "")
            {
                case "Count":
                case "BigCount":
                    name = "COUNT";
                    break;
                case "Sum":
                case "Max":
                case "Min":
                case "Avg":
                    name = function.Name.ToUpperInvariant();
                    break;
                default:
                    if (!function.BuiltInAttribute)
                    {
                        throw new NotSupportedException("MariaDB provider: the aggregate function " + function.FullName + " is not supported.");
                    }
                    name = function.StoreFunctionNameAttribute ?? function.Name;
                    break;
            }
            var arguments = string.Join(", ", functionAggregate.Arguments.Select(Scalar));
            return name + "(" + (functionAggregate.Distinct ? "DISTINCT " : "") + arguments + ")";
        }

        private SelectStatement Join(DbJoinExpression join)
        {
            if (join.ExpressionKind == DbExpressionKind.FullOuterJoin)
            {
                throw new NotSupportedException("MariaDB provider: FULL OUTER JOIN is not supported by MariaDB.");
            }
            var leftOuter = join.ExpressionKind == DbExpressionKind.LeftOuterJoin;
            var left = JoinInput(Relational(join.Left.Expression), false);
            var right = JoinInput(Relational(join.Right.Expression), leftOuter);

            Bind(join.Left.VariableName, left.Element);
            Bind(join.Right.VariableName, right.Element);
            var condition = Scalar(join.JoinCondition);
            Unbind(2);

            var result = new SelectStatement
            {
                Element = new RowShape(new[]
                {
                    new KeyValuePair<string, Shape>(join.Left.VariableName, left.Element),
                    new KeyValuePair<string, Shape>(join.Right.VariableName, right.Element),
                }),
                RowMarker = left.RowMarker,
            };
            result.Where.AddRange(left.Where);
            if (leftOuter)
            {
                // The right input's own conditions belong to the ON clause, so unmatched rows still appear.
                var on = new[] { condition }.Concat(right.Where);
                result.From = left.From + "\nLEFT OUTER JOIN " + NestedFrom(right) + " ON " + string.Join(" AND ", on);
            }
            else
            {
                result.From = left.From + "\nINNER JOIN " + NestedFrom(right) + " ON " + condition;
                result.Where.AddRange(right.Where);
            }
            return result;
        }

        private SelectStatement CrossJoin(DbCrossJoinExpression crossJoin)
        {
            var result = new SelectStatement();
            var members = new List<KeyValuePair<string, Shape>>();
            foreach (var input in crossJoin.Inputs)
            {
                var statement = JoinInput(Relational(input.Expression), false);
                result.From = result.From == null
                    ? statement.From
                    : result.From + "\nCROSS JOIN " + NestedFrom(statement);
                result.Where.AddRange(statement.Where);
                result.RowMarker = result.RowMarker ?? statement.RowMarker;
                members.Add(new KeyValuePair<string, Shape>(input.VariableName, statement.Element));
            }
            result.FromIsSingle = crossJoin.Inputs.Count == 1;
            result.Element = new RowShape(members);
            return result;
        }

        /// <summary>
        /// MariaDB has no LATERAL join. An APPLY whose right side yields at most one row per left row
        /// (e.g. FirstOrDefault() of a collection in a projection) is written with correlated scalar
        /// subqueries, one per column; any other APPLY is refused.
        /// </summary>
        private SelectStatement Apply(DbApplyExpression apply)
        {
            var crossApply = apply.ExpressionKind == DbExpressionKind.CrossApply;
            var name = crossApply ? "CROSS APPLY" : "OUTER APPLY";
            var rows = MaxRows(apply.Apply.Expression);
            if (rows > 1)
            {
                throw new NotSupportedException(
                    "MariaDB provider: the query needs " + name + " (a correlated subquery returning several rows joined to each row), "
                    + "which MariaDB cannot express. Rewrite the query with a join, or load the related rows separately.");
            }
            var statement = Relational(apply.Input.Expression);
            if (!statement.IsPlain)
            {
                statement = Wrap(statement);
            }
            Bind(apply.Input.VariableName, statement.Element);
            var right = Relational(apply.Apply.Expression);
            if (SelectStatement.Leaves(right.Element).Count > 1 && right.Distinct)
            {
                right = Wrap(right);
            }
            var applied = SubqueryPerLeaf(right);
            if (crossApply && rows == 0)
            {
                statement.Where.Add("EXISTS (" + right.ToSql(false, null, "1") + ")");
            }
            Unbind(1);
            statement.Element = new RowShape(new[]
            {
                new KeyValuePair<string, Shape>(apply.Input.VariableName, statement.Element),
                new KeyValuePair<string, Shape>(apply.Apply.VariableName, applied),
            });
            return statement;
        }

        /// <summary>1 when the expression always yields exactly one row, 0 when at most one, 2 when it may yield more.</summary>
        private static int MaxRows(DbExpression expression)
        {
            switch (expression)
            {
                case DbProjectExpression project:
                    return MaxRows(project.Input.Expression);
                case DbSortExpression sort:
                    return MaxRows(sort.Input.Expression);
                case DbFilterExpression filter:
                    return MaxRows(filter.Input.Expression) == 2 ? 2 : 0;
                case DbDistinctExpression distinct:
                    return MaxRows(distinct.Argument);
                case DbLimitExpression limit:
                    var count = limit.Limit is DbConstantExpression constant ? Convert.ToInt64(constant.Value, CultureInfo.InvariantCulture) : 2;
                    return count <= 1 ? 0 : MaxRows(limit.Argument);
                case DbGroupByExpression groupBy:
                    return groupBy.Keys.Count == 0 ? 1 : 2;
                default:
                    return 2;
            }
        }

        private SelectStatement SetOperation(DbExpression left, DbExpression right, string operation)
        {
            var leftStatement = Relational(left);
            var rightStatement = Relational(right);
            var leaves = SelectStatement.Leaves(leftStatement.Element);
            var aliases = SelectStatement.ColumnAliases(leaves);
            var alias = NewAlias();
            var sql = "((" + leftStatement.ToSql(false, aliases) + ")\n" + operation + "\n(" + rightStatement.ToSql(false) + "))";
            return new SelectStatement
            {
                From = sql + " AS " + SqlText.Quote(alias),
                FromIsSingle = true,
                Element = Remap(leftStatement.Element, aliases.Select(a => new ScalarShape(SqlText.Column(alias, a), true)).ToList()),
            };
        }

        /// <summary>A collection written out element by element, e.g. { 1, 2, 3 }.</summary>
        private SelectStatement Multiset(DbNewInstanceExpression multiset)
        {
            if (multiset.Arguments.Count == 0)
            {
                var elementType = ((CollectionType)multiset.ResultType.EdmType).TypeUsage;
                var empty = new SelectStatement { Element = NullShape(elementType) };
                empty.Where.Add("0");
                return empty;
            }
            var statements = multiset.Arguments.Select(a => new SelectStatement { Element = Value(a) }).ToList();
            if (statements.Count == 1)
            {
                return statements[0];
            }
            var leaves = SelectStatement.Leaves(statements[0].Element);
            var aliases = SelectStatement.ColumnAliases(leaves);
            var alias = NewAlias();
            var parts = statements.Select((s, i) => s.ToSql(false, i == 0 ? aliases : null));
            return new SelectStatement
            {
                From = "(" + string.Join("\nUNION ALL\n", parts) + ") AS " + SqlText.Quote(alias),
                FromIsSingle = true,
                Element = Remap(statements[0].Element, aliases.Select(a => new ScalarShape(SqlText.Column(alias, a), true)).ToList()),
            };
        }

        private static Shape NullShape(TypeUsage type)
        {
            if (type.EdmType is StructuralType structural)
            {
                return new RowShape(structural.Members.OfType<EdmProperty>()
                    .Select(p => new KeyValuePair<string, Shape>(p.Name, NullShape(p.TypeUsage))));
            }
            return new ScalarShape("NULL", false);
        }

        // ---------------------------------------------------------------- statement helpers

        /// <summary>Turns the statement into a derived table and returns a plain SELECT over it.</summary>
        private SelectStatement Wrap(SelectStatement statement)
        {
            var leaves = SelectStatement.Leaves(statement.Element);
            var aliases = SelectStatement.ColumnAliases(leaves);
            var alias = NewAlias();
            var markerIndex = leaves.FindIndex(l => l.Value.IsColumn && l.Value.Sql == statement.RowMarker);
            return new SelectStatement
            {
                From = "(" + statement.ToSql(false, aliases) + ") AS " + SqlText.Quote(alias),
                FromIsSingle = true,
                Element = Remap(statement.Element, aliases.Select(a => new ScalarShape(SqlText.Column(alias, a), true)).ToList()),
                RowMarker = markerIndex >= 0 && !statement.IsGrouped ? SqlText.Column(alias, aliases[markerIndex]) : null,
            };
        }

        /// <summary>
        /// Prepares a join input: its FROM becomes part of the join and the caller places its WHERE conditions.
        /// On the optional side of an outer join, computed values (e.g. EF's constant "1 AS C1" markers) must
        /// become NULL for missing rows; they are guarded by the row marker, or the input becomes a derived table.
        /// </summary>
        private SelectStatement JoinInput(SelectStatement statement, bool nullExtended)
        {
            if (!statement.IsPlain || statement.From == null)
            {
                statement = Wrap(statement);
            }
            else if (nullExtended)
            {
                var leaves = SelectStatement.Leaves(statement.Element);
                if (!leaves.All(l => l.Value.IsColumn))
                {
                    if (statement.RowMarker == null)
                    {
                        statement = Wrap(statement);
                    }
                    else
                    {
                        var guard = "CASE WHEN " + statement.RowMarker + " IS NULL THEN NULL ELSE ";
                        statement.Element = Remap(statement.Element, leaves
                            .Select(l => l.Value.IsColumn ? l.Value : new ScalarShape(guard + l.Value.Sql + " END", false))
                            .ToList());
                    }
                }
            }
            statement.OrderBy = null;
            return statement;
        }

        private static string NestedFrom(SelectStatement statement)
        {
            return statement.FromIsSingle ? statement.From : "(" + statement.From + ")";
        }

        /// <summary>Replaces the leaves of a shape, in order, by the given ones.</summary>
        private static Shape Remap(Shape shape, IList<ScalarShape> replacements)
        {
            var index = 0;
            return Remap(shape, replacements, ref index);
        }

        private static Shape Remap(Shape shape, IList<ScalarShape> replacements, ref int index)
        {
            if (shape is ScalarShape)
            {
                return replacements[index++];
            }
            var members = new List<KeyValuePair<string, Shape>>();
            foreach (var member in ((RowShape)shape).Members)
            {
                members.Add(new KeyValuePair<string, Shape>(member.Key, Remap(member.Value, replacements, ref index)));
            }
            return new RowShape(members);
        }

        /// <summary>The element of a statement with every column replaced by a scalar subquery returning it.</summary>
        private static Shape SubqueryPerLeaf(SelectStatement statement)
        {
            var leaves = SelectStatement.Leaves(statement.Element);
            return Remap(statement.Element, leaves
                .Select(l => new ScalarShape("(" + statement.ToSql(false, null, l.Value.Sql) + ")", false))
                .ToList());
        }

        private List<string> SortKeys(IList<DbSortClause> clauses)
        {
            var keys = new List<string>();
            foreach (var clause in clauses)
            {
                // Ordering by a constant changes nothing, and a bare number would mean a column position.
                if (IsConstant(clause.Expression))
                {
                    continue;
                }
                keys.Add(Scalar(clause.Expression) + (clause.Ascending ? " ASC" : " DESC"));
            }
            return keys;
        }

        private static bool IsConstant(DbExpression expression)
        {
            return expression is DbConstantExpression
                || expression is DbParameterReferenceExpression
                || expression is DbNullExpression;
        }

        // ---------------------------------------------------------------- values

        /// <summary>The shape of a value: a row for row-typed expressions, otherwise a scalar.</summary>
        public Shape Value(DbExpression expression)
        {
            switch (expression)
            {
                case DbVariableReferenceExpression variable:
                    return Lookup(variable.VariableName);
                case DbPropertyExpression property:
                    var instance = Value(property.Instance);
                    if (instance is RowShape row)
                    {
                        return row.Member(property.Property.Name);
                    }
                    throw new NotSupportedException("MariaDB provider: property '" + property.Property.Name + "' of a non-row value.");
                case DbNewInstanceExpression newInstance when newInstance.ResultType.EdmType is StructuralType structural:
                    var properties = structural.Members.OfType<EdmProperty>().ToList();
                    return new RowShape(properties.Select(
                        (p, i) => new KeyValuePair<string, Shape>(p.Name, Value(newInstance.Arguments[i]))));
                case DbElementExpression element:
                    var statement = Relational(element.Argument);
                    if (SelectStatement.Leaves(statement.Element).Count > 1 && statement.Distinct)
                    {
                        statement = Wrap(statement);
                    }
                    var subqueries = SubqueryPerLeaf(statement);
                    if (!(element.ResultType.EdmType is StructuralType) && subqueries is RowShape)
                    {
                        // EF types the element of a collection of one-column rows as that column.
                        return SelectStatement.Leaves(subqueries).Single().Value;
                    }
                    return subqueries;
                case DbNullExpression nullExpression when nullExpression.ResultType.EdmType is StructuralType:
                    return NullShape(nullExpression.ResultType);
                default:
                    return new ScalarShape(ScalarCore(expression), false);
            }
        }

        /// <summary>The SQL of a single-valued expression.</summary>
        public string Scalar(DbExpression expression)
        {
            if (Value(expression) is ScalarShape scalar)
            {
                return scalar.Sql;
            }
            throw new NotSupportedException(
                "MariaDB provider: a row value (" + expression.ExpressionKind + ") was used where a single value is needed.");
        }

        private string ScalarCore(DbExpression expression)
        {
            switch (expression)
            {
                case DbConstantExpression constant:
                    return Constant(constant);
                case DbNullExpression _:
                    return "NULL";
                case DbParameterReferenceExpression parameter:
                    return "@" + parameter.ParameterName;
                case DbComparisonExpression comparison:
                    return "(" + Scalar(comparison.Left) + ComparisonOperator(comparison.ExpressionKind) + Scalar(comparison.Right) + ")";
                case DbAndExpression and:
                    return "(" + Scalar(and.Left) + " AND " + Scalar(and.Right) + ")";
                case DbOrExpression or:
                    return "(" + Scalar(or.Left) + " OR " + Scalar(or.Right) + ")";
                case DbNotExpression not:
                    return "(NOT " + Scalar(not.Argument) + ")";
                case DbIsNullExpression isNull:
                    return IsNull(isNull);
                case DbArithmeticExpression arithmetic:
                    return Arithmetic(arithmetic);
                case DbCaseExpression caseExpression:
                    return Case(caseExpression);
                case DbCastExpression cast:
                    return Cast(cast);
                case DbInExpression inExpression:
                    if (inExpression.List.Count == 0)
                    {
                        return "0";
                    }
                    return "(" + Scalar(inExpression.Item) + " IN (" + string.Join(", ", inExpression.List.Select(Scalar)) + "))";
                case DbIsEmptyExpression isEmpty:
                    return "(NOT EXISTS (" + Relational(isEmpty.Argument).ToSql(false, null, "1") + "))";
                case DbFunctionExpression function:
                    return Function(function);
                // Kinds without a case here are refused, DbLikeExpression among them, which the
                // library's generator writes as a LIKE comparison.
                default:
                    throw new NotSupportedException(
                        "MariaDB provider: the expression " + expression.ExpressionKind + " is not supported.");
            }
        }

        private string Constant(DbConstantExpression constant)
        {
            if (!parameterizeConstants)
            {
                return SqlText.Literal(constant.Value);
            }
            var parameter = MySqlProviderServices.CreateParameter(
                "p" + Parameters.Count.ToString(CultureInfo.InvariantCulture), constant.ResultType, constant.Value);
            Parameters.Add(parameter);
            return "@" + parameter.ParameterName;
        }

        private static string ComparisonOperator(DbExpressionKind kind)
        {
            switch (kind)
            {
                case DbExpressionKind.Equals:
                    return " = ";
                case DbExpressionKind.NotEquals:
                    return " <> ";
                case DbExpressionKind.LessThan:
                    return " < ";
                case DbExpressionKind.LessThanOrEquals:
                    return " <= ";
                case DbExpressionKind.GreaterThan:
                    return " > ";
                case DbExpressionKind.GreaterThanOrEquals:
                    return " >= ";
                default:
                    throw new NotSupportedException("MariaDB provider: the comparison " + kind + " is not supported.");
            }
        }

        private string IsNull(DbIsNullExpression isNull)
        {
            var value = Value(isNull.Argument);
            if (value is ScalarShape scalar)
            {
                return "(" + scalar.Sql + " IS NULL)";
            }
            // A row (e.g. an entity from the optional side of an outer join) is null when all its columns are.
            var leaves = SelectStatement.Leaves(value);
            return "(" + string.Join(" AND ", leaves.Select(l => l.Value.Sql + " IS NULL")) + ")";
        }

        private string Arithmetic(DbArithmeticExpression arithmetic)
        {
            var arguments = arithmetic.Arguments.Select(Scalar).ToList();
            switch (arithmetic.ExpressionKind)
            {
                case DbExpressionKind.UnaryMinus:
                    return "(- " + arguments[0] + ")";
                case DbExpressionKind.Plus:
                    return "(" + arguments[0] + " + " + arguments[1] + ")";
                case DbExpressionKind.Minus:
                    return "(" + arguments[0] + " - " + arguments[1] + ")";
                case DbExpressionKind.Multiply:
                    return "(" + arguments[0] + " * " + arguments[1] + ")";
                case DbExpressionKind.Divide:
                    // '/' always gives a fraction in MariaDB; C# integer division truncates like DIV.
                    var divide = IsInteger(arithmetic.ResultType) ? " DIV " : " / ";
                    return "(" + arguments[0] + divide + arguments[1] + ")";
                case DbExpressionKind.Modulo:
                    return "(" + arguments[0] + " % " + arguments[1] + ")";
                default:
                    throw new NotSupportedException("MariaDB provider: the arithmetic " + arithmetic.ExpressionKind + " is not supported.");
            }
        }

        private string Case(DbCaseExpression caseExpression)
        {
            var sql = "CASE";
            for (var i = 0; i < caseExpression.When.Count; i++)
            {
                sql += " WHEN " + Scalar(caseExpression.When[i]) + " THEN " + Scalar(caseExpression.Then[i]);
            }
            return sql + " ELSE " + Scalar(caseExpression.Else) + " END";
        }

        private string Cast(DbCastExpression cast)
        {
            var argument = Scalar(cast.Argument);
            var target = Kind(cast.ResultType);
            var source = Kind(cast.Argument.ResultType);
            if (target == null)
            {
                throw new NotSupportedException("MariaDB provider: casts to " + cast.ResultType.EdmType.Name + " are not supported.");
            }
            if (target == source && target != PrimitiveTypeKind.Decimal)
            {
                return argument;
            }
            var fractional = source == PrimitiveTypeKind.Decimal || source == PrimitiveTypeKind.Double || source == PrimitiveTypeKind.Single;
            switch (target.Value)
            {
                case PrimitiveTypeKind.Boolean:
                    return "(" + argument + " <> 0)";
                case PrimitiveTypeKind.Byte:
                    // CAST rounds fractions; C# truncates them.
                    return "CAST(" + (fractional ? "TRUNCATE(" + argument + ", 0)" : argument) + " AS UNSIGNED)";
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return "CAST(" + (fractional ? "TRUNCATE(" + argument + ", 0)" : argument) + " AS SIGNED)";
                case PrimitiveTypeKind.Decimal:
                    var precision = FacetValue(cast.ResultType, "Precision") ?? 38;
                    var scale = FacetValue(cast.ResultType, "Scale") ?? Math.Min(10, precision);
                    return "CAST(" + argument + " AS DECIMAL(" + precision.ToString(CultureInfo.InvariantCulture) + ", "
                        + scale.ToString(CultureInfo.InvariantCulture) + "))";
                case PrimitiveTypeKind.Double:
                    return "CAST(" + argument + " AS DOUBLE)";
                case PrimitiveTypeKind.Single:
                    return "CAST(" + argument + " AS FLOAT)";
                case PrimitiveTypeKind.String:
                    return "CAST(" + argument + " AS CHAR)";
                case PrimitiveTypeKind.Guid:
                    return "CAST(" + argument + " AS CHAR(36))";
                case PrimitiveTypeKind.DateTime:
                    return "CAST(" + argument + " AS DATETIME(6))";
                case PrimitiveTypeKind.Time:
                    return "CAST(" + argument + " AS TIME(6))";
                case PrimitiveTypeKind.Binary:
                    return "CAST(" + argument + " AS BINARY)";
                default:
                    throw new NotSupportedException("MariaDB provider: casts to " + target.Value + " are not supported.");
            }
        }

        // ---------------------------------------------------------------- types

        internal static PrimitiveTypeKind? Kind(TypeUsage type)
        {
            switch (type.EdmType)
            {
                case PrimitiveType primitive:
                    return primitive.PrimitiveTypeKind;
                case EnumType enumType:
                    return enumType.UnderlyingType.PrimitiveTypeKind;
                default:
                    return null;
            }
        }

        private static bool IsInteger(TypeUsage type)
        {
            switch (Kind(type))
            {
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return true;
                default:
                    return false;
            }
        }

        private static int? FacetValue(TypeUsage type, string facetName)
        {
            if (type.Facets.TryGetValue(facetName, false, out var facet) && facet.Value is byte value)
            {
                return value;
            }
            return null;
        }
    }
}
