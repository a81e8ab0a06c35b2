// Stand-in for Microsoft SQL Server, which this machine can't run: an ADO.NET provider
// (invariant name "SqlServerStandIn") over Debian's SQLite through Mono.Data.Sqlite, on a file
// database. Each command is adapted from the T-SQL the classes send by SqlTranslator.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Connections hold one SQLite connection that their commands share, and every execute path
    /// sends the command text through SqlTranslator before it runs.
    /// </summary>
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection() { return new StandInConnection(); }
        public override DbCommand CreateCommand() { return new StandInCommand(); }
        public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
    }

    public sealed class StandInDataAdapter : DbDataAdapter
    {
    }

    public sealed class StandInConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public override string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set { Inner.ConnectionString = value; }
        }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        protected override DbProviderFactory DbProviderFactory { get { return StandInFactory.Instance; } }

        public override void Open()
        {
            Inner.Open();
            // the stand-in's own tables: stored procedures and functions, and those of the application server stand-in
            using (SqliteCommand v_cmd = Inner.CreateCommand())
            {
                v_cmd.CommandText = "create table if not exists StandIn_Procedure (name varchar(128) primary key, kind varchar(1), params text, body text);" + BaseClient.CallCommonService.StandInTables;
                v_cmd.ExecuteNonQuery();
            }
        }
        public override void Close() { Inner.Close(); }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        /// <summary>
        /// The isolation level is ignored here, unlike SqlConnection, which starts the transaction
        /// at the requested level.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(); }
        protected override DbCommand CreateDbCommand() { return new StandInCommand { Connection = this }; }
        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private StandInConnection _connection;

        public override string CommandText { get; set; }
        /// <summary>
        /// Stored, 0 by default, and never applied to the SQLite command, unlike SqlCommand, which
        /// defaults to 30 seconds and enforces it.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (StandInConnection)value; _inner.Connection = _connection == null ? null : _connection.Inner; }
        }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
        protected override DbTransaction DbTransaction
        {
            get { return _inner.Transaction; }
            set { _inner.Transaction = (SqliteTransaction)value; }
        }

        private SqliteCommand Prepared()
        {
            _inner.CommandText = SqlTranslator.Translate(CommandText, _connection.Inner);
            return _inner;
        }

        public override void Cancel() { _inner.Cancel(); }
        public override int ExecuteNonQuery()
        {
            int v_count = 0;
            using (SqliteDataReader v_reader = Prepared().ExecuteReader())
            {
                do
                {
                    while (v_reader.Read()) { }
                } while (v_reader.NextResult());
                v_count = v_reader.RecordsAffected;
            }
            return v_count;
        }
        public override object ExecuteScalar() { return Prepared().ExecuteScalar(); }
        /// <summary>
        /// Does nothing, unlike SqlCommand, which prepares the statement on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return Prepared().ExecuteReader(behavior); }
    }
}
