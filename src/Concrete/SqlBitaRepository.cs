/*
 * Writes one row into the SAE table BITA through an ISqlConnectionDB. save builds the INSERT text
 * with queryInsert and its values with parametersInsert, then returns true when at least one row
 * was affected. Null fields are sent as empty strings.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlBitaRepository : IBitaRepository
    {
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted argument creates a new SqlConnectionDB.
        /// </summary>
        public SqlBitaRepository(ISqlConnectionDB connectionSql = null)
        {
            if(connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// There is no try/catch, so database exceptions reach the caller.
        /// </summary>
        public bool save(Bita bita)
        {
            var sql = queryInsert();
            var count = connectionSql.nonQuery(sql, parametersInsert(bita));
            var saved = count >= 1 ? true : false;
            return saved;
        }

        private string queryInsert()
        {
            var tableName = FormatTableDatabase.getTableSae("BITA");
            string sql = "";
            sql += string.Format("INSERT INTO {0}(CVE_BITA,CVE_CLIE,CVE_CAMPANIA,CVE_ACTIVIDAD,FECHAHORA,CVE_USUARIO,OBSERVACIONES,STATUS,NOM_USUARIO)", tableName);
            sql += "VALUES(@CveBita,@CveClie,@CveCampania,@CveActividad,@FechaHora,@CveUsuario,@Observaciones,@Status,@NomUsuario)";
            return sql;
        }

        private List<IDataParameter> parametersInsert(Bita bita)
        {
            var parameters = new List<IDataParameter>();
            // A null field becomes an empty string rather than DBNull.Value. The cast to object
            // lets ?? combine the field with a string.
            parameters.Add(new SqlParameter("@CveBita", (object)bita.CveBita ?? ""));
            parameters.Add(new SqlParameter("@CveClie", (object)bita.CveClie ?? ""));
            parameters.Add(new SqlParameter("@CveCampania", (object)bita.CveCampania ?? ""));
            parameters.Add(new SqlParameter("@CveActividad", (object)bita.CveActividad ?? ""));
            // FechaHora is sent as the text from toFormatSAE, and ?? applies to that text.
            parameters.Add(new SqlParameter("@FechaHora", (object)bita.FechaHora.toFormatSAE() ?? ""));
            parameters.Add(new SqlParameter("@CveUsuario", (object)bita.CveUsuario ?? ""));
            parameters.Add(new SqlParameter("@Observaciones", (object)bita.Observaciones ?? ""));
            parameters.Add(new SqlParameter("@Status", (object)bita.Status ?? ""));
            parameters.Add(new SqlParameter("@NomUsuario", (object)bita.NomUsuario ?? ""));
            return parameters;
        }
    }
}
