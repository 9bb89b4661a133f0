/*
 * Records price-change requests for products and pushes the new data into the catalog tables. save
 * inserts one ProductosCambioPrecio row and, only if that reports a row, runs a batch of UPDATEs
 * over INVEERP, INVE, PRVPROD and PRECIO_X_PROD through the injected connection. getBy reads all
 * request rows of a folio back into ProductoCambioPrecio objects. updateFromBriletec runs a
 * similar batch with fewer fields and only price key 1. Each batch is one semicolon-joined SQL
 * string whose named parameters must match the list its caller fills.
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
    public class SqlProductoCambioPrecioRepository : IProductoCambioPrecioRepository
    {
        /// <summary>
        /// Used by save and updateOtherTables; getBy and updateFromBriletec each create a new
        /// SqlConnectionDB instead.
        /// </summary>
        ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null argument is replaced with a new SqlConnectionDB.
        /// </summary>
        public SqlProductoCambioPrecioRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns an empty list when the folio has no rows; otherwise one object per row, in the
        /// order the reader returns them.
        /// </summary>
        public IEnumerable<ProductoCambioPrecio> getBy(int folio)
        {
            string query;
            SqlConnectionDB con = new SqlConnectionDB();
            var productos = new List<ProductoCambioPrecio>();

            // folio is an int, so it is formatted straight into the text as a plain number, giving
            // for example WHERE Folio = 42.
            query = createSqlQuery(folio);

            con.query(query, delegate(IDataReader dataReader)
            {
                // Only the columns read below are filled; CNetoSimp, CNetoCImp, MargenReal,
                // NuevoPrecio1 and NuevoPrecio3, which save writes, keep their default values.
                var producto = new ProductoCambioPrecio();

                producto.Folio = MyHelpers.parseToInt(dataReader, "Folio", 0);
                producto.Clave = MyHelpers.parseToString(dataReader, "Clave");
                producto.Descripcion = MyHelpers.parseToString(dataReader, "Descripcion");
                producto.PrecioLista = MyHelpers.parseToFloat(dataReader, "PrecioLista", 0);
                producto.Desc1 = MyHelpers.parseToFloat(dataReader, "Desc1", 0);
                producto.Desc2 = MyHelpers.parseToFloat(dataReader, "Desc2", 0);
                producto.Desc3 = MyHelpers.parseToFloat(dataReader, "Desc3", 0);
                producto.Desc4 = MyHelpers.parseToFloat(dataReader, "Desc4", 0);
                producto.Iva = MyHelpers.parseToFloat(dataReader, "Iva", 0);
                producto.Ieps = MyHelpers.parseToFloat(dataReader, "Ieps", 0);
                producto.MargenTeorico = MyHelpers.parseToFloat(dataReader, "MargenTeorico", 0);
                producto.Precio1 = MyHelpers.parseToFloat(dataReader, "Precio1", 0);
                producto.Precio3 = MyHelpers.parseToFloat(dataReader, "Precio3", 0);
                producto.LineaProduccion = MyHelpers.parseToString(dataReader, "LineaProduccion");
                producto.UnidadMedida = MyHelpers.parseToString(dataReader, "UnidadMedida");
                producto.UnidadAlta = MyHelpers.parseToString(dataReader, "UnidadAlta");
                producto.ClaveEsquemaImpu = MyHelpers.parseToInt(dataReader, "ClaveEsquemaImpu", 0);
                producto.ClvProv = MyHelpers.parseToString(dataReader, "ClvProv");
                producto.ClvCatProv = MyHelpers.parseToString(dataReader, "ClvCatProv");
                producto.CVE_PRODSERV = MyHelpers.parseToString(dataReader, "CVE_PRODSERV");
                producto.Comprador = MyHelpers.parseToString(dataReader, "Comprador");
                producto.JefeDepartamento = MyHelpers.parseToString(dataReader, "JefeDepartamento");
                
                productos.Add(producto);
            }); 

            return productos;
        }

        public bool save(ProductoCambioPrecio producto)
        {
            bool success = false;
            string query;
            List<IDataParameter> parameters = new List<IDataParameter>();
            int rowsAffected;

            query = createSqlInsert();

            parameters.Add(new SqlParameter("@Folio", producto.Folio));
            // Null strings are stored as SQL NULL here, while updateOtherTables sends empty
            // strings for the same fields.
            parameters.Add(new SqlParameter("@Clave", (object)producto.Clave ?? DBNull.Value));
            parameters.Add(new SqlParameter("@Descripcion", (object)producto.Descripcion ?? DBNull.Value));
            parameters.Add(new SqlParameter("@PrecioLista", producto.PrecioLista));
            parameters.Add(new SqlParameter("@Desc1", producto.Desc1));
            parameters.Add(new SqlParameter("@Desc2", producto.Desc2));
            parameters.Add(new SqlParameter("@Desc3", producto.Desc3));
            parameters.Add(new SqlParameter("@Desc4", producto.Desc4));
            parameters.Add(new SqlParameter("@CNetoSimp", producto.CNetoSimp));
            parameters.Add(new SqlParameter("@Iva", producto.Iva));
            parameters.Add(new SqlParameter("@Ieps", producto.Ieps));
            parameters.Add(new SqlParameter("@CNetoCImp", producto.CNetoCImp));
            parameters.Add(new SqlParameter("@MargenTeorico", producto.MargenTeorico));
            parameters.Add(new SqlParameter("@MargenReal", producto.MargenReal));
            parameters.Add(new SqlParameter("@Precio1", producto.Precio1));
            parameters.Add(new SqlParameter("@Precio3", producto.Precio3));
            parameters.Add(new SqlParameter("@NuevoPrecio1", producto.NuevoPrecio1));
            parameters.Add(new SqlParameter("@NuevoPrecio3", producto.NuevoPrecio3));
            parameters.Add(new SqlParameter("@LineaProduccion", (object)producto.LineaProduccion ?? DBNull.Value));
            parameters.Add(new SqlParameter("@UnidadMedida", (object)producto.UnidadMedida ?? DBNull.Value));
            parameters.Add(new SqlParameter("@UnidadAlta", (object)producto.UnidadAlta ?? DBNull.Value));
            parameters.Add(new SqlParameter("@ClaveEsquemaImpu", producto.ClaveEsquemaImpu));
            parameters.Add(new SqlParameter("@ClvProv", (object)producto.ClvProv ?? DBNull.Value));
            parameters.Add(new SqlParameter("@ClvCatProv", (object)producto.ClvCatProv ?? DBNull.Value));
            parameters.Add(new SqlParameter("@CVE_PRODSERV", (object)producto.CVE_PRODSERV ?? DBNull.Value));
            parameters.Add(new SqlParameter("@Comprador", (object)producto.Comprador ?? DBNull.Value));
            parameters.Add(new SqlParameter("@JefeDepartamento", (object)producto.JefeDepartamento ?? DBNull.Value));

            rowsAffected = connectionSql.nonQuery(query, parameters);

            // The other tables are updated only after the request row is inserted; a failure in
            // that second step makes the save report false.
            success = rowsAffected >= 1;


            if (success)
            {
                success = updateOtherTables(producto);
            }

            return success;
        }

        /// <summary>
        /// Runs the batch built by queryUpdateFromBriletec on its own connection; any exception is
        /// logged and reported as false.
        /// </summary>
        public bool updateFromBriletec(ProductoCambioPrecio producto)
        {
            bool success = false; 

            try
            {
                string query;
                SqlConnectionDB con = new SqlConnectionDB();
                List<IDataParameter> parameters = new List<IDataParameter>();
                int rowsAffected;

                query = queryUpdateFromBriletec();

                // Values are passed as they are, with no null substitution, unlike
                // updateOtherTables.
                parameters.Add(new SqlParameter("@LIN_PROD", producto.LineaProduccion));
                parameters.Add(new SqlParameter("@UNI_MED", producto.UnidadMedida));
                parameters.Add(new SqlParameter("@CVE_ESQIMPU", producto.ClaveEsquemaImpu));
                parameters.Add(new SqlParameter("@CVE_PROVCAT", producto.ClvCatProv));
                parameters.Add(new SqlParameter("@CVE_PROV", producto.ClvProv));
                parameters.Add(new SqlParameter("@CVE_PRODSERV", producto.CVE_PRODSERV));
                parameters.Add(new SqlParameter("@Comprador", producto.Comprador));
                parameters.Add(new SqlParameter("@JefeDepartamento", producto.JefeDepartamento));
                parameters.Add(new SqlParameter("@DESCR", producto.Descripcion));
                parameters.Add(new SqlParameter("@CVE_ART", producto.Clave));
                parameters.Add(new SqlParameter("@Precio1", producto.Precio1));

                // The batch runs on a fresh SqlConnectionDB, not on connectionSql.
                rowsAffected = con.nonQuery(query, parameters);

                success = rowsAffected >= 1;
            }
            catch (Exception ex)
            {

                Console.WriteLine("Error al actualiza producto: " + ex);
            }
            return success;
        }

        #region Metodos privados

        /// <summary>
        /// Runs the queryUpdateTables batch on the injected connection with null strings turned
        /// into empty strings. A positive count from nonQuery is success; zero or an exception
        /// gives false, and each outcome is logged to the console.
        /// </summary>
        private bool updateOtherTables(ProductoCambioPrecio producto) {

            bool success = false;

            try
            {
                string query;
                int rowsAffected;
                List<IDataParameter> parameters = new List<IDataParameter>();

                query = queryUpdateTables();

                parameters.Add(new SqlParameter("@LIN_PROD", (object)producto.LineaProduccion ?? String.Empty));
                parameters.Add(new SqlParameter("@UNI_EMP", (object)producto.UnidadEmpaque ?? String.Empty));
                parameters.Add(new SqlParameter("@DESCR", (object)producto.Descripcion ?? String.Empty));
                parameters.Add(new SqlParameter("@UNI_MED", (object)producto.UnidadMedida ?? String.Empty));
                parameters.Add(new SqlParameter("@UNI_ALT", (object)producto.unidadAlta ?? String.Empty));
                parameters.Add(new SqlParameter("@CVE_ESQIMPU", producto.ClaveEsquemaImpu));
                parameters.Add(new SqlParameter("@CVE_PROVCAT", (object)producto.ClvCatProv ?? String.Empty));
                parameters.Add(new SqlParameter("@CVE_PROV", (object)producto.ClvProv ?? String.Empty));
                parameters.Add(new SqlParameter("@CVE_PRODSERV", (object)producto.CVE_PRODSERV ?? String.Empty));
                parameters.Add(new SqlParameter("@Comprador", (object)producto.Comprador ?? String.Empty));
                parameters.Add(new SqlParameter("@JefeDepartamento", (object)producto.JefeDepartamento ?? String.Empty));
                parameters.Add(new SqlParameter("@CVE_ART", (object)producto.Clave ?? String.Empty));
                // NuevoPrecio1 and NuevoPrecio3 feed the PRECIO_X_PROD rows with CVE_PRECIO 1 and
                // 5.
                parameters.Add(new SqlParameter("@NuevoPrecio1", producto.NuevoPrecio1));
                parameters.Add(new SqlParameter("@NuevoPrecio3", producto.NuevoPrecio3));

                rowsAffected = connectionSql.nonQuery(query, parameters);

                if (rowsAffected > 0)
                {
                    success = true;
                    Console.WriteLine("Datos actualizados con éxito.");
                }
                else
                {
                    success = false;
                    Console.WriteLine("Error al actualizar datos.");
                }
            }
            catch (Exception ex)
            {

                success = false;
                Console.WriteLine("ex: {0}", ex);
            }

            return success;
        }
        private string createSqlQuery(int folio)
        {
            string tableName = FormatTableDatabase.getTableErp("ProductosCambioPrecio");

            string query = String.Format("SELECT * FROM {0} WHERE Folio = {1}", tableName, folio);

            return query;
        }

        private string createSqlInsert()
        {
            string tableName = FormatTableDatabase.getTableErp("ProductosCambioPrecio");

            // Each of the 27 columns has a parameter of the same name that save adds, so adding a
            // column needs both this list and a matching parameter in save.
            string query = String.Format("INSERT INTO {0}([Folio],[Clave],[Descripcion],[PrecioLista],[Desc1],[Desc2],[Desc3],[Desc4],[CNetoSimp],[Iva],[Ieps],[CNetoCImp],[MargenTeorico],[MargenReal],[Precio1],[Precio3],[NuevoPrecio1],[NuevoPrecio3],[LineaProduccion],[UnidadMedida],[UnidadAlta],[ClaveEsquemaImpu],[ClvProv],[ClvCatProv],[CVE_PRODSERV],[Comprador],[JefeDepartamento])VALUES(@Folio,@Clave,@Descripcion,@PrecioLista,@Desc1,@Desc2,@Desc3,@Desc4,@CNetoSimp,@Iva,@Ieps,@CNetoCImp,@MargenTeorico,@MargenReal,@Precio1,@Precio3,@NuevoPrecio1,@NuevoPrecio3, @LineaProduccion,@UnidadMedida,@UnidadAlta,@ClaveEsquemaImpu, @ClvProv, @ClvCatProv,@CVE_PRODSERV,@Comprador,@JefeDepartamento)", tableName);
            
            return query;
        }

        private string queryUpdateTables()
        {
            string query = "";
            string tableINVEERP = FormatTableDatabase.getTableErp("INVEERP");
            string tableINVE = FormatTableDatabase.getTableSae("INVE");
            string tablePRVPROD = FormatTableDatabase.getTableSae("PRVPROD");
            string tablePRECIO_X_PROD = FormatTableDatabase.getTableSae("PRECIO_X_PROD");

            #region INVEERP
            // INVEERP gets every descriptive field, supplier, buyer and department included; the
            // INVE statement below sets the same fields except CVE_PROVCAT, CVE_PROV, Comprador
            // and JefeDepartamento.
            query += String.Format("UPDATE {0} SET LIN_PROD = @LIN_PROD,", tableINVEERP);
            query += "UNI_EMP = @UNI_EMP,";
            query += "DESCR = @DESCR,";
            query += "UNI_MED = @UNI_MED,";
            query += "UNI_ALT = @UNI_ALT,";
            query += "CVE_ESQIMPU = @CVE_ESQIMPU,";
            query += "CVE_PROVCAT = @CVE_PROVCAT, ";
            query += "CVE_PROV = @CVE_PROV, ";
            query += "CVE_PRODSERV = @CVE_PRODSERV, ";
            query += "Comprador = @Comprador, ";
            query += "JefeDepartamento = @JefeDepartamento ";
            query += "WHERE ltrim(CVE_ART) = ltrim(@CVE_ART);";
            #endregion

            #region INVE
            query += String.Format("UPDATE {0} SET LIN_PROD = @LIN_PROD,", tableINVE);
            query += "UNI_EMP = @UNI_EMP,";
            query += "DESCR = @DESCR,";
            query += "UNI_MED = @UNI_MED,";
            query += "UNI_ALT = @UNI_ALT,";
            query += "CVE_ESQIMPU = @CVE_ESQIMPU, ";
            query += "CVE_PRODSERV = @CVE_PRODSERV ";
            query += "WHERE ltrim(CVE_ART) = ltrim(@CVE_ART);";
            #endregion

            #region PRVPROD
            // Supplier rows are split by their current code: one with neither C nor A gets
            // @CVE_PROV, one containing C gets @CVE_PROVCAT, and one with A but no C is left
            // alone. Because the statements run in order, a row first set to a @CVE_PROV that
            // contains C is matched again by the second statement and ends up with @CVE_PROVCAT.
            query += String.Format("UPDATE {0} SET CVE_PROV = @CVE_PROV ", tablePRVPROD);
            query += "WHERE ltrim(CVE_ART) = ltrim(@CVE_ART) AND (CVE_PROV NOT LIKE '%C%' AND CVE_PROV NOT LIKE '%A%');";

            query += String.Format("UPDATE {0} SET CVE_PROV = @CVE_PROVCAT ", tablePRVPROD);
            query += "WHERE ltrim(CVE_ART) = ltrim(@CVE_ART) AND CVE_PROV LIKE '%C%';";
            #endregion

            #region PRECIO_X_PROD
            // Keys 1 and 5 are the same values as PRECIO_PUBLICO and PRECIO_5 in
            // SqlPrecioRepository. These UPDATEs only change rows that already exist; no price row
            // is inserted.
            query += String.Format("UPDATE {0} SET PRECIO=@NuevoPrecio1 WHERE ltrim(CVE_ART)= ltrim(@CVE_ART) AND CVE_PRECIO=1;", tablePRECIO_X_PROD);
            query += String.Format("UPDATE {0} SET PRECIO=@NuevoPrecio3 WHERE ltrim(CVE_ART) = ltrim(@CVE_ART) AND CVE_PRECIO=5;", tablePRECIO_X_PROD);

            #endregion 

            return query;
        }

        private string queryUpdateFromBriletec()
        {
            string query = "";
            string tableINVEERP = FormatTableDatabase.getTableErp("INVEERP");
            string tableINVE = FormatTableDatabase.getTableSae("INVE");
            string tablePRVPROD = FormatTableDatabase.getTableSae("PRVPROD");
            string tablePRECIO_X_PROD = FormatTableDatabase.getTableSae("PRECIO_X_PROD");

            #region INVEERP
            query += String.Format("UPDATE {0} SET LIN_PROD = @LIN_PROD,", tableINVEERP);
            query += "UNI_MED = @UNI_MED,";
            query += "CVE_ESQIMPU = @CVE_ESQIMPU,";
            query += "CVE_PROVCAT = @CVE_PROVCAT, ";
            query += "CVE_PROV = @CVE_PROV, ";
            query += "CVE_PRODSERV = @CVE_PRODSERV, ";
            query += "Comprador = @Comprador, ";
            query += "JefeDepartamento = @JefeDepartamento, ";
            query += "DESCR = @DESCR ";
            // Here CVE_ART is compared exactly, without the LTRIM used by the other statements, so
            // a key stored with leading spaces is not matched in INVEERP.
            query += "WHERE CVE_ART = @CVE_ART;";
            #endregion

            #region INVE
            query += String.Format("UPDATE {0} SET LIN_PROD = @LIN_PROD,", tableINVE);
            query += "UNI_MED = @UNI_MED,";
            query += "CVE_ESQIMPU = @CVE_ESQIMPU,";
            query += "CVE_PRODSERV = @CVE_PRODSERV, ";
            query += "DESCR = @DESCR ";
            query += "WHERE ltrim(CVE_ART) = ltrim(@CVE_ART);";
            #endregion

            #region PRVPROD
            // Only C decides here: any code without C, including one with A, is replaced by
            // @CVE_PROV. If @CVE_PROV itself contains C, the next statement then overwrites it
            // with @CVE_PROVCAT.
            query += String.Format("UPDATE {0} SET CVE_PROV = @CVE_PROV ", tablePRVPROD);
            query += "WHERE ltrim(CVE_ART) = ltrim(@CVE_ART) AND CVE_PROV NOT LIKE '%C%';";
            query += String.Format("UPDATE {0} SET CVE_PROV = @CVE_PROVCAT ", tablePRVPROD);
            query += "WHERE ltrim(CVE_ART) = ltrim(@CVE_ART) AND CVE_PROV LIKE '%C%';"; 
            #endregion

            #region PRECIO_X_PROD
            query += String.Format("UPDATE {0} SET PRECIO=@Precio1 WHERE ltrim(CVE_ART)= ltrim(@CVE_ART) AND CVE_PRECIO=1;", tablePRECIO_X_PROD);
            #endregion

            return query;
        }
        #endregion
    }
}
