/*
 * Gives the data layer one SQL Server connection holding one ReadCommitted transaction, begun as
 * soon as the object is constructed. Every nonQuery, nonQueryScalar and query call runs through a
 * single shared SqlCommand bound to that transaction. Their changes are therefore kept only if
 * commit() succeeds. After commit() or rollback() the transaction is finished, and the owner must
 * call close() then open() to get a new one, as BupServices.save does.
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
    public class TransactionSqlConnectionDB : ISqlConnectionDB
    {
        private string connectionString;
        private SqlConnection connection;
        private SqlTransaction transaction;
        private SqlCommand command;

        public TransactionSqlConnectionDB()
        {
            connectionString = getString();
            open();
        }

        public void open()
        {
            if(connection == null)
            {
                connection = new SqlConnection(connectionString);
                connection.Open();
                transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                command = new SqlCommand();
                // A timeout of 0 means no time limit. query does not override it, unlike the
                // 300-second read timeout in the other connection classes.
                command.CommandTimeout = 0;
                command.Connection = connection;
                command.Transaction = transaction;
            }
        }

        public void close()
        {
            try
            {
                // The connection is closed only when it is open; a null or already closed
                // connection is left as it is.
                if(connection != null && connection.State == ConnectionState.Open)
                {
                    // Closing a SqlConnection rolls back any transaction still pending on it, so
                    // uncommitted work is lost here.
                    connection.Close();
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
            // Parameters are cleared only when a new non-empty list arrives; otherwise the
            // previous call's parameters stay on the shared command.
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
            // SCOPE_IDENTITY() returns the identity produced by an insert in this batch, so the
            // returned value is that id rather than an affected-row count.
            sql += ";SELECT SCOPE_IDENTITY()";          
            command.CommandText = sql;      
            if (parameters != null && parameters.Count > 0)
            {               
                command.Parameters.Clear();
                command.Parameters.AddRange(parameters.ToArray());
            }
            object objAffectedRows = command.ExecuteScalar();             
            if (objAffectedRows != null)
            {                   
                // Example: an id of 57 comes back as decimal 57, whose text "57" parses to 57.
                // When no identity was generated the result is DBNull, whose text is empty, so
                // TryParse fails and 0 is returned. An id above int.MaxValue also gives 0.
                int.TryParse(objAffectedRows.ToString(), out affectedRows);
            }      
            return affectedRows;
        }

        public void query(string sql, Action<IDataReader> read, List<IDataParameter> parameters = null)
        {
            command.CommandText = sql;    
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
                transaction.Commit();
                isCommitted = true;
            }catch(Exception ex)
            {
                // A failed commit is followed by a rollback attempt whose own failure is only
                // logged, so the method returns false rather than throwing.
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
