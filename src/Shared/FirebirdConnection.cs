/*
 * Runs Firebird queries and commands against the database described by the COI configuration. Each
 * call opens a fresh FbConnection and FbCommand and disposes both before returning. No transaction
 * is held between calls, so commit, rollback, open and close only print a message, and commit and
 * rollback still report true to ISqlConnectionDB callers. The connection string is built once in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using Model.Concrete;
using Model.Abstract;
using Model.Entities;
using System.Data.Common;

namespace Model.Shared
{
    public class FirebirdConnection : ISqlConnectionDB
    {
        string connectionString;

        public FirebirdConnection()
        {
            connectionString = getString();
        }

        public void query(string sql, Action<IDataReader> read, List<IDataParameter> parameters = null)
        {
            using (FbConnection cn = new FbConnection(connectionString))
            {
                cn.Open();
                using (FbCommand cmd = new FbCommand(sql, cn))
                {
                    // Reads get 300 seconds, while nonQuery and nonQueryScalar keep the provider's
                    // default timeout.
                    cmd.CommandTimeout = 300;
                    if (parameters != null && parameters.Count > 0)
                        cmd.Parameters.AddRange(parameters.ToArray());
                    using (FbDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            read(reader);
                        }
                    }
                }
            }
        }

        public int nonQuery(string sql, List<IDataParameter> parameters = null)
        {
            int affectedRows = 0;
            using (FbConnection cn = new FbConnection(connectionString))
            {
                cn.Open();
                using (FbCommand cmd = new FbCommand(sql, cn))
                {
                    if (parameters != null && parameters.Count > 0)
                    {
                        cmd.Parameters.AddRange(parameters.ToArray());
                    }
                    
                    // ExecuteNonQuery already returns an int: the affected-row count reported by
                    // the provider.
                    affectedRows = (int)cmd.ExecuteNonQuery();
                }
            }
            return affectedRows;
        }

        public int nonQueryScalar(string sql, List<IDataParameter> parameters = null)
        {
            int affectedRows = 0;
            using (FbConnection cn = new FbConnection(connectionString))
            {
                cn.Open();
                using (FbCommand cmd = new FbCommand(sql, cn))
                {
                    if (parameters != null && parameters.Count > 0)
                    {
                        cmd.Parameters.AddRange(parameters.ToArray());
                    }

                    // The scalar must be a boxed int. A null result or another numeric type throws
                    // on the cast.
                    affectedRows = (int)cmd.ExecuteScalar();
                }
            }
            return affectedRows;
        }

        public bool commit()
        {
            Console.WriteLine("No deberia ejecutarse nunca.");
            return true;
        }

        public bool rollback()
        {
            Console.WriteLine("No deberia ejecutarse nunca.");
            return true;
        }

        public void open()
        {
            Console.WriteLine("No deberia ejecutarse nunca.");
        }

        public void close()
        {
            Console.WriteLine("No deberia ejecutarse nunca.");
        }

        public static string getString()
        {
            // Reads the COI section from the SQL configuration repository, so building this
            // connection first needs that other store to be reachable.
            SqlConfiguracionRepository repository = new SqlConfiguracionRepository();
            Configuracion objetoConfiguracionCOI = repository.getConfiguracion();
            DatabaseConfigCOI configuracionCOI = objetoConfiguracionCOI.COI;

            string rutaAlternaCOI = configuracionCOI.RUTA_COI;
            string uidCOI = configuracionCOI.UID_COI;
            string pwdCOI = configuracionCOI.PWD_COI;
            string empresaCOI = configuracionCOI.EMPRESA_COI;

            // UID_COI and PWD_COI become the user and password, and RUTA_COI is used as the
            // database path on port 3050.
            string strConn = string.Format("ServerType=0;User={0};Password={1};database={2};port=3050",
                uidCOI, pwdCOI, rutaAlternaCOI);                       

            return strConn;
        }
    }
}
