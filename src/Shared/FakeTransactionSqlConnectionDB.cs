/*
 * Runs SQL Server commands on one connection and one ReadCommitted transaction, both opened by the
 * constructor, with the same members as TransactionSqlConnectionDB. commit rolls the transaction
 * back, so no work done through this class persists, while callers still receive a successful
 * result. All commands reuse a single SqlCommand bound to the current transaction, so calls must
 * come after open() and before close().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using Model.Entities;
using Model.Abstract;
using Model.Concrete;

namespace Model.Shared
{
    public class FakeTransactionSqlConnectionDB : ISqlConnectionDB
    {
        private string connectionString;
        private SqlConnection connection;
        private SqlTransaction transaction;
        private SqlCommand command;

        public FakeTransactionSqlConnectionDB()
        {
            // The connection string is read only once, so configuration changes made later are not
            // seen by this instance.
            connectionString = getString();
            open();
        }

        public void open()
        {
            // A second open() while a connection exists does nothing. A new connection and
            // transaction start only after close() has nulled the old one.
            if(connection == null)
            {
                connection = new SqlConnection(connectionString);
                connection.Open();
                transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                command = new SqlCommand();
                command.Connection = connection;
                command.Transaction = transaction;
            }
        }

        public void close()
        {
            try
            {
                if(connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                    // Nulling the connection and command is what lets the next open() begin again;
                    // the transaction field keeps the old object until then.
                    connection = null;
                    command = null;
                }
            }catch(Exception ex)
            {
                Console.WriteLine(string.Format("Error al cerrar conexion: {0}", ex));
                throw new Exception(string.Format("Error al cerrar conexion: {0}", ex));
            }
        }

        public int nonQuery(string sql, List<IDataParameter> parameters = null)
        {
            int affectedRows = 0;
            command.CommandText = sql;
            // Parameters are replaced only when a non-empty list is passed. With null or an empty
            // list, the parameters left from the previous call stay on the shared command.
            if(parameters != null && parameters.Count > 0)
            {
                command.Parameters.Clear();
                command.Parameters.AddRange(parameters.ToArray());
            }
            affectedRows = command.ExecuteNonQuery();
            return affectedRows;
        }

        public int nonQueryScalar(string sql, List<IDataParameter> parameters = null)
        {
            int affectedRows = 0;
            command.CommandText = sql;
            if (parameters != null && parameters.Count > 0)
            {
                command.Parameters.Clear();
                command.Parameters.AddRange(parameters.ToArray());
            }

            // The first column of the first row must be a boxed int. A null result or any other
            // type makes the cast throw. No identity query is appended here.
            affectedRows = (int)command.ExecuteScalar();
            return affectedRows;
        }

        public void query(string sql, Action<IDataReader> read, List<IDataParameter> parameters = null)
        {
            command.CommandText = sql;
            // The timeout is 300 seconds, and since the command is shared, it also applies to
            // later nonQuery and nonQueryScalar calls.
            command.CommandTimeout = 300;
            if (parameters != null && parameters.Count > 0)
            {
                command.Parameters.Clear();
                command.Parameters.AddRange(parameters.ToArray());
            }
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    read(reader);
                }
            }
        }

        public bool commit()
        {
            bool isCommitted = false;
            try
            {
                transaction.Rollback(); //en vez de realizar COMMIT , rollbacks
                isCommitted = true;
            }catch(Exception ex)
            {
                // If the rollback throws, rollback() is tried once more and its own failure is
                // only logged, so commit returns false without throwing.
                rollback();
                Console.WriteLine(string.Format("Error: {0}", ex));
            }
            return isCommitted;
        }

        public bool rollback()
        {
            bool isRollback = false;
            try
            {
                transaction.Rollback();
                isRollback = true;
            }catch(Exception ex)
            {
                Console.WriteLine(string.Format("Error al regresar la transaccion: {0}", ex));
            }
            return isRollback;
        }

        public static string getString()
        {
            // Builds a SQL Server connection string from the XML database config: Server,
            // Database, UID and Password.
            XmlDatabaseConfigRepository repository = new XmlDatabaseConfigRepository();
            DatabaseConfig databaseConfig = repository.getConfig();

            string strConn = string.Format("Server={0};Database={1};UID={2};Password={3}",
                databaseConfig.Server, databaseConfig.NameDb, databaseConfig.UserName, databaseConfig.Password);
          
            return strConn;
        }
    }
}
