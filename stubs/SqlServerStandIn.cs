// Stand-in for SQL Server: an ADO.NET provider over SQLite (Mono.Data.Sqlite) that takes the T-SQL LINQ to SQL writes.
// SQLite takes [name] quoting and @p0 parameters as they are; two forms are rewritten: SELECT TOP (n) ... and
// the SELECT CONVERT(Int,SCOPE_IDENTITY()) that follows an INSERT.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqliteFactory : DbProviderFactory
    {
        public static readonly SqliteFactory Instance = new SqliteFactory();

        public override DbConnection CreateConnection()
        {
            return new Connection();
        }
    }

    public class Connection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public override string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        // LINQ to SQL picks its dialect from this: SQL Server 2008.
        public override string ServerVersion { get { return "10.00.1600"; } }
        public override ConnectionState State { get { return Inner.State; } }

        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new Transaction(this, Inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand()
        {
            return new Command { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class Transaction : DbTransaction
    {
        internal readonly SqliteTransaction Inner;
        readonly Connection connection;

        public Transaction(Connection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection { get { return connection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        public override void Commit() { Inner.Commit(); }
        public override void Rollback() { Inner.Rollback(); }
    }

    public class Command : DbCommand
    {
        static readonly Regex Top = new Regex(@"^SELECT TOP \((\d+)\) ");
        static readonly Regex Identity = new Regex(@"\s*SELECT CONVERT\(Int,SCOPE_IDENTITY\(\)\) AS \[value\]");
        readonly SqliteCommand inner = new SqliteCommand();
        Connection connection;
        Transaction transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (Connection)value; inner.Connection = connection == null ? null : connection.Inner; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (Transaction)value; inner.Transaction = transaction == null ? null : transaction.Inner; }
        }

        public override void Cancel() { inner.Cancel(); }
        /// <summary>
        /// Prepare does nothing here, whereas SqlCommand.Prepare creates a prepared version of the
        /// command on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }
        public override int ExecuteNonQuery() { return Rewritten().ExecuteNonQuery(); }
        public override object ExecuteScalar() { return Rewritten().ExecuteScalar(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return Rewritten().ExecuteReader(behavior); }

        SqliteCommand Rewritten()
        {
            string sql = Identity.Replace(CommandText, ";SELECT last_insert_rowid()");
            Match top = Top.Match(sql);
            // Only a TOP (n) at the very start of the text becomes LIMIT n, e.g. SELECT TOP (1)
            // [t0].[Uid] FROM [users] AS [t0] turns into SELECT [t0].[Uid] FROM [users] AS [t0]
            // LIMIT 1; a TOP inside a subquery reaches SQLite unchanged, where SQL Server would
            // accept it.
            inner.CommandText = top.Success ? "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value : sql;
            return inner;
        }
    }
}
