// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// INSERT / UPDATE / DELETE statements for EF6 modification command trees.
//
// Store-generated values (the Returning clause) are read back by a SELECT in the same command:
//   INSERT ...; SELECT <columns> FROM t WHERE ROW_COUNT() > 0 AND <key> = LAST_INSERT_ID();
// EF counts the rows of that SELECT as the rows affected; without Returning it uses ExecuteNonQuery,
// which reports the rows found (MySql.Data's default), so an UPDATE that changes nothing still counts 1.

using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework.SqlGen
{
    internal static class DmlSqlGenerator
    {
        public static string Generate(DbModificationCommandTree tree, out List<MySqlParameter> parameters)
        {
            var generator = new SqlGenerator(true);
            var set = ((DbScanExpression)tree.Target.Expression).Target;
            generator.Bind(tree.Target.VariableName, TargetShape(set));
            string sql;
            switch (tree)
            {
                case DbInsertCommandTree insert:
                    sql = Insert(generator, insert, set);
                    break;
                case DbUpdateCommandTree update:
                    sql = Update(generator, update, set);
                    break;
                case DbDeleteCommandTree delete:
                    sql = "DELETE FROM " + Table(set) + "\nWHERE " + generator.Scalar(delete.Predicate);
                    break;
                default:
                    throw new NotSupportedException("MariaDB provider: the command tree " + tree.GetType().Name + " is not supported.");
            }
            parameters = generator.Parameters;
            return sql;
        }

        private static string Insert(SqlGenerator generator, DbInsertCommandTree tree, EntitySetBase set)
        {
            var values = SetValues(generator, tree.SetClauses);
            var sql = new StringBuilder("INSERT INTO ").Append(Table(set)).Append(" (")
                .Append(string.Join(", ", values.Keys.Select(SqlText.Quote)))
                .Append(")\nVALUES (")
                .Append(string.Join(", ", values.Values))
                .Append(")");
            if (tree.Returning != null)
            {
                var keys = new List<string>();
                foreach (var key in set.ElementType.KeyMembers)
                {
                    if (values.TryGetValue(key.Name, out var value))
                    {
                        keys.Add(SqlText.Quote(key.Name) + " = " + value);
                    }
                    else if (key is EdmProperty property && property.StoreGeneratedPattern == StoreGeneratedPattern.Identity)
                    {
                        keys.Add(SqlText.Quote(key.Name) + " = LAST_INSERT_ID()");
                    }
                    else
                    {
                        throw new NotSupportedException(
                            "MariaDB provider: key column '" + key.Name + "' of " + Table(set)
                            + " is neither inserted nor AUTO_INCREMENT, so the inserted row cannot be read back.");
                    }
                }
                AppendReturning(sql, generator, tree.Returning, set, keys);
            }
            return sql.ToString();
        }

        private static string Update(SqlGenerator generator, DbUpdateCommandTree tree, EntitySetBase set)
        {
            var values = SetValues(generator, tree.SetClauses);
            var assignments = values.Select(v => SqlText.Quote(v.Key) + " = " + v.Value).ToList();
            if (assignments.Count == 0)
            {
                // EF sends an update without values to check a concurrency token; it still has to find the row.
                var key = SqlText.Quote(set.ElementType.KeyMembers[0].Name);
                assignments.Add(key + " = " + key);
            }
            var sql = new StringBuilder("UPDATE ").Append(Table(set))
                .Append("\nSET ").Append(string.Join(", ", assignments))
                .Append("\nWHERE ").Append(generator.Scalar(tree.Predicate));
            return sql.ToString();
        }

        private static void AppendReturning(StringBuilder sql, SqlGenerator generator, DbExpression returning, EntitySetBase set, List<string> keys)
        {
            var row = (RowShape)generator.Value(returning);
            var columns = row.Members.Select(m => ((ScalarShape)m.Value).Sql + " AS " + SqlText.Quote(m.Key));
            sql.Append(";\nSELECT ").Append(string.Join(", ", columns))
                .Append("\nFROM ").Append(Table(set))
                .Append("\nWHERE ROW_COUNT() > 0 AND ").Append(string.Join(" AND ", keys));
        }

        /// <summary>Column name to value SQL, in the order of the set clauses.</summary>
        private static Dictionary<string, string> SetValues(SqlGenerator generator, IList<DbModificationClause> clauses)
        {
            var values = new Dictionary<string, string>();
            foreach (DbSetClause clause in clauses)
            {
                var column = ((DbPropertyExpression)clause.Property).Property.Name;
                values.Add(column, generator.Scalar(clause.Value));
            }
            return values;
        }

        private static Shape TargetShape(EntitySetBase set)
        {
            return new RowShape(set.ElementType.Members.OfType<EdmProperty>()
                .Select(p => new KeyValuePair<string, Shape>(p.Name, new ScalarShape(SqlText.Quote(p.Name), true))));
        }

        private static string Table(EntitySetBase set)
        {
            return SqlText.Quote(set.Table ?? set.Name);
        }
    }
}
