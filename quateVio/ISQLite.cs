/*
 * Declares one method through which an implementing class hands callers a SQLite connection.
 */
using SQLite;

namespace quateVio
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
