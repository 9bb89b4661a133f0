/*
 * Lists the operations allowed for one third-party type. It joins OPER_TERCEROS with
 * OPER_X_TIPO_TERCERO and maps the TIPO and DESCR columns of each row into an OPER_TERCERO.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlOPER_TERCERORepository : IOPER_TERCERORepository
    {
        public IEnumerable<OPER_TERCERO> getOperaciones(int tipoTercero)
        {
            List<OPER_TERCERO> tipos = new List<OPER_TERCERO>();

            string query = querySelect(tipoTercero);

            // This class opens its own SqlConnectionDB on each call instead of holding an injected
            // one. It catches no exceptions, so query errors reach the caller.
            SqlConnectionDB connectionSql = new SqlConnectionDB();

            connectionSql.query(query, dataReader =>
            {
                OPER_TERCERO tipo = new OPER_TERCERO();
                tipo.TIPO = dataReader.parseToInt("TIPO", 0);
                tipo.DESCR = dataReader.parseToString("DESCR");
                tipos.Add(tipo);
            });

            return tipos;
        }

        /// <summary>
        /// tipoTercero is formatted into the SQL text rather than bound as a parameter; for
        /// example, 2 yields "... ON TIPO = OPERACION WHERE TIP_TERCERO = 2". The trailing spaces
        /// in the first two fragments keep the clauses apart.
        /// </summary>
        private string querySelect(int tipoTercero)
        {
            string tableOPER_TERCEROS = FormatTableDatabase.getTableSae("OPER_TERCEROS");
            string tableOPER_X_TIPO_TERCERO = FormatTableDatabase.getTableSae("OPER_X_TIPO_TERCERO");

            string query = "";
            query += string.Format("SELECT TIPO,DESCR FROM {0} ", tableOPER_TERCEROS);
            query += string.Format("INNER JOIN {0} ", tableOPER_X_TIPO_TERCERO);
            query += string.Format("ON TIPO = OPERACION WHERE TIP_TERCERO = {0}", tipoTercero);
            
            return query;
        }
    }
}
