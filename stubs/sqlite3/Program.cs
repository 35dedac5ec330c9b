// Stands in for SQLite's sqlite3 command-line shell, as Setup runs it (utils\sqlite3.exe):
//   sqlite3 DB ".read FILE"
// runs the statements of FILE on DB through System.Data.SQLite and exits 0; on an error it prints
// the error and exits 1.
using System;
using System.Data.SQLite;
using System.IO;

namespace SQLiteTools
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                if (args.Length != 2 || !args[1].StartsWith(".read "))
                    throw new ArgumentException("usage: sqlite3 DB \".read FILE\"");
                string script = File.ReadAllText(args[1].Substring(".read ".Length).Trim());
                using (var db = new SQLiteConnection("Data Source=" + args[0] + ";Version=3;"))
                {
                    db.Open();
                    using (var command = new SQLiteCommand(script, db))
                        command.ExecuteNonQuery();
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + e.Message);
                return 1;
            }
        }
    }
}
