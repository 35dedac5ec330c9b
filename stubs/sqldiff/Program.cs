// Stands in for SQLite's sqldiff command-line tool, as Setup runs it (utils\sqldiff.exe):
//   sqldiff A B
// prints the SQL that turns A's contents into B's, one statement a line. A table of B that A lacks,
// or holds with another schema, gets DROP TABLE (when in A) and CREATE TABLE, then an INSERT for
// each of B's rows; a table with the same schema gets DELETE, INSERT and UPDATE for the rows that
// differ, matched by primary key (rowid without one); a table only in A is dropped. Values are
// written by SQLite's quote().
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace SQLiteTools
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                if (args.Length != 2)
                    throw new ArgumentException("usage: sqldiff A B");
                using (var a = Open(args[0]))
                using (var b = Open(args[1]))
                {
                    var schemaA = Tables(a);
                    var schemaB = Tables(b);
                    foreach (var table in schemaA.Keys.Where(t => !schemaB.ContainsKey(t)))
                        Console.WriteLine("DROP TABLE " + Name(table) + ";");
                    foreach (var table in schemaB)
                    {
                        if (schemaA.TryGetValue(table.Key, out string sqlA) && sqlA == table.Value)
                            Diff(a, b, table.Key);
                        else
                        {
                            if (sqlA != null)
                                Console.WriteLine("DROP TABLE " + Name(table.Key) + ";");
                            // on one line, as Setup strips it (SQLite keeps the statement as "CREATE TABLE ...")
                            Console.WriteLine(string.Join(" ", table.Value.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)) + ";");
                            var columns = Columns(b, table.Key);
                            foreach (var row in Rows(b, table.Key, columns).Values)
                                Insert(table.Key, columns, row);
                        }
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + e.Message);
                return 1;
            }
        }

        private static SQLiteConnection Open(string file)
        {
            if (!System.IO.File.Exists(file))
                throw new ArgumentException("no such database: " + file);
            var db = new SQLiteConnection("Data Source=" + file + ";Version=3;Read Only=True;");
            db.Open();
            return db;
        }

        private static string Name(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

        // table name -> its CREATE statement
        private static Dictionary<string, string> Tables(SQLiteConnection db)
        {
            var tables = new Dictionary<string, string>();
            using (var reader = new SQLiteCommand("select name, sql from sqlite_master where type = 'table' and name not like 'sqlite_%' order by name", db).ExecuteReader())
                while (reader.Read())
                    tables[reader.GetString(0)] = reader.GetString(1);
            return tables;
        }

        // The columns, primary key first; without a primary key, rowid stands first
        private static List<(string Name, bool Key)> Columns(SQLiteConnection db, string table)
        {
            var columns = new List<(string Name, bool Key, int Order)>();
            using (var reader = new SQLiteCommand("pragma table_info(" + Name(table) + ")", db).ExecuteReader())
                while (reader.Read())
                    columns.Add((reader.GetString(1), Convert.ToInt32(reader.GetValue(5)) > 0, Convert.ToInt32(reader.GetValue(5))));
            var result = columns.Where(c => c.Key).OrderBy(c => c.Order).Concat(columns.Where(c => !c.Key)).Select(c => (c.Name, c.Key)).ToList();
            if (!result.Any(c => c.Key))
                result.Insert(0, ("rowid", true));
            return result;
        }

        // key (the quoted key values) -> the quoted values of the row
        private static Dictionary<string, string[]> Rows(SQLiteConnection db, string table, List<(string Name, bool Key)> columns)
        {
            var rows = new Dictionary<string, string[]>();
            var select = "select " + string.Join(", ", columns.Select(c => "quote(" + Name(c.Name) + ")")) + " from " + Name(table);
            using (var reader = new SQLiteCommand(select, db).ExecuteReader())
                while (reader.Read())
                {
                    var values = Enumerable.Range(0, columns.Count).Select(i => reader.GetValue(i).ToString()).ToArray();
                    rows[Key(columns, values)] = values;
                }
            return rows;
        }

        private static string Key(List<(string Name, bool Key)> columns, string[] values) =>
            string.Join(",", values.Where((v, i) => columns[i].Key));

        private static string Where(List<(string Name, bool Key)> columns, string[] values) =>
            string.Join(" AND ", columns.Select((c, i) => (c, i)).Where(x => x.c.Key).Select(x => Name(x.c.Name) + "=" + values[x.i]));

        private static void Insert(string table, List<(string Name, bool Key)> columns, string[] values)
        {
            Console.WriteLine("INSERT INTO " + Name(table) + "(" + string.Join(",", columns.Select(c => Name(c.Name))) + ") VALUES(" + string.Join(",", values) + ");");
        }

        private static void Diff(SQLiteConnection a, SQLiteConnection b, string table)
        {
            var columns = Columns(b, table);
            var rowsA = Rows(a, table, columns);
            var rowsB = Rows(b, table, columns);
            foreach (var row in rowsA.Where(r => !rowsB.ContainsKey(r.Key)))
                Console.WriteLine("DELETE FROM " + Name(table) + " WHERE " + Where(columns, row.Value) + ";");
            foreach (var row in rowsB)
            {
                if (!rowsA.TryGetValue(row.Key, out string[] old))
                    Insert(table, columns, row.Value);
                else if (!old.SequenceEqual(row.Value))
                    Console.WriteLine("UPDATE " + Name(table) + " SET " + string.Join(", ", columns.Select((c, i) => (c, i)).Where(x => old[x.i] != row.Value[x.i]).Select(x => Name(x.c.Name) + "=" + row.Value[x.i])) + " WHERE " + Where(columns, row.Value) + ";");
            }
        }
    }
}
