// Stand-in for SQLite.Net-PCL's connection: the calls Wallet.Core makes, handed on to sqlite-net-pcl.
using System;
using System.Collections.Generic;
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public class SQLiteConnection : IDisposable
    {
        private readonly global::SQLite.SQLiteConnection _connection;

        public SQLiteConnection(ISQLitePlatform platform, string databasePath)
        {
            if (platform == null)
                throw new ArgumentNullException(nameof(platform));
            // The platform is only checked for null and is then unused, since sqlite-net-pcl opens
            // the file itself, unlike SQLite.Net-PCL.
            _connection = new global::SQLite.SQLiteConnection(databasePath);
        }

        public string DatabasePath => _connection.DatabasePath;

        public int Execute(string query, params object[] args)
        {
            return _connection.Execute(query, args);
        }

        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            return _connection.Query<T>(query, args);
        }

        public void RunInTransaction(Action action)
        {
            _connection.RunInTransaction(action);
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
