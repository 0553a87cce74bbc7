// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// The pieces the SQL generator builds a SELECT from.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MySql.Data.EntityFramework.SqlGen
{
    /// <summary>
    /// What a value of the command tree is in SQL: one SQL expression (a scalar),
    /// or a row / entity whose members are shapes themselves.
    /// </summary>
    internal abstract class Shape
    {
    }

    internal sealed class ScalarShape : Shape
    {
        public ScalarShape(string sql, bool isColumn)
        {
            Sql = sql;
            IsColumn = isColumn;
        }

        public string Sql { get; }

        /// <summary>True for a plain column reference (it becomes NULL when its table is null-extended by an outer join).</summary>
        public bool IsColumn { get; }
    }

    internal sealed class RowShape : Shape
    {
        public RowShape(IEnumerable<KeyValuePair<string, Shape>> members)
        {
            Members = members.ToList();
        }

        public List<KeyValuePair<string, Shape>> Members { get; }

        public Shape Member(string name)
        {
            foreach (var member in Members)
            {
                if (member.Key == name)
                {
                    return member.Value;
                }
            }
            throw new InvalidOperationException("MariaDB provider: no member '" + name + "' in the row.");
        }
    }

    /// <summary>A leaf of a shape with the name of the member that holds it.</summary>
    internal sealed class ShapeLeaf
    {
        public ShapeLeaf(string name, ScalarShape value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public ScalarShape Value { get; }
    }

    /// <summary>
    /// A SELECT under construction. Its element is the shape of one row, written in terms of the
    /// tables of the FROM clause; the select list is produced only when the statement is turned into text.
    /// </summary>
    internal sealed class SelectStatement
    {
        /// <summary>FROM clause text, or null for a SELECT without tables.</summary>
        public string From { get; set; }

        /// <summary>True when From is one table or derived table (no joins).</summary>
        public bool FromIsSingle { get; set; }

        public List<string> Where { get; } = new List<string>();

        public bool IsGrouped { get; set; }

        public List<string> GroupBy { get; } = new List<string>();

        public List<string> OrderBy { get; set; }

        public string Limit { get; set; }

        public string Offset { get; set; }

        public bool Distinct { get; set; }

        public Shape Element { get; set; }

        /// <summary>
        /// A column that is never NULL in a row of this statement (e.g. a key column), or null if none is known.
        /// It tells whether the statement's row exists when the statement is the optional side of an outer join.
        /// </summary>
        public string RowMarker { get; set; }

        /// <summary>True when WHERE conditions, joins and projections can still be added without a derived table.</summary>
        public bool IsPlain
        {
            get { return !Distinct && !IsGrouped && Limit == null && Offset == null; }
        }

        public static List<ShapeLeaf> Leaves(Shape shape)
        {
            var leaves = new List<ShapeLeaf>();
            AddLeaves(shape, "C", leaves);
            return leaves;
        }

        private static void AddLeaves(Shape shape, string name, List<ShapeLeaf> leaves)
        {
            if (shape is ScalarShape scalar)
            {
                leaves.Add(new ShapeLeaf(name, scalar));
                return;
            }
            foreach (var member in ((RowShape)shape).Members)
            {
                AddLeaves(member.Value, member.Key, leaves);
            }
        }

        /// <summary>Gives every leaf a distinct column alias (MariaDB compares column names case-insensitively).</summary>
        public static List<string> ColumnAliases(List<ShapeLeaf> leaves)
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var aliases = new List<string>();
            foreach (var leaf in leaves)
            {
                var name = leaf.Name.Length > 50 ? leaf.Name.Substring(0, 50) : leaf.Name;
                var alias = name;
                for (var i = 1; !used.Add(alias); i++)
                {
                    alias = name + "_" + i;
                }
                aliases.Add(alias);
            }
            return aliases;
        }

        /// <summary>
        /// The statement as SQL text. ORDER BY is kept only at the top level or when a LIMIT/OFFSET
        /// depends on it (MariaDB ignores it elsewhere). selectList replaces the element's columns.
        /// </summary>
        public string ToSql(bool keepOrderBy, List<string> columnAliases = null, string selectList = null)
        {
            var sb = new StringBuilder("SELECT ");
            if (Distinct)
            {
                sb.Append("DISTINCT ");
            }
            if (selectList != null)
            {
                sb.Append(selectList);
            }
            else
            {
                var leaves = Leaves(Element);
                var aliases = columnAliases ?? ColumnAliases(leaves);
                if (leaves.Count == 0)
                {
                    sb.Append("1 AS `C`");
                }
                for (var i = 0; i < leaves.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(leaves[i].Value.Sql).Append(" AS ").Append(SqlText.Quote(aliases[i]));
                }
            }
            AppendClauses(sb, keepOrderBy);
            return sb.ToString();
        }

        private void AppendClauses(StringBuilder sb, bool keepOrderBy)
        {
            if (From != null)
            {
                sb.Append("\nFROM ").Append(From);
            }
            else if (Where.Count > 0)
            {
                sb.Append("\nFROM DUAL");
            }
            if (Where.Count > 0)
            {
                sb.Append("\nWHERE ").Append(string.Join(" AND ", Where));
            }
            if (GroupBy.Count > 0)
            {
                sb.Append("\nGROUP BY ").Append(string.Join(", ", GroupBy));
            }
            var paged = Limit != null || Offset != null;
            if (OrderBy != null && OrderBy.Count > 0 && (keepOrderBy || paged))
            {
                sb.Append("\nORDER BY ").Append(string.Join(", ", OrderBy));
            }
            if (paged)
            {
                // MariaDB accepts OFFSET only after a LIMIT.
                sb.Append("\nLIMIT ").Append(Limit ?? "18446744073709551615");
                if (Offset != null)
                {
                    sb.Append(" OFFSET ").Append(Offset);
                }
            }
        }
    }
}
