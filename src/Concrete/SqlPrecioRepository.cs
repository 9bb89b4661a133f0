/*
 * Stores and reads an article's six price levels in the PRECIO_X_PROD table, one row per
 * CVE_PRECIO key. save replaces an article's prices: it deletes all of the article's rows, then
 * inserts one row per level through the injected connection. getBy reads the rows back and routes
 * each PRECIO value to a Precios property by its key. update writes the public and minimum levels
 * in place. The constants PRECIO_PUBLICO through PRECIO_6 are the keys that both the writes and
 * the reads rely on, and every statement matches the article key with LTRIM on both sides.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlPrecioRepository:IPrecioRepository
    {

        /// <summary>
        /// Used by delete and query, so by save; update and getBy create their own SqlConnectionDB,
        /// so a connection passed to the constructor has no effect on them.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// Values of the CVE_PRECIO column. getBy maps keys 4, 5 and 6 to PrecioLista2,
        /// PrecioLista3 and PrecioLista4, so for those keys the list number is one less than the
        /// key.
        /// </summary>
        public const int PRECIO_PUBLICO = 1;
        public const int PRECIO_MINIMO = 2;
        public const int PRECIO_LIQUIDACION = 3;
        public const int PRECIO_4 = 4;
        public const int PRECIO_5 = 5;
        public const int PRECIO_6 = 6;

        /// <summary>
        /// A null argument falls back to a new SqlConnectionDB, so callers may omit it.
        /// </summary>
        public SqlPrecioRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        public bool save(Precios precios)
        {
            bool success = false;
            int registrosAgregados = 0;

            // Deleting first makes save a replace; without it, the inserts would add a second row
            // for each key the article already has. An error in delete is only logged, and the
            // inserts still run.
            delete(precios.ClaveArticulo);

            // Each query call catches its own errors and returns 0, so one failed level does not
            // stop the others.
            registrosAgregados += query(precios.ClaveArticulo, PRECIO_PUBLICO, precios.PrecioPublico);
            registrosAgregados += query(precios.ClaveArticulo, PRECIO_MINIMO, precios.PrecioMinimo);
            registrosAgregados += query(precios.ClaveArticulo, PRECIO_LIQUIDACION, precios.PrecioLiquidacion);
            registrosAgregados += query(precios.ClaveArticulo, PRECIO_4, precios.PrecioLista2);
            registrosAgregados += query(precios.ClaveArticulo, PRECIO_5, precios.PrecioLista3);
            registrosAgregados += query(precios.ClaveArticulo, PRECIO_6, precios.PrecioLista4);

            // True when at least one of the six inserts reported a row; five failures and one
            // success still give true, with the old rows already deleted.
            success = registrosAgregados >= 1;

            return success;
        }

        public bool update(Precios precios)
        {
            bool success = true;
            string query;
            SqlConnectionDB con = new SqlConnectionDB();
            List<IDataParameter> parametros = new List<IDataParameter>();

            // The text holds two UPDATE statements, CVE_PRECIO 1 set from @PUB and 2 set from
            // @MIN; the other four levels are not touched.
            query = createSqlUpdate();

            parametros.Add(new SqlParameter("@PUB", precios.PrecioPublico));
            parametros.Add(new SqlParameter("@MIN", precios.PrecioMinimo));
            parametros.Add(new SqlParameter("@ART", (object)precios.ClaveArticulo ?? String.Empty));

            int rowsAffected = con.nonQuery(query, parametros);



            return success;

        }

        public Precios getBy(string clave)
        {
            // Starts from a fresh Precios, so an article with no rows, or only unknown keys,
            // yields an object with default prices rather than null.
            Precios precios = new Precios();
            string query;
            SqlConnectionDB con = new SqlConnectionDB();
            List<IDataParameter> parametros = new List<IDataParameter>();

            query = createSqlFilter();

            parametros.Add(new SqlParameter("@ART", (object)clave ?? String.Empty));

            // The callback runs once per row read, with 0 passed to the helpers as the fallback
            // value; a key of 0 falls to default and is dropped.
            con.query(query, delegate(IDataReader dataReader)
            {
                int clavePrecio;
                float precio;

                clavePrecio = MyHelpers.parseToInt(dataReader, "CVE_PRECIO", 0);
                precio = MyHelpers.parseToFloat(dataReader, "PRECIO", 0);

                // If two rows share a key, the one read later overwrites the earlier value.
                switch (clavePrecio)
                {
                    case PRECIO_PUBLICO:
                        precios.PrecioPublico = precio;
                        break;
                    case PRECIO_MINIMO:
                        precios.PrecioMinimo = precio;
                        break;
                    case PRECIO_LIQUIDACION:
                        precios.PrecioLiquidacion = precio;
                        break;
                    case PRECIO_4:
                        precios.PrecioLista2 = precio;
                        break;
                    case PRECIO_5:
                        precios.PrecioLista3 = precio;
                        break;
                    case PRECIO_6:
                        precios.PrecioLista4 = precio;
                        break;
                    default:
                        break;
                }
            }, parametros);

            return precios;
        }

        #region Metodos Privados
        /// <summary>
        /// Removes every price row of the article. Exceptions are written to the console and not
        /// rethrown, so save cannot tell whether the delete happened.
        /// </summary>
        private void delete(string claveArticulo)
        {
            try
            {
                string query;
                List<IDataParameter> parametros = new List<IDataParameter>();

                query = createDeleteQuery();

                parametros.Add(new SqlParameter("@ART", (object)claveArticulo ?? String.Empty));

                connectionSql.nonQuery(query, parametros);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Error: {0}", ex);

            }
        }

        private string createSqlUpdate()
        {
            string query = "";
            string tableName = FormatTableDatabase.getTableSae("PRECIO_X_PROD");

            query += String.Format("UPDATE {0} SET PRECIO = @PUB WHERE ltrim(CVE_ART)= ltrim(@ART) AND CVE_PRECIO = {1}",
                                                tableName,
                                                PRECIO_PUBLICO

                                                );
            query += String.Format("UPDATE {0} SET PRECIO = @MIN WHERE ltrim(CVE_ART)= ltrim(@ART) AND CVE_PRECIO = {1}",
                                                tableName,
                                                PRECIO_MINIMO
                                                );

            return query;
        }

        /// <summary>
        /// Inserts one price level and returns the count nonQuery reports, or 0 after logging any
        /// exception. Unlike delete, the article key is passed as given, with no null-to-empty
        /// conversion.
        /// </summary>
        private int query(string claveArticulo, int clavePrecio, float precio)
        {
            int rowsAffected = 0;

            try
            {
                string query;
                List<IDataParameter> parametros = new List<IDataParameter>();

                query = createSqlQuery();

                parametros.Add(new SqlParameter("@ART", claveArticulo));
                parametros.Add(new SqlParameter("@CV", clavePrecio));
                parametros.Add(new SqlParameter("@PRE", precio));


                rowsAffected = connectionSql.nonQuery(query, parametros);

            }
            catch (Exception ex)
            {

                Console.WriteLine("Error: {0}", ex);

            }

            return rowsAffected;
        }

        private string createSqlQuery()
        {
            string tableName = FormatTableDatabase.getTableSae("PRECIO_X_PROD");

            string query = String.Format("INSERT INTO {0}(CVE_ART,CVE_PRECIO,PRECIO)VALUES(@ART,@CV,@PRE)",
                                                                                                  tableName);

            return query;
        }

        private string createDeleteQuery()
        {
            string tableName = FormatTableDatabase.getTableSae("PRECIO_X_PROD");

            // LTRIM on both sides lets ' A1' and 'A1' match; trailing spaces are not trimmed, so
            // 'A1 ' matches only where the column also ends that way.
            string query = String.Format("DELETE FROM {0} WHERE LTRIM(CVE_ART)=LTRIM(@ART)",
                                                                                                    tableName);

            return query;
        }

        private string createSqlFilter()
        {

            string tableName = FormatTableDatabase.getTableSae("PRECIO_X_PROD");

            // SELECT * returns every column, but getBy reads only CVE_PRECIO and PRECIO from each
            // row.
            string query = String.Format("SELECT * FROM {0} WHERE ltrim(CVE_ART)=LTRIM(@ART)",
                                                                                                                 tableName);

            return query;
        }
        #endregion
    }
}
