using System;
using System.IO;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(quateVio.SQLiteConnector))]
namespace quateVio
{
    public class SQLiteConnector : ISQLite
    {
        static SQLiteConnection conn;

        // One connection per database file; the folder is created if missing (GetFolderPath returns "" otherwise).
        public SQLiteConnection GetConnection()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            var path = Path.Combine(folder, "quateVio.db3");
            if (conn == null || conn.DatabasePath != path)
                conn = new SQLiteConnection(path);
            return conn;
        }
    }
}
