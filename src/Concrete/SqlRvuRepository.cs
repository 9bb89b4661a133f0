/*
 * Reads rows from MINVE, or from HistorialMinve when the warehouse filter is on, and joins item
 * details and two kinds of supplier key to them, limited by a date range and optional FiltroRvu
 * conditions. getBy sends the dates and filter to getQueryBy, which builds the SQL text, and to
 * getParametersBy, which builds the parameters. readRegistro then maps each row into a
 * RegistroRVU. Each @ placeholder and its parameter are added under the same Usa flag. The
 * connection is supplied to the constructor or created there, and it is kept for the repository's
 * lifetime.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlRvuRepository : IRvuRepository
    {
        public ISqlConnectionDB connectionSql;
        /// <summary>
        /// If the argument is null or omitted, the repository creates its own SqlConnectionDB; any
        /// other ISqlConnectionDB is used as given, so callers can supply a different connection.
        /// </summary>
        public SqlRvuRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        public IEnumerable<RegistroRVU> getBy(ConfiguracionRVU config, DateTime from, DateTime to, FiltroRvu filtro)
        {
            List<RegistroRVU> registros = new List<RegistroRVU>();
            from = MyHelpers.addTimeSpan(from, new TimeSpan(0, 0, 0));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(0, 0, 0));
            // to passes through addTimeSpan once more with 23:59:59, and the result becomes the
            // inclusive upper bound on FECHAELAB in getQueryBy.
            to = MyHelpers.addTimeSpan(to, new TimeSpan(23, 59, 59));
            
            string sql = getQueryBy(from, to, filtro);
            List<IDataParameter> parameters = getParametersBy(filtro);
            connectionSql.query(sql, (dataReader) => {
                RegistroRVU registro = new RegistroRVU();
                readRegistro(registro, dataReader);
                registros.Add(registro);
            }, parameters);
            return registros;
        }

        /// <summary>
        /// ClaveProveedor and ClaveCategoria are the aliases that getQueryBy gives to the CVE_PROV
        /// columns of its two supplier joins.
        /// </summary>
        private void readRegistro(RegistroRVU registro, IDataReader dataReader)
        {
            registro.Codigo = MyHelpers.parseToString(dataReader, "CVE_ART");
            registro.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
            registro.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
            registro.Proveedor = MyHelpers.parseToString(dataReader, "ClaveProveedor");
            registro.Familia = MyHelpers.parseToString(dataReader, "ClaveCategoria");
            registro.Cant = MyHelpers.parseToFloat(dataReader, "CANT");
            registro.Costo = MyHelpers.parseToFloat(dataReader, "COSTO");
            registro.Precio = MyHelpers.parseToFloat(dataReader, "PRECIO");
            registro.CVE_CPTO = MyHelpers.parseToInt(dataReader, "CVE_CPTO");
            registro.CLAVE_CLPV = MyHelpers.parseToString(dataReader, "CLAVE_CLPV");
        }

        /// <summary>
        /// Adds a parameter exactly when getQueryBy adds the LIKE clause that uses it. A null
        /// filter value becomes an empty string, and LIKE '' matches only values that are empty
        /// after LTRIM. For the supplier filters, IsNull also turns a missing join into '', so a
        /// null Proveedor keeps only rows with no qualifying supplier.
        /// </summary>
        private List<IDataParameter> getParametersBy(FiltroRvu filtro)
        {
            List<IDataParameter> parameters = new List<IDataParameter>();
            if (filtro.UsaProveedor)
            {
                parameters.Add(new SqlParameter("PROVEEDOR", (object)filtro.Proveedor ?? string.Empty));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                parameters.Add(new SqlParameter("CATEGORIA_PROVEEDOR", (object)filtro.CategoriaProveedor ?? string.Empty));
            }
            if (filtro.UsaLineaProducto)
            {
                parameters.Add(new SqlParameter("LINEA_PRODUCTO", (object)filtro.LineaProducto ?? string.Empty));
            }
            return parameters;
        }

        private string getQueryBy(DateTime from, DateTime to, FiltroRvu filtro)
        {
            string sql = "";
            string tablePRVPROD = FormatTableDatabase.getTableSae("PRVPROD");
            string tableInve = FormatTableDatabase.getTableSae("INVE");
            // With UsaAlmacen, rows come from the linked ERP table HistorialMinve instead of the
            // SAE MINVE table, and an ALMACEN condition is added further down.
            string tableMinve = filtro.UsaAlmacen ? FormatTableDatabase.getLinkedTableErp("HistorialMinve") : FormatTableDatabase.getTableSae("MINVE");
            sql += "SELECT M.CVE_ART,I.DESCR,I.LIN_PROD,M.NUM_MOV,PP.CVE_PROV AS ClaveProveedor,PC.CVE_PROV AS ClaveCategoria,";
            sql += "M.CVE_CPTO,M.CLAVE_CLPV,M.VEND,M.CANT,M.COSTO,M.PRECIO ";
            sql += string.Format("FROM {0} M ", tableMinve);
            // PP joins supplier rows whose upper-cased key contains neither C nor A and is not
            // empty; PC joins rows whose key contains C. COLLATE makes both sides of the CVE_ART
            // comparison use one collation. Because these are LEFT JOINs, rows without a match
            // still appear with NULL keys, and an article with several matching supplier rows
            // yields one result row per match.
            sql += string.Format("LEFT JOIN {0} PP ON PP.CVE_ART=M.CVE_ART COLLATE Modern_Spanish_CI_AS AND UPPER(PP.CVE_PROV) NOT LIKE '%C%' AND UPPER(PP.CVE_PROV) NOT LIKE '%A%' AND LEN(PP.CVE_PROV) > 0 ", tablePRVPROD);
            sql += string.Format("LEFT JOIN {0} PC ON PC.CVE_ART=M.CVE_ART COLLATE Modern_Spanish_CI_AS AND UPPER(PC.CVE_PROV) LIKE '%C%' AND len(PC.CVE_PROV) > 0 ", tablePRVPROD);
            sql += string.Format("LEFT JOIN {0} I ON I.CVE_ART=M.CVE_ART COLLATE Modern_Spanish_CI_AS ", tableInve);
            // MyHelpers.toFormatSAE writes both bounds into the SQL text, and both comparisons
            // include their endpoint.
            sql += string.Format("WHERE M.FECHAELAB >= '{0}' AND M.FECHAELAB <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            sql += filtro.UsaProveedor ? "AND(LTRIM(IsNull(PP.CVE_PROV, '')) LIKE @PROVEEDOR) " : "";
            sql += filtro.UsaCategoriaProveedor ? "AND(LTRIM(IsNull(PC.CVE_PROV, '')) LIKE @CATEGORIA_PROVEEDOR) " : "";
            sql += filtro.UsaLineaProducto ? "AND LTRIM(I.LIN_PROD) LIKE @LINEA_PRODUCTO " : "";
            // NumeroAlmacen is written without quotes and compared with ALMACEN after leading
            // spaces are trimmed.
            sql += filtro.UsaAlmacen ? string.Format("AND LTRIM(M.ALMACEN) = {0} ", filtro.NumeroAlmacen) : "";
            // Results come back ordered by the NUM_MOV value selected from M.
            sql += "ORDER BY NUM_MOV ";
            // Writes the finished SQL text to the console on every call.
            Console.WriteLine(sql);
            return sql;
        }
    }
}
