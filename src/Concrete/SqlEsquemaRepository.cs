/*
 * Reads tax schemes from the SAE table built from "IMPU": the whole list, the scheme an article
 * points to, a scheme by its own key, or only whether a key exists. Each public method builds its
 * SQL in a private helper, runs it through a new SqlConnectionDB and copies columns in a callback,
 * mapping IMPUESTO4 to Iva and IMPUESTO1 to Ieps wherever a scheme is built. Keys go into quoted
 * literals after escapeSql doubles their single quotes. exist and getByProducto catch and print
 * errors, while getEsquemas and getByEsquema let them reach the caller.
 */
using Model.Shared;
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;
using Model.Helpers;
using System;

namespace Model.Concrete
{
    public class SqlEsquemaRepository : IEsquemaRepository
    {
        /// <summary>
        /// Returns true when COUNT(*) for the key is 1 or more; if the query throws, the error is
        /// printed and false comes back, so a failure looks the same as a missing key.
        /// </summary>
        public Boolean exist(string claveEsquema)
        {

            Boolean exist = false;
            try
            {
                var query = queryExist(claveEsquema);
                var sqlConnect = new SqlConnectionDB();
                sqlConnect.query(query, (dataReader) => {
                    var count = MyHelpers.parseToInt(dataReader,"count",0);
                    exist = (count >= 1);
                },null);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error al consultar clave: {0}", ex));
            }
            return exist;
        }

        public IEnumerable<Esquema> getEsquemas()
        {
            var  esquemas = new List<Esquema>();
            var sqlConnect = new SqlConnectionDB();
            var query = getSqlQuery();
            // Each callback run appends one new Esquema, so an empty table gives an empty list,
            // not null.
            sqlConnect.query(query, (dataReader) => {
                var esquema = new Esquema();
                esquema.Clave = MyHelpers.parseToString(dataReader, "CVE_ESQIMPU");
                esquema.Descripcion = MyHelpers.parseToString(dataReader, "DESCRIPESQ");
                esquema.Iva = MyHelpers.parseToFloat(dataReader, "IMPUESTO4", 0);
                esquema.Ieps = MyHelpers.parseToFloat(dataReader, "IMPUESTO1", 0);
                esquemas.Add(esquema);
            },null);

            return esquemas;
        }

        /// <summary>
        /// Looks the scheme up by an article key, not a scheme key, and returns null when nothing
        /// matches or the query fails; if several rows come back, each callback replaces esquema
        /// and the last one wins.
        /// </summary>
        public Esquema getByProducto(string clave)
        {
            Esquema esquema = null;
            try
            {
                var sqlConnect = new SqlConnectionDB();
                var query = getSqlSearch(clave);
                sqlConnect.query(query, (dataReader) => {
                    esquema = new Esquema();
                    esquema.Clave = MyHelpers.parseToString(dataReader, "CVE_ESQIMPU");
                    esquema.Descripcion = MyHelpers.parseToString(dataReader, "DESCRIPESQ");
                    esquema.Ieps = MyHelpers.parseToFloat(dataReader, "IMPUESTO1", 0);
                    esquema.Iva = MyHelpers.parseToFloat(dataReader, "IMPUESTO4", 0);
                },  null);
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("Error al recuperar esquema: {0}", ex));
            }
            return esquema;
        }
        public Esquema getByEsquema(string esquemaId)
        {
            Esquema esquema = null;
            var sqlConnect = new SqlConnectionDB();
            var query = getSqlSearchById(esquemaId);
            sqlConnect.query(query, (dataReader) => {
                esquema = new Esquema();
                esquema.Clave = MyHelpers.parseToString(dataReader, "CVE_ESQIMPU");
                esquema.Descripcion = MyHelpers.parseToString(dataReader, "DESCRIPESQ");
                esquema.Ieps = MyHelpers.parseToFloat(dataReader, "IMPUESTO1", 0);
                esquema.Iva = MyHelpers.parseToFloat(dataReader, "IMPUESTO4", 0);
            },null);
            return esquema;
        }

        private string getSqlSearch(string clave)
        {
            var tableIE = FormatTableDatabase.getTableSae("IMPU");
            var tableINV = FormatTableDatabase.getTableSae("INVE");
            // CVE_ESQIMPU is qualified because both joined tables carry it. Since the WHERE tests
            // a column of the article table, only schemes with a matching article row come back
            // despite the LEFT JOIN.
            var query = string.Format("SELECT {0}.CVE_ESQIMPU,DESCRIPESQ,IMPUESTO4,IMPUESTO1 FROM {1} ", tableIE, tableIE)
                + string.Format("LEFT JOIN {0} ", tableINV)
                + string.Format("ON {0}.CVE_ESQIMPU = {1}.CVE_ESQIMPU ", tableINV, tableIE)
                + string.Format("WHERE LTRIM({0}.CVE_ART) = '{1}'", tableINV, escapeSql(clave));
            return query;
        }

        private string getSqlSearchById(string esquemaId)
        {
            var tableIE = FormatTableDatabase.getTableSae("IMPU");
            var query = "";
            query += string.Format("SELECT CVE_ESQIMPU,DESCRIPESQ,IMPUESTO4,IMPUESTO1 FROM {0} ", tableIE);
            // LTRIM lets a key stored with leading spaces match an unpadded id, e.g. stored "  5"
            // matches "5".
            query += string.Format("WHERE LTRIM({0}.CVE_ESQIMPU) = '{1}'", tableIE, escapeSql(esquemaId));
            return query;
        }

        private string getSqlQuery()
        {
            var table = FormatTableDatabase.getTableSae("IMPU");
            var query = string.Format("SELECT CVE_ESQIMPU,DESCRIPESQ,IMPUESTO4,IMPUESTO1 FROM {0}", table);
            return query;
        }


        private string queryExist(string claveEsquema)
        {
            var tableEsquema = FormatTableDatabase.getTableSae("IMPU");
            // Unlike getSqlSearchById the column is not trimmed, so the key must match the stored
            // value exactly.
            var query = string.Format("SELECT COUNT(*) AS count FROM {0} WHERE CVE_ESQIMPU='{1}'", tableEsquema, escapeSql(claveEsquema));
            return query;
        }

        private static string escapeSql(string value)
        {
            // E.g. O'X becomes O''X; null passes through and string.Format renders it as empty.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
