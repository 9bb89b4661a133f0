/*
 * Stores and reads merchandise distribution records through an injected ISqlConnectionDB: a header
 * row in the Reparticiones table and its product lines in Reparticiones_Productos. save inserts
 * the header, stores the value returned by nonQueryScalar as the new Id, then inserts each line
 * under that Id through savePartida. The read methods run a query and map each row inside the
 * reader callback through readReparticion or readProducto. Status changes go through
 * updateAsCancel, which writes 'C' by Id, and updateEstatus, which writes any status by folio;
 * getBy leaves out headers whose status is 'C'. ordenConCompra counts matching rows in the SAE
 * COMPO01 and COMPC tables for one order key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Concrete
{
    public class SqlAltaReparticionMercanciaRepository : IAltaReparticionMercanciaRepository
    {
        #region Properties
        /// <summary>
        /// Every method here runs its SQL through this one connection object.
        /// </summary>
        ISqlConnectionDB connectionSql;
        #endregion

        #region Constructor
        /// <summary>
        /// When no connection is passed, a new SqlConnectionDB is created, so the field is set
        /// after construction either way.
        /// </summary>
        public SqlAltaReparticionMercanciaRepository(
            ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }

            this.connectionSql = connectionSql;
        }
        #endregion

        /// <summary>
        /// Returns false when any step throws or any line insert fails; exceptions are written to
        /// the console and not rethrown.
        /// </summary>
        public bool save(AltaReparticionMercancia reparticion)
        {
            bool isSave = true;

            try
            {
                string query = querySave();
                // FechaCancelacion and OrdenSae are sent as DBNull.Value when null, because a
                // SqlParameter whose Value is plain null is treated as not supplied rather than as
                // SQL NULL.
                List<IDataParameter> parameters = new List<IDataParameter>() {

                    new SqlParameter("@Folio", reparticion.Folio),
                    new SqlParameter("@Proveedor", reparticion.Proveedor),
                    new SqlParameter("@FechaElaboracion", reparticion.FechaElaboracion),
                    new SqlParameter("@Observaciones", reparticion.Observaciones),
                    new SqlParameter("@Estatus", reparticion.Estatus),
                    new SqlParameter("@FechaCancelacion", (reparticion.FechaCancelacion == null) ? DBNull.Value : (object)reparticion.FechaCancelacion),
                    new SqlParameter("@OrdenSae", reparticion.OrdenSae ?? (object)DBNull.Value),
                };

                // The returned value becomes reparticion.Id even when it is 0 or negative; in that
                // case no lines are inserted and the method returns true.
                int reparticionId = connectionSql.nonQueryScalar(query, parameters);
                reparticion.Id = reparticionId;

                if (reparticionId > 0)
                {
                    foreach (var partida in reparticion.Partidas)
                    {
                        // && short-circuits, so lines after the first failure are never attempted.
                        // For example, with three lines where the second fails, the first is
                        // inserted, the third is skipped and the result is false.
                        isSave = isSave && savePartida(reparticionId, partida);
                    }
                }
            }
            catch (Exception ex)
            {
                isSave = false;
                Console.WriteLine(String.Format("Error al guardar: {0}", ex));
            }

            return isSave;
        }

        /// <summary>
        /// Inserts one line under reparticionId; true when at least one row was affected, false on
        /// zero rows or on an exception, which is logged to the console.
        /// </summary>
        bool savePartida(int reparticionId, AltaReparticionMercancia_Producto partida)
        {
            bool isInsert = false;
            try
            {
                string query = querySavePartida();
                // A null Descripcion goes as DBNull and a null UnidadMedida as an empty string;
                // the three PXR parameters take CantidadCM, CantidadCB and CantidadFM, so a new
                // line starts with PXR quantities equal to its base quantities.
                List<IDataParameter> parameters = new List<IDataParameter>() {

                        new SqlParameter("@ReparticionId", reparticionId),
                        new SqlParameter("@Producto", partida.Producto),
                        new SqlParameter("@Descripcion", partida?.Descripcion ?? (object) DBNull.Value) ,
                        new SqlParameter("@CantidadCM", partida.CantidadCM),
                        new SqlParameter("@CantidadCB", partida.CantidadCB),
                        new SqlParameter("@CantidadFM", partida.CantidadFM),
                        new SqlParameter("@CantidadCMPXR", partida.CantidadCM),
                        new SqlParameter("@CantidadCBPXR", partida.CantidadCB),
                        new SqlParameter("@CantidadFMPXR", partida.CantidadFM),
                        new SqlParameter("@UnidadMedida", partida.UnidadMedida ?? ""),
                        new SqlParameter("@UnidadEmpaque", partida.UnidadEmpaque),
                        new SqlParameter("@UltimoCostoPorUnidad", partida.UltimoCostoPorUnidad),
                        new SqlParameter("@UltimoCostoPorCaja", partida.UltimoCostoPorCaja),
                };

                int rowAffect = connectionSql.nonQuery(query, parameters);
                isInsert = rowAffect > 0;
            }
            catch (Exception ex)
            {
                isInsert = false;
                Console.WriteLine(String.Format("Error: {0}", ex));
            }

            return isInsert;
        }

        /// <summary>
        /// Marks the header as cancelled ('C') with its cancellation date; true when a row changed.
        /// </summary>
        public bool updateAsCancel(AltaReparticionMercancia reparticion)
        {
            // The cast to object lets ?? fall back to DBNull.Value, so a null FechaCancelacion is
            // stored as SQL NULL.
            List<IDataParameter> parameters = new List<IDataParameter>()
            {
                new SqlParameter("@FechaCancelacion", (object)reparticion.FechaCancelacion ?? DBNull.Value),
                new SqlParameter("@Id", reparticion.Id)
            };
            return connectionSql.nonQuery(queryUpdateAsCancel(), parameters) > 0;
        }

        /// <summary>
        /// Returns the highest Id in the table. If the table is empty the callback never runs and
        /// the result is 0.
        /// </summary>
        public int getLastId()
        {
            int id = 0;
            string query = queryLastId();

            connectionSql.query(query, dataReader =>
            {
                // queryLastId returns at most one row (TOP 1 by Id descending), so this callback
                // runs at most once.
                id = dataReader.parseToInt("Id");
            });

            return id;
        }

        /// <summary>
        /// The ids are line Ids (Reparticiones_Productos.Id), not header Ids; the result holds the
        /// distinct folios of the headers that own those lines.
        /// </summary>
        public IEnumerable<string> getFoliosPorId(IEnumerable<int> ids)
        {
            List<string> folios = new List<string>();
            string concatIds = "";

            // Builds a comma list. For ids 3, 7 and 9 it gives "3,7,9,", and the next step cuts
            // the trailing comma to "3,7,9".
            ids.ToList().ForEach(i =>
            {
                concatIds += i + ",";
            });

            concatIds = concatIds.EndsWith(",") ? concatIds.Substring(0, concatIds.Length - 1) : concatIds;

            // The list is written straight into the IN clause as text; no SqlParameter is used for
            // it.
            var query = queryGetFolios(concatIds);

            connectionSql.query(query, dataReader =>
            {
                string folio = dataReader.parseToString("Folio");
                folios.Add(folio);                
            });

            return folios;
        }

        /// <summary>
        /// Matches on Folio, so every header sharing that folio is updated; true when at least one
        /// row changed. Exceptions from nonQuery are not caught here.
        /// </summary>
        public bool updateEstatus(string folio, string estatus)
        {
            bool isUpdate = false;

            var query = queryUpdateEstatus();

            List<IDataParameter> parameters = new List<IDataParameter>()
            {
                new SqlParameter("@Folio", folio),
                new SqlParameter("@Estatus", estatus)
            };

            int rowAffect = connectionSql.nonQuery(query, parameters);
            isUpdate = rowAffect > 0;
            return isUpdate;
        }

        /// <summary>
        /// Through the LEFT JOIN, a line with no matching header still yields a row, with a NULL
        /// Folio. The ERP_DIEZ database name is written literally here rather than taken from
        /// FormatTableDatabase.
        /// </summary>
        string queryGetFolios(string ids)
        {
            string sql = "";
            sql += "SELECT DISTINCT R.Folio AS Folio FROM ERP_DIEZ..Reparticiones_Productos RP ";
            sql += "LEFT JOIN ERP_DIEZ..Reparticiones R ";
            sql += "ON R.id = RP.ReparticionId ";
            sql += $"WHERE RP.Id IN ({ids})";
            return sql;
        }

        /// <summary>
        /// Returns every header whatever its Estatus, cancelled ones included; Partidas are not
        /// loaded.
        /// </summary>
        public IEnumerable<AltaReparticionMercancia> getAll()
        {
            var query = queryGetAll();
            var reparticiones = new List<AltaReparticionMercancia>();

            connectionSql.query(query, dataReader =>
            {
                var reparticion = new AltaReparticionMercancia();
                readReparticion(dataReader, reparticion);

                reparticiones.Add(reparticion);
            });

            return reparticiones;
        }

        /// <summary>
        /// Returns only headers with this folio whose Estatus is not 'C'. A folio whose only header
        /// is cancelled gives an empty list.
        /// </summary>
        public IEnumerable<AltaReparticionMercancia> getBy(string folio)
        {
            var query = queryGetBy(folio);
            var parameters = new List<IDataParameter>()
            {
                new SqlParameter("@Folio", folio)
            };
            var reparticiones = new List<AltaReparticionMercancia>();

            connectionSql.query(query, dataReader =>
            {
                var reparticion = new AltaReparticionMercancia();
                readReparticion(dataReader, reparticion);

                reparticiones.Add(reparticion);
            }, parameters);

            return reparticiones;
        }

        /// <summary>
        /// Returns the lines of every header with this folio. The query filters on folio only, so
        /// lines of cancelled headers are included.
        /// </summary>
        public IEnumerable<AltaReparticionMercancia_Producto> getProductosBy(string folio)
        {
            var query = queryGetProductosBy();
            var parameters = new List<IDataParameter>()
            {
                new SqlParameter("@Folio", folio)
            };

            var productos = new List<AltaReparticionMercancia_Producto>();

            connectionSql.query(query, dataReader =>
            {
                var producto = new AltaReparticionMercancia_Producto();
                readProducto(dataReader, producto);

                productos.Add(producto);
            }, parameters);

            return productos;
        }

        /// <summary>
        /// cveDoc must not be null because Trim is called on it. The trimmed value is compared with
        /// LTRIM(O.CVE_DOC), so leading spaces on either side do not block a match, and SQL
        /// Server's = ignores trailing spaces. Returns true when the count is above zero.
        /// </summary>
        public bool ordenConCompra(string cveDoc)
        {
            var query = queryOrdenIsPendiente();
            var parameters = new List<IDataParameter>()
            {
                new SqlParameter("@CVE_DOC", cveDoc.Trim()),
            };

            bool isSurtida = false;
            connectionSql.query(query, dataReader =>
            {
                var count = dataReader.parseToInt("COUNT");
                isSurtida = count > 0;
            }, parameters);

            return isSurtida;          
        }

        /// <summary>
        /// Column names must match the Reparticiones table; the SELECT R.* and SELECT * queries
        /// supply them.
        /// </summary>
        void readReparticion(IDataReader dataReader, AltaReparticionMercancia reparticion)
        {
            reparticion.Id = dataReader.parseToInt("Id");
            reparticion.OrdenSae = dataReader.parseToString("OrdenSae");
            reparticion.Folio = dataReader.parseToString("Folio");
            reparticion.Proveedor = dataReader.parseToString("Proveedor");            
            reparticion.FechaElaboracion = dataReader.parseToDate("FechaElaboracion");
            reparticion.Observaciones = dataReader.parseToString("Observaciones");
            reparticion.Estatus = dataReader.parseToString("Estatus");
            reparticion.FechaCancelacion = dataReader.parseToDate("FechaCancelacion");
        }
        
        /// <summary>
        /// Reads the line columns returned by queryGetProductosBy's P.* select.
        /// </summary>
        void readProducto(IDataReader dataReader, AltaReparticionMercancia_Producto producto)
        {
            producto.Id = dataReader.parseToInt("Id");
            producto.Producto = dataReader.parseToString("Producto");
            producto.Descripcion = dataReader.parseToString("Descripcion");
            producto.CantidadCM = dataReader.parseToFloat("CantidadCM");
            producto.CantidadCB = dataReader.parseToFloat("CantidadCB");
            producto.CantidadFM = dataReader.parseToFloat("CantidadFM");
            producto.CantidadCMPXR = dataReader.parseToFloat("CantidadCMPXR");
            producto.CantidadCBPXR = dataReader.parseToFloat("CantidadCBPXR");
            producto.CantidadFMPXR = dataReader.parseToFloat("CantidadFMPXR");
            producto.UnidadMedida = dataReader.parseToString("UnidadMedida");
            producto.UltimoCostoPorUnidad = dataReader.parseToFloat("UltimoCostoPorUnidad");
        }

        string querySavePartida()
        {
            // The column list and the VALUES list pair up by position, so both must keep the same
            // order.
            var table = FormatTableDatabase.getTableErp("Reparticiones_Productos");

            string sql = "";
            sql += $"INSERT INTO {table}";
            sql += "(ReparticionId, Producto, Descripcion, CantidadCM, CantidadCB, CantidadFM, CantidadCMPXR, CantidadCBPXR, CantidadFMPXR,  UnidadMedida, UnidadEmpaque, UltimoCostoPorUnidad, UltimoCostoPorCaja)";
            sql += "VALUES(@ReparticionId, @Producto, @Descripcion, @CantidadCM, @CantidadCB, @CantidadFM, @CantidadCMPXR, @CantidadCBPXR, @CantidadFMPXR, @UnidadMedida, @UnidadEmpaque, @UltimoCostoPorUnidad, @UltimoCostoPorCaja)";
            return sql;
        }

        string queryGetAll()
        {
            var table = FormatTableDatabase.getTableErp("Reparticiones");

            String sql = $"SELECT*FROM {table}";
            return sql;
        }

        string queryGetBy(string folio)
        {
            var table = FormatTableDatabase.getTableErp("Reparticiones");

            String sql = "";
            sql += $"SELECT R.* FROM {table} R ";
            // 'C' is the status that updateAsCancel writes, so cancelled headers never reach
            // readReparticion through this query.
            sql += "WHERE R.Folio=@Folio AND R.ESTATUS != 'C' ";

            return sql;
        }

        string queryOrdenIsPendiente()
        {
            var table1 = FormatTableDatabase.getTableSae("COMPC");
            var table2 = FormatTableDatabase.getTableSae("COMPC");

            string sql = "";
            // The C.STATUS = 'E' test in WHERE discards rows where the LEFT JOIN found no COMPC
            // match, so an order with no COMPC row whose DOC_ANT equals its CVE_DOC counts as 0.
            // COMPO01 is named directly, not through FormatTableDatabase.
            sql += "SELECT COUNT(*) AS COUNT FROM SAE70Empre01..COMPO01 O ";
            sql += $"LEFT JOIN {table1} C ON O.CVE_DOC = C.DOC_ANT ";
            sql += "WHERE LTRIM(O.CVE_DOC) = @CVE_DOC AND O.STATUS = 'E' AND C.STATUS = 'E' ";
            return sql;
        }

        string queryGetProductosBy()
        {
            var table1 = FormatTableDatabase.getTableErp("Reparticiones");
            var table2 = FormatTableDatabase.getTableErp("Reparticiones_Productos");

            string sql = "";
            sql += $"SELECT P.* FROM {table1} R ";
            sql += $"LEFT JOIN {table2} P ON R.Id = P.ReparticionId ";
            // P.Id IS NOT NULL drops the null-filled rows the LEFT JOIN makes for headers without
            // lines, so only real lines reach readProducto.
            sql += "WHERE R.Folio=@Folio AND P.Id IS NOT NULL ";
            return sql;
        }

        string querySave()
        {
            var table = FormatTableDatabase.getTableErp("Reparticiones");

            // The text has no OUTPUT clause or SCOPE_IDENTITY, so the id that save receives
            // depends on how nonQueryScalar runs this insert.
            String sql =
                $"INSERT INTO {table}" +
                $"(Folio,Proveedor,FechaElaboracion,Observaciones,Estatus,FechaCancelacion,OrdenSae)" +
                 $" VALUES(@Folio,@Proveedor,@FechaElaboracion,@Observaciones,@Estatus,@FechaCancelacion,@OrdenSae)";
            return sql;
        }

        string queryLastId()
        {
            var table = FormatTableDatabase.getTableErp("Reparticiones");

            string sql = "";
            sql += $"SELECT TOP 1 Id FROM {table} ORDER BY ID DESC";
            return sql;
        }
        
        string queryUpdateAsCancel()
        {
            var table = FormatTableDatabase.getTableErp("Reparticiones");
            return $"UPDATE {table} SET Estatus='C', FechaCancelacion=@FechaCancelacion WHERE Id=@Id";
        }

        string queryUpdateEstatus()
        {
            var table = FormatTableDatabase.getTableErp("Reparticiones");

            string sql = "";
            sql += $"UPDATE {table} SET Estatus=@Estatus WHERE Folio=@Folio";
            return sql;
        }
    }
}
