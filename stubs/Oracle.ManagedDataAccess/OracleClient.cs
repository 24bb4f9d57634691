// Stand-in of Oracle's managed ODP.NET client (Oracle.ManagedDataAccess.Client), which is not served
// for .NET Framework here. It holds only the members MIVELIX.DLL calls and hands every call on to
// Npgsql against the PostgreSQL stand-in of the MES database (stubs/mes.sql):
// - the Oracle connect descriptor becomes an Npgsql connection string, SERVICE_NAME the database;
// - a stored procedure call runs "SELECT * FROM name($1, ...)" with the Input parameters in the order
//   given (Oracle binds by position), and each Output parameter takes the result column of its name;
// - text commands, data adapters and transactions pass the SQL to PostgreSQL unchanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Clob,
        Int32,
        NVarchar2
    }

    public class OracleConnection : DbConnection
    {
        internal NpgsqlConnection Npgsql { get; }

        public OracleConnection(string connectionString)
        {
            // Every key must be present here. A missing PORT, Pooling or pool size leaves an empty
            // match that int.Parse or bool.Parse rejects, whereas ODP.NET has defaults for Pooling
            // and the pool sizes.
            string Get(string key) => Regex.Match(connectionString, key + @"\s*=\s*([^();]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = Get("HOST"),
                Port = int.Parse(Get("PORT")),
                Database = Get("SERVICE_NAME"),
                Username = Get("User Id"),
                Password = Get("Password"),
                Pooling = bool.Parse(Get("Pooling")),
                MaxPoolSize = int.Parse(Get("Max Pool Size")),
                MinPoolSize = int.Parse(Get("Min Pool Size"))
            };
            Npgsql = new NpgsqlConnection(builder.ConnectionString);
        }

        /// <summary>
        /// The getter gives the Npgsql form of the string, not the Oracle one passed in. Setting it
        /// throws, unlike ODP.NET, which accepts a new string while the connection is closed.
        /// </summary>
        public override string ConnectionString { get => Npgsql.ConnectionString; set => throw new NotSupportedException(); }
        public override string Database => Npgsql.Database;
        public override string DataSource => Npgsql.DataSource;
        public override string ServerVersion => Npgsql.ServerVersion;
        public override ConnectionState State => Npgsql.State;

        public override void Open() => Npgsql.Open();
        public override void Close() => Npgsql.Close();
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        public new OracleTransaction BeginTransaction() => new OracleTransaction(this, Npgsql.BeginTransaction());
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => BeginTransaction();

        public new OracleCommand CreateCommand() => new OracleCommand { Connection = this };
        protected override DbCommand CreateDbCommand() => CreateCommand();
    }

    public class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection connection;
        internal NpgsqlTransaction Npgsql { get; }

        internal OracleTransaction(OracleConnection connection, NpgsqlTransaction transaction)
        {
            this.connection = connection;
            Npgsql = transaction;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Npgsql.IsolationLevel;
        public override void Commit() => Npgsql.Commit();
        public override void Rollback() => Npgsql.Rollback();
    }

    public class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public new OracleConnection Connection { get; set; }
        public new OracleTransaction Transaction { get; set; }

        protected override DbConnection DbConnection { get => Connection; set => Connection = (OracleConnection)value; }
        protected override DbTransaction DbTransaction { get => Transaction; set => Transaction = (OracleTransaction)value; }
        protected override DbParameterCollection DbParameterCollection => parameters;

        public override int ExecuteNonQuery()
        {
            if (CommandType != CommandType.StoredProcedure) return ToNpgsql(CommandText).ExecuteNonQuery();

            var inputs = parameters.Items.Where(p => p.Direction == ParameterDirection.Input).ToList();
            var call = ToNpgsql(String.Format("SELECT * FROM {0}({1})", CommandText, String.Join(", ", inputs.Select((p, i) => "$" + (i + 1)))));
            foreach (var p in inputs)
            {
                call.Parameters.Add(new NpgsqlParameter
                {
                    NpgsqlDbType = p.OracleDbType == OracleDbType.Int32 ? NpgsqlDbType.Integer : NpgsqlDbType.Text,
                    Value = p.Value ?? DBNull.Value
                });
            }
            using (var reader = call.ExecuteReader())
            {
                reader.Read();
                foreach (var p in parameters.Items.Where(p => p.Direction == ParameterDirection.Output))
                {
                    object value = reader[reader.GetOrdinal(p.ParameterName)];
                    p.Value = value is string text && p.OracleDbType == OracleDbType.Clob ? new OracleClob(text) : value;
                }
            }
            return -1;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ToNpgsql(CommandText).ExecuteReader(behavior);

        private NpgsqlCommand ToNpgsql(string sql) => new NpgsqlCommand(sql, Connection.Npgsql, Transaction?.Npgsql);

        /// <summary>
        /// ExecuteScalar, Cancel and Prepare throw here, unlike ODP.NET, where ExecuteScalar
        /// returns the first column of the first row.
        /// </summary>
        public override object ExecuteScalar() => throw new NotSupportedException();
        public override void Cancel() => throw new NotSupportedException();
        public override void Prepare() => throw new NotSupportedException();
        /// <summary>
        /// DbCommand.CreateParameter throws here, while ODP.NET returns a new OracleParameter.
        /// </summary>
        protected override DbParameter CreateDbParameter() => throw new NotSupportedException();
    }

    public class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
        {
            SelectCommand = new OracleCommand { CommandText = selectCommandText, Connection = selectConnection };
        }
    }

    public class OracleParameter : DbParameter
    {
        public OracleParameter(string parameterName, OracleDbType type, ParameterDirection direction)
            : this(parameterName, type, 0, null, direction)
        {
        }

        public OracleParameter(string parameterName, OracleDbType type, object obj, ParameterDirection direction)
            : this(parameterName, type, 0, obj, direction)
        {
        }

        public OracleParameter(string parameterName, OracleDbType type, int size, object obj, ParameterDirection direction)
        {
            ParameterName = parameterName;
            OracleDbType = type;
            Size = size;
            Value = obj;
            Direction = direction;
        }

        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() => throw new NotSupportedException();
    }

    public class OracleParameterCollection : DbParameterCollection
    {
        internal List<OracleParameter> Items { get; } = new List<OracleParameter>();

        public override int Count => Items.Count;
        public override object SyncRoot => Items;
        public override int Add(object value)
        {
            Items.Add((OracleParameter)value);
            return Items.Count - 1;
        }
        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }
        public override int IndexOf(string parameterName) => Items.FindIndex(p => String.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        protected override DbParameter GetParameter(string parameterName) => Items[IndexOf(parameterName)];
        protected override DbParameter GetParameter(int index) => Items[index];
        public override IEnumerator GetEnumerator() => Items.GetEnumerator();

        /// <summary>
        /// Clear, Contains, CopyTo, Insert, IndexOf by object and the Remove methods throw here,
        /// while ODP.NET's collection supports them.
        /// </summary>
        public override void Clear() => throw new NotSupportedException();
        public override bool Contains(object value) => throw new NotSupportedException();
        public override bool Contains(string value) => throw new NotSupportedException();
        public override void CopyTo(Array array, int index) => throw new NotSupportedException();
        public override int IndexOf(object value) => throw new NotSupportedException();
        public override void Insert(int index, object value) => throw new NotSupportedException();
        public override void Remove(object value) => throw new NotSupportedException();
        public override void RemoveAt(int index) => throw new NotSupportedException();
        public override void RemoveAt(string parameterName) => throw new NotSupportedException();
        protected override void SetParameter(int index, DbParameter value) => throw new NotSupportedException();
        protected override void SetParameter(string parameterName, DbParameter value) => throw new NotSupportedException();
    }
}
