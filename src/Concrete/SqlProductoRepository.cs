/*
 * Reads and writes products of the SAE table INVE through an ISqlConnectionDB. getProductos and
 * getBy share one SELECT built by querySelect, which puts five price levels and two PRVPROD
 * subqueries onto each INVE row. readProducto turns each returned row into a Producto with all
 * four parts created. Save and Exist use INVE alone and match rows by CVE_ART. Each call runs its
 * own query on the connection set at construction, so no state is kept between calls.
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
    /// <summary>
    /// Products of the SAE table INVE. Save writes only the INVE row: prices, supplier key and
    /// warehouse rows are saved by their own repositories. Reads add the price levels of
    /// PRECIO_X_PROD (as SqlPrecioRepository numbers them) and the supplier and category keys of
    /// PRVPROD (as SqlProveedorFamiliaRepository tells them apart).
    /// </summary>
    public class SqlProductoRepository : IProductoRepository
    {
        /// <summary>
        /// Used by every query. It is set once in the constructor and never replaced.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlProductoRepository(ISqlConnectionDB connectionSql = null)
        {
            // A null argument falls back to a new SqlConnectionDB, so the parameterless form needs
            // no wiring.
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }

        public IEnumerable<Producto> getProductos()
        {
            // Stays empty, never null, when INVE has no rows. The callback adds one Producto per
            // row read.
            List<Producto> productos = new List<Producto>();
            string query = querySelect();

            connectionSql.query(query, (dataReader) =>
            {
                productos.Add(readProducto(dataReader));
            }, null);

            return productos;
        }

        /// <summary>
        /// Null when no product has the key.
        /// </summary>
        public Producto getBy(string clave)
        {
            Producto producto = null;
            // The WHERE is appended after the last LEFT JOIN, so it filters INVE rows by key once
            // the price levels are attached.
            string query = querySelect() + " WHERE I.CVE_ART = @CVE_ART";

            // A null key is sent as an empty string, so the query still runs instead of failing on
            // a null parameter value.
            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CVE_ART", clave ?? "")
            };

            // Each row read overwrites producto. If the reader returned more than one row, the
            // last one would be returned.
            connectionSql.query(query, (dataReader) =>
            {
                producto = readProducto(dataReader);
            }, parameters);

            return producto;
        }

        /// <summary>
        /// Inserts the INVE row with the same starting values as the warehouse rows of
        /// SqlMultiInveRepository: no stock, costs or sales yet, no movement dates, status 'A'.
        /// </summary>
        public bool Save(Producto producto)
        {
            // Only INVE is written here. FormatTableDatabase supplies the full SAE table name.
            string table = FormatTableDatabase.getTableSae("INVE");
            string query = string.Format("INSERT INTO {0}", table);
            // The 42 columns pair by position with the 42 values on the next line. Seventeen of
            // them come from parameters and the rest are literals, e.g. NUM_MON 1, CON_SERIE,
            // CON_LOTE and CON_PEDIMENTO 'N', CVE_IMAGEN ''. A column added here needs its value
            // at the same position there.
            query += "(CVE_ART,DESCR,LIN_PROD,CON_SERIE,UNI_MED,UNI_EMP,CTRL_ALM,TIEM_SURT,STOCK_MIN,STOCK_MAX,TIP_COSTEO,NUM_MON,FCH_ULTCOM,COMP_X_REC,FCH_ULTVTA,PEND_SURT,EXIST,COSTO_PROM,ULT_COSTO,CVE_OBS,TIPO_ELE,UNI_ALT,FAC_CONV,APART,CON_LOTE,CON_PEDIMENTO,PESO,VOLUMEN,CVE_ESQIMPU,CVE_BITA,VTAS_ANL_C,VTAS_ANL_M,COMP_ANL_C,COMP_ANL_M,PREFIJO,TALLA,COLOR,CUENT_CONT,CVE_IMAGEN,BLK_CST_EXT,STATUS,CVE_PRODSERV) ";
            query += "VALUES(@CVE_ART,@DESCR,@LIN_PROD,'N',@UNI_MED,@UNI_EMP,@CTRL_ALM,@TIEM_SURT,@STOCK_MIN,@STOCK_MAX,@TIP_COSTEO,1,NULL,0,NULL,0,0,0,0,0,@TIPO_ELE,@UNI_ALT,@FAC_CONV,0,'N','N',@PESO,@VOLUMEN,@CVE_ESQIMPU,NULL,0,0,0,0,NULL,NULL,NULL,NULL,'','N','A',@CVE_PRODSERV)";

            // Only these two parts feed the parameters. RegistroYAcumulados and DatosAdicionales
            // are ignored by Save.
            DatosGenerales datos = producto.DatosGenerales;
            PreciosYControl control = producto.PreciosYControl;
            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CVE_ART", datos.Clave),
                new SqlParameter("@DESCR", datos.Descripcion),
                new SqlParameter("@LIN_PROD", datos.Linea),
                new SqlParameter("@UNI_MED", datos.UnidadEntrada),
                new SqlParameter("@UNI_EMP", datos.UnidadDeEmpaque),
                new SqlParameter("@CTRL_ALM", datos.ControlAlmacen),
                new SqlParameter("@TIEM_SURT", datos.TiempoSurtido),
                new SqlParameter("@STOCK_MIN", control.StockMinimo),
                new SqlParameter("@STOCK_MAX", control.StockMaximo),
                new SqlParameter("@TIP_COSTEO", control.Costeo),
                // The type is stored as its character code, e.g. "P".
                new SqlParameter("@TIPO_ELE", ((char)datos.Tipo).ToString()),
                new SqlParameter("@UNI_ALT", datos.UnidadSalida),
                new SqlParameter("@FAC_CONV", datos.FactorEntreUnidades),
                new SqlParameter("@PESO", datos.Peso),
                new SqlParameter("@VOLUMEN", datos.Volumen),
                new SqlParameter("@CVE_ESQIMPU", (object)(int)control.Esquema),
                new SqlParameter("@CVE_PRODSERV", datos.CodigoProdServ)
            };

            // True means at least one row was inserted. A zero row count from nonQuery gives
            // false.
            int rows = connectionSql.nonQuery(query, parameters);
            return rows >= 1;
        }

        public bool Exist(string clave)
        {
            // Stays 0 if the query yields no row, so Exist then returns false.
            int count = 0;
            string table = FormatTableDatabase.getTableSae("INVE");
            string query = string.Format("SELECT COUNT(*) AS count FROM {0} WHERE CVE_ART = @CVE_ART", table);

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CVE_ART", clave ?? "")
            };

            connectionSql.query(query, (dataReader) =>
            {
                // The alias "count" in the SELECT is the name read here. The two must stay the
                // same.
                count = dataReader.parseToInt("count");
            }, parameters);

            return count > 0;
        }

        private Producto readProducto(IDataReader dataReader)
        {
            // All four parts are created up front so callers can reach any of them without null
            // checks, though only DatosGenerales and PreciosYControl are filled from the row.
            Producto producto = new Producto();
            producto.DatosGenerales = new DatosGenerales();
            producto.PreciosYControl = new PreciosYControl();
            producto.RegistroYAcumulados = new RegistroYAcumulados();
            producto.DatosAdicionales = new DatosAdicionales();

            DatosGenerales datos = producto.DatosGenerales;
            datos.Clave = dataReader.parseToString("CVE_ART");
            datos.Descripcion = dataReader.parseToString("DESCR");
            string tipo = dataReader.parseToString("TIPO_ELE");
            // An empty TIPO_ELE leaves Tipo at its default. Otherwise the first character is cast
            // back to TipoProducto, reversing the char code Save writes.
            if (tipo.Length > 0)
            {
                datos.Tipo = (TipoProducto)tipo[0];
            }
            datos.Linea = dataReader.parseToString("LIN_PROD");
            datos.TiempoSurtido = dataReader.parseToInt("TIEM_SURT");
            datos.ControlAlmacen = dataReader.parseToString("CTRL_ALM");
            datos.Volumen = dataReader.parseToFloat("VOLUMEN");
            datos.Peso = dataReader.parseToFloat("PESO");
            datos.UnidadEntrada = dataReader.parseToString("UNI_MED");
            datos.UnidadSalida = dataReader.parseToString("UNI_ALT");
            datos.FactorEntreUnidades = dataReader.parseToFloat("FAC_CONV");
            datos.UnidadDeEmpaque = dataReader.parseToFloat("UNI_EMP");
            datos.CodigoProdServ = dataReader.parseToString("CVE_PRODSERV");

            PreciosYControl control = producto.PreciosYControl;
            control.Costeo = dataReader.parseToString("TIP_COSTEO");
            // EXIST and APART are read here, but Save never sets them and inserts both as 0.
            control.Existencia = dataReader.parseToFloat("EXIST");
            control.StockMinimo = dataReader.parseToFloat("STOCK_MIN");
            control.StockMaximo = dataReader.parseToFloat("STOCK_MAX");
            control.Apartado = dataReader.parseToFloat("APART");
            control.Esquema = dataReader.parseToInt("CVE_ESQIMPU");
            // These aliases come from querySelect. A product with no PRECIO_X_PROD row at a level
            // gets NULL in that column from its LEFT JOIN.
            control.Publico = dataReader.parseToFloat("PRECIO_PUBLICO");
            control.Minimo = dataReader.parseToFloat("PRECIO_MINIMO");
            control.Precio2 = dataReader.parseToFloat("PRECIO_LISTA2");
            control.Precio3 = dataReader.parseToFloat("PRECIO_LISTA3");
            control.Precio4 = dataReader.parseToFloat("PRECIO_LISTA4");
            // These are the two PRVPROD subquery results. Either is NULL when no key of that kind
            // exists for the product.
            control.Proveedor1 = dataReader.parseToString("CLAVE_PROVEEDOR");
            control.Categoria = dataReader.parseToString("CLAVE_CATEGORIA");

            return producto;
        }

        /// <summary>
        /// One row per product: each price level is its own LEFT JOIN, and the supplier and
        /// category keys are the lowest matching PRVPROD key.
        /// </summary>
        private string querySelect()
        {
            // The single row per product holds only while each (CVE_ART, CVE_PRECIO) pair occurs
            // at most once in PRECIO_X_PROD. A duplicate price row would repeat the product in
            // getProductos.
            string inve = FormatTableDatabase.getTableSae("INVE");
            string precios = FormatTableDatabase.getTableSae("PRECIO_X_PROD");
            string prvprod = FormatTableDatabase.getTableSae("PRVPROD");
            string query = "SELECT I.*,P1.PRECIO AS PRECIO_PUBLICO,P2.PRECIO AS PRECIO_MINIMO,P4.PRECIO AS PRECIO_LISTA2,P5.PRECIO AS PRECIO_LISTA3,P6.PRECIO AS PRECIO_LISTA4,";
            // The supplier key excludes keys with a C or an A in any case, and blank keys. In SQL
            // Server, LEN ignores trailing spaces, so an all-space key counts as blank. E.g. keys
            // 'C01', 'a2' and '0005' yield '0005'.
            query += string.Format("(SELECT MIN(PP.CVE_PROV) FROM {0} PP WHERE PP.CVE_ART = I.CVE_ART AND UPPER(PP.CVE_PROV) NOT LIKE '%C%' AND UPPER(PP.CVE_PROV) NOT LIKE '%A%' AND LEN(PP.CVE_PROV) > 0) AS CLAVE_PROVEEDOR,", prvprod);
            // The category key is any key with a C, even one that also has an A, so 'CA1' counts
            // as a category here.
            query += string.Format("(SELECT MIN(PC.CVE_PROV) FROM {0} PC WHERE PC.CVE_ART = I.CVE_ART AND UPPER(PC.CVE_PROV) LIKE '%C%') AS CLAVE_CATEGORIA ", prvprod);
            query += string.Format("FROM {0} I ", inve);
            // Level numbers come from SqlPrecioRepository's constants. Renumbering a level there
            // changes which price each alias holds.
            query += string.Format("LEFT JOIN {0} P1 ON P1.CVE_ART = I.CVE_ART AND P1.CVE_PRECIO = {1} ", precios, SqlPrecioRepository.PRECIO_PUBLICO);
            query += string.Format("LEFT JOIN {0} P2 ON P2.CVE_ART = I.CVE_ART AND P2.CVE_PRECIO = {1} ", precios, SqlPrecioRepository.PRECIO_MINIMO);
            query += string.Format("LEFT JOIN {0} P4 ON P4.CVE_ART = I.CVE_ART AND P4.CVE_PRECIO = {1} ", precios, SqlPrecioRepository.PRECIO_4);
            query += string.Format("LEFT JOIN {0} P5 ON P5.CVE_ART = I.CVE_ART AND P5.CVE_PRECIO = {1} ", precios, SqlPrecioRepository.PRECIO_5);
            query += string.Format("LEFT JOIN {0} P6 ON P6.CVE_ART = I.CVE_ART AND P6.CVE_PRECIO = {1}", precios, SqlPrecioRepository.PRECIO_6);
            return query;
        }
    }
}
