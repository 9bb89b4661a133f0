/*
 * Reads and writes transfer-notice headers and their line items in the ERP's linked
 * TraspasosConsolidados and TraspasosConsolidadosPartidas tables. All access goes through an
 * ISqlConnectionDB: its query method calls back once per row, and its nonQuery method returns the
 * affected-row count. Each public method pairs with a private builder that gets the linked table
 * name from FormatTableDatabase and returns SQL text, and readerTraspaso maps a row to an
 * AltaTraspasoSae for every header read. save inserts a header, looks up its new Id by folio with
 * getLastId, and only then inserts the line items against that Id. update, updateAsCancel and
 * exist work on rows by UUID, while getAll and count filter by the default warehouse, which is
 * read from configuration on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using static Model.Entities.AltaTraspasoSae;

namespace Model.Concrete
{
    /// <summary>
    /// save, savePartida, update and exist catch database errors, log them to the console and
    /// report false. The read methods, count and updateAsCancel have no handler, so their
    /// exceptions reach the caller.
    /// </summary>
    public class SqlAltaTraspasoNotificacionesSaeRepository : IAltaTraspasoSaeRepository
    {
        /// <summary>
        /// This one connection serves every query and write here. getClaveAlmacen is the exception:
        /// it reads configuration through its own SqlConfiguracionRepository.
        /// </summary>
        private ISqlConnectionDB connectionSql;
        /// <summary>
        /// SUCCESS and PENDING are the integer values of the ProcesadoConExito column: 1 once
        /// processed, 0 while pending. queryUpdate writes them and queryCount filters on PENDING.
        /// </summary>
        private int SUCCESS = 1;
        private int PENDING = 0;
        /// <summary>
        /// When no connection is injected, a default SqlConnectionDB is created, so passing a test
        /// double is the only way to redirect the queries. The chosen connection is echoed to the
        /// console.
        /// </summary>
        public SqlAltaTraspasoNotificacionesSaeRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
            Console.WriteLine("SqlConncection SqlAltaTraspasos: " + this.connectionSql);
        }

        /// <summary>
        /// Returns headers for one destination warehouse whose Fecha lies between from and to. SQL
        /// BETWEEN includes both ends, so a row dated exactly at to is returned. All three values
        /// travel as parameters, not as SQL text.
        /// </summary>
        public IEnumerable<AltaTraspasoSae> getByDateRange(int almacenDestino, DateTime from, DateTime to)
        {
            List<AltaTraspasoSae> traspasos = new List<AltaTraspasoSae>();
            string query = querySelectBy();
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@from", from));
            parameters.Add(new SqlParameter("@to", to));
            parameters.Add(new SqlParameter("@almacenDestino", almacenDestino));

            // The callback runs once per row, and each row becomes a new object in row order. If
            // nothing matches, the list comes back empty, never null.
            connectionSql.query(query, (dataReader) =>
            {
                AltaTraspasoSae traspaso = new AltaTraspasoSae();
                readerTraspaso(traspaso, dataReader);
                traspasos.Add(traspaso);
            }, parameters);
            return traspasos;
        }

        /// <summary>
        /// Lists headers for this installation's default warehouse whose Estatus is pending or in
        /// process. The filter is built by querySelect(int).
        /// </summary>
        public IEnumerable<AltaTraspasoSae> getAll()
        {
            // If configuration or its multi-warehouse section is missing, this is 0, and the query
            // then looks for NumeroAlmacenDestino=0.
            int almacen = getClaveAlmacen();
            string query = querySelect(almacen);

            List<AltaTraspasoSae> traspasos = new List<AltaTraspasoSae>();
            connectionSql.query(query, (dataReader) =>
            {
                AltaTraspasoSae traspaso = new AltaTraspasoSae();
                readerTraspaso(traspaso, dataReader);                
                traspasos.Add(traspaso);
            },null);
            return traspasos;
        }

        /// <summary>
        /// Returns every header in the linked table, with no warehouse or status filter, mapped the
        /// same way as the filtered reads.
        /// </summary>
        public IEnumerable<AltaTraspasoSae> getConciliaciones()
        {
            string query = querySelect();

            List<AltaTraspasoSae> traspasos = new List<AltaTraspasoSae>();
            connectionSql.query(query, (dataReader) =>
            {
                AltaTraspasoSae traspaso = new AltaTraspasoSae();
                readerTraspaso(traspaso, dataReader);
                traspasos.Add(traspaso);
            }, null);
            return traspasos;
        }

        /// <summary>
        /// Fills the header from a SELECT * row by column name, so renaming a column in the linked
        /// table breaks this mapping. The same mapping serves getByDateRange, getAll and
        /// getConciliaciones.
        /// </summary>
        private void readerTraspaso(AltaTraspasoSae traspaso, IDataReader dataReader)
        {
            traspaso.Id = MyHelpers.parseToInt(dataReader, "Id");
            traspaso.Numero = MyHelpers.parseToInt(dataReader, "Numero");
            traspaso.Descripcion = MyHelpers.parseToString(dataReader, "Descripcion");
            traspaso.Tipo = MyHelpers.parseToString(dataReader, "Tipo");
            traspaso.FolioDocumento = MyHelpers.parseToString(dataReader, "FolioDocumento");
            traspaso.Fecha = MyHelpers.parseToDate(dataReader, "Fecha");
            traspaso.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NumeroAlmacen");
            traspaso.Sucursal = MyHelpers.parseToString(dataReader, "Sucursal");
            traspaso.NumeroAlmacenDestino = MyHelpers.parseToInt(dataReader, "NumeroAlmacenDestino");
            traspaso.TipoDocumento = MyHelpers.parseToString(dataReader, "TipoDocumento");
            traspaso.Estatus = MyHelpers.parseToString(dataReader, "Estatus");
            traspaso.FechaCancelado = MyHelpers.parseToDate(dataReader, "FechaCancelado");
            traspaso.UUID = MyHelpers.parseToString(dataReader, "UUID");
            traspaso.IdRecepcion = MyHelpers.parseToInt(dataReader, "IdRecepcion");
            traspaso.Observaciones = MyHelpers.parseToString(dataReader, "Observaciones");
            // The Importe column is read into TotalDocumento, while save writes that column from
            // the Importe property, so a header read back carries the amount under TotalDocumento.
            traspaso.TotalDocumento = MyHelpers.parseToFloat(dataReader, "Importe");
        }
        /// <summary>
        /// Returns the line items whose TraspasoId equals id. The id is an int formatted straight
        /// into the SQL text. UnidadEmpaque and PrecioVenta are saved but not read back here.
        /// </summary>
        public IEnumerable<AltaTraspasoSae_Partida> getPartidas(int id)
        {
            string query = querySelectPartidas(id);
            List<AltaTraspasoSae_Partida> partidas = new List<AltaTraspasoSae_Partida>();
            connectionSql.query(query, (dataReader) =>
            {
                AltaTraspasoSae_Partida partida = new AltaTraspasoSae_Partida();
                partida.Id = MyHelpers.parseToInt(dataReader, "Id");
                partida.Producto = MyHelpers.parseToString(dataReader, "Producto");
                partida.Descripcion = MyHelpers.parseToString(dataReader, "Descripcion");
                partida.Cantidad = MyHelpers.parseToFloat(dataReader, "Cantidad");
                partida.UnidadMedida = MyHelpers.parseToString(dataReader, "UnidadMedida");
                partida.CostoPorUnidad = MyHelpers.parseToFloat(dataReader, "CostoPorUnidad");
                partida.NumeroAlmacen = MyHelpers.parseToInt(dataReader, "NumeroAlmacen");
                partida.Departamento = MyHelpers.parseToString(dataReader, "Departamento");
                partida.Precio = MyHelpers.parseToFloat(dataReader, "Precio");
                partidas.Add(partida);
            },null);
            return partidas;
        }
        
        /// <summary>
        /// Inserts the header, then its line items, and returns true only when all of them were
        /// stored. A failure at any step is logged and returned as false rather than thrown.
        /// </summary>
        public bool save(AltaTraspasoSae traspaso)
        {
            bool success = false;
            try
            {
                string sql = querySave();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@Numero", traspaso.Numero));
                parameters.Add(new SqlParameter("@Descripcion", traspaso.Descripcion));
                parameters.Add(new SqlParameter("@Tipo", traspaso.Tipo));
                parameters.Add(new SqlParameter("@FolioDocumento", traspaso.FolioDocumento));
                parameters.Add(new SqlParameter("@Fecha", traspaso.Fecha));
                parameters.Add(new SqlParameter("@NumeroAlmacen", traspaso.NumeroAlmacen));
                parameters.Add(new SqlParameter("@Sucursal", traspaso.Sucursal));
                parameters.Add(new SqlParameter("@NumeroAlmacenDestino", traspaso.NumeroAlmacenDestino));
                parameters.Add(new SqlParameter("@TipoDocumento", traspaso.TipoDocumento));
                // The bool becomes 1 or 0, the same values as SUCCESS and PENDING.
                parameters.Add(new SqlParameter("@ProcesadoConExito", traspaso.ProcesadoConExito ? 1 : 0));
                parameters.Add(new SqlParameter("@FechaProcesado", traspaso.FechaProcesado));
                // Every new header is stored as pending, whatever its Estatus property holds.
                // update later moves it to success.
                parameters.Add(new SqlParameter("@Estatus", E_PENDING));
                parameters.Add(new SqlParameter("@Observaciones", traspaso.Observaciones));
                parameters.Add(new SqlParameter("@Importe", traspaso.Importe));
                parameters.Add(new SqlParameter("@UUID", traspaso.UUID));
                int registrosAfectados = connectionSql.nonQuery(sql, parameters);

                // This throw is caught by the handler below, so a zero-row insert ends as a logged
                // false, not an exception.
                if (registrosAfectados <= 0)
                {
                    throw new Exception("Error al insertar traspaso en el servidor remoto (CEDIS)");
                }
                // The new row's Id is found by looking it up again by FolioDocumento. When several
                // rows share the folio, the highest Id wins. When none match, the
                // value stays 0 and no line items are saved.
                int traspasoId = getLastId(traspaso.FolioDocumento);
                Console.WriteLine("Sql"+sql);
                Console.WriteLine("LastId:" + traspasoId);
                // The header insert has already succeeded at this point. Each line item is saved
                // on its own, and success means that the header was stored, its Id was found and
                // every line item was saved.
                if ( traspasoId > 0)
                {
                    success= true;
                    // If Partidas is null, the foreach throws; the catch turns that into false
                    // even though the header row already exists.
                    foreach (AltaTraspasoSae_Partida partida in traspaso.Partidas)
                    {
                        // savePartida is called before the && so that one failed line item does
                        // not skip the rest. For example, three items with the second failing
                        // still run three inserts and end with false.
                        success = savePartida(traspasoId, partida) && success;
                    }                 
                }   
            }
            catch (Exception error)
            {
                success = false;
                Console.WriteLine(string.Format("Error: {0}", error));
            }
            return success;
        }

        private int getLastId(string folioDocumento)
        {
            string sql = queryLastId();
            List<IDataParameter> parameters = new List<IDataParameter>();
            int lastId = 0;
            parameters.Add(new SqlParameter("FolioDocumento", folioDocumento));
            // The callback runs once per returned row and overwrites lastId each time; rows come
            // ordered by Id, so the result is the highest Id.
            connectionSql.query(sql,(dataReader) =>
            {
                lastId = MyHelpers.parseToInt(dataReader, "Id");
            }, parameters);
            return lastId;
        }

        /// <summary>
        /// Inserts one line item under the given header Id. It returns true only when a row was
        /// affected, and reports errors as false so save can go on to the next item.
        /// </summary>
        private bool savePartida(int traspasoId, AltaTraspasoSae_Partida partida)
        {
            bool success = false;
            try
            {
                string sql = querySavePartida();
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@TraspasoId", traspasoId));
                parameters.Add(new SqlParameter("@Producto", partida.Producto));
                parameters.Add(new SqlParameter("@Cantidad", partida.Cantidad));
                parameters.Add(new SqlParameter("@UnidadMedida", partida.UnidadMedida));
                parameters.Add(new SqlParameter("@CostoPorUnidad", partida.CostoPorUnidad));
                parameters.Add(new SqlParameter("@NumeroAlmacen", partida.NumeroAlmacen));
                parameters.Add(new SqlParameter("@Descripcion", partida.Descripcion));
                parameters.Add(new SqlParameter("@UnidadEmpaque", partida.UnidadEmpaque));
                parameters.Add(new SqlParameter("@Departamento", partida.Departamento));
                parameters.Add(new SqlParameter("@Precio", partida.Precio));
                // TotalPrecio is stored in the PrecioVenta column, and Precio in the Precio
                // column.
                parameters.Add(new SqlParameter("@PrecioVenta", partida.TotalPrecio));
                int registrosAfectados = connectionSql.nonQuery(sql, parameters);
                success = registrosAfectados > 0;
            }
            catch (Exception error)
            {
                success = false;
                Console.WriteLine(string.Format("Error: {0}", error));
            }
            return success;
        }
        /// <summary>
        /// Sets the processing result on the header with the matching UUID. It returns false both
        /// when no row matches and when the update throws, so callers cannot tell the two apart.
        /// </summary>
        public bool update(AltaTraspasoSae traspaso)
        {
            bool success = false;
            try
            {
                // The status values and the Id are built into the SQL text by queryUpdate; only
                // the UUID is sent as a parameter.
                string sql = queryUpdate(traspaso);
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@UUID", traspaso.UUID));
                int registrosAfectados = connectionSql.nonQuery(sql, parameters);
                success = registrosAfectados > 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error al actualizar el traspaso:" + e);
            }
            return success;
        }

        /// <summary>
        /// Counts notices with the given UUID (the folio is the receiving side's, so it is not
        /// compared). Errors are logged and reported as false.
        /// </summary>
        public bool exist(string uUID, string folioDocumento)
        {
            bool exist = false;
            try
            {
                string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
                string sql = string.Format("SELECT COUNT(*) AS Count FROM {0} WHERE UUID=@UUID", linkedTable);
                List<IDataParameter> parameters = new List<IDataParameter>();
                // ADO.NET does not send a SqlParameter whose Value is null, so a null UUID is
                // passed as DBNull.Value to keep the parameter in the command.
                parameters.Add(new SqlParameter("@UUID", uUID ?? (object)DBNull.Value));
                connectionSql.query(sql, (dataReader) =>
                {
                    // COUNT(*) returns a single row, so this callback runs once and exist becomes
                    // true for a count of 1 or more.
                    exist = MyHelpers.parseToInt(dataReader, "Count") > 0;
                }, parameters);
            }
            catch (Exception error)
            {
                Console.WriteLine(string.Format("Error: {0}", error));
            }
            return exist;
        }

        /// <summary>
        /// Marks the header with this UUID as cancelled and stamps FechaCancelado. It returns
        /// whether any row changed. Unlike update, it has no handler, so errors propagate.
        /// </summary>
        public bool updateAsCancel(AltaTraspasoSae traspaso)
        {
            bool success = false;
            string sql = queryUpdateAsCancel(traspaso);
            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@UUID", traspaso.UUID));
            int registrosAfectados = connectionSql.nonQuery(sql, parameters);
            success = registrosAfectados > 0;            
            return success;
        }
        /// <summary>
        /// Counts headers for the default warehouse with ProcesadoConExito=0. This is a different
        /// filter from getAll, which selects by Estatus, so the two can disagree for a row whose
        /// Estatus and ProcesadoConExito don't match.
        /// </summary>
        public int count()
        {
            int almacen = getClaveAlmacen();
            string query = queryCount(almacen);

            int count =0;
            connectionSql.query(query, (dataReader) =>
            {
                    count = MyHelpers.parseToInt(dataReader, "Count");
            },null);
            return count;
        }

        /// <summary>
        /// Builds a new configuration repository on each call, so getAll and count each make an
        /// extra configuration read.
        /// </summary>
        private int getClaveAlmacen()
        {
            SqlConfiguracionRepository configuracionRepository = new SqlConfiguracionRepository();
            Configuracion configuracion = configuracionRepository.getConfiguracion();
            ConfiguracionMultialmacen configuracionMultialmacen = configuracion?.ConfiguracionMultialmacen;
            int almacen = configuracionMultialmacen?.AlmacenDefault ?? 0;
            return almacen;
        }

        /// <summary>
        /// The column list and the VALUES list are matched by position. A new column needs an entry
        /// in both and a matching parameter in save.
        /// </summary>
        private string querySave()
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            string baseSql = "";
            baseSql += string.Format("INSERT INTO {0}", linkedTable);
            baseSql += "(Numero,Descripcion,Tipo,FolioDocumento,Fecha,NumeroAlmacen,Sucursal,NumeroAlmacenDestino,TipoDocumento,ProcesadoConExito,Estatus,UUID,Observaciones,Importe)";
            baseSql += "VALUES(@Numero,@Descripcion,@Tipo,@FolioDocumento,@Fecha,@NumeroAlmacen,@Sucursal,@NumeroAlmacenDestino,@TipoDocumento,@ProcesadoConExito,@Estatus,@UUID,@Observaciones,@Importe)";
            return baseSql;
        }

        private string querySavePartida()
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidadosPartidas");
            string baseSql = "";
            baseSql += string.Format("INSERT INTO {0}", linkedTable);
            baseSql += "(TraspasoId, Producto, Cantidad, UnidadMedida, CostoPorUnidad, NumeroAlmacen,Descripcion,UnidadEmpaque,Departamento,Precio,PrecioVenta)";
            baseSql += "VALUES(@TraspasoId, @Producto, @Cantidad, @UnidadMedida, @CostoPorUnidad, @NumeroAlmacen, @Descripcion, @UnidadEmpaque, @Departamento, @Precio, @PrecioVenta)";
            return baseSql;
        }

        private string queryUpdate(AltaTraspasoSae traspasoSae)
        {

            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            int processSuccess = traspasoSae.ProcesadoConExito ? SUCCESS : PENDING;
            string estatus = traspasoSae.ProcesadoConExito ? E_SUCCESS : E_PENDING;
            string baseSql = "";
            // Example: ProcesadoConExito true and Id 42 give "SET ProcesadoConExito=1,
            // Estatus='<E_SUCCESS>', IdRecepcion=42". When it is false, the values are 0 and
            // E_PENDING.
            baseSql += string.Format("UPDATE {0} SET ProcesadoConExito={1}, Estatus='{2}', IdRecepcion={3} ", linkedTable, processSuccess, estatus, traspasoSae.Id);
            // FechaProcesado is stamped with the server time only on success. A pending update
            // leaves any earlier date unchanged.
            if (processSuccess.Equals(SUCCESS))
            {
                baseSql += ",FechaProcesado=GETDATE() ";
            }
            baseSql += "WHERE UUID=@UUID";
            return baseSql;
        }

        private string queryUpdateAsCancel(AltaTraspasoSae traspasoSae)
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            string baseSql = "";
            // Only Estatus and FechaCancelado change. ProcesadoConExito keeps its value, so
            // queryCount can still count a cancelled row whose ProcesadoConExito is 0.
            baseSql += string.Format("UPDATE {0} SET Estatus='{1}', FechaCancelado=GETDATE() ", linkedTable, E_CANCEL);
            baseSql += "WHERE UUID=@UUID";
            return baseSql;
        }
        private string querySelect(int almacen)
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            // Example: almacen 3 gives "WHERE NumeroAlmacenDestino=3 AND (Estatus='<E_PENDING>' OR
            // Estatus='<E_PROCESS>')". Both status constants come from AltaTraspasoSae through the
            // using static import.
            string sql = string.Format("SELECT * FROM {0} WHERE NumeroAlmacenDestino={1} AND (Estatus='{2}' OR Estatus='{3}')", linkedTable, almacen, E_PENDING, E_PROCESS);
            return sql;
        }

        private string querySelect()
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            // This overload has no WHERE clause and returns the whole table.
            string sql = string.Format("SELECT * FROM {0}", linkedTable);
            return sql;
        }

        private string querySelectPartidas(int traspasoId)
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidadosPartidas");
            // traspasoId is an int, so formatting it into the text yields only digits, for example
            // "WHERE TraspasoId=15".
            string sql = string.Format("SELECT * FROM {0} WHERE TraspasoId={1}", linkedTable, traspasoId);
            return sql;
        }

        private string queryCount(int almacen)
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            // The alias Count must match the column name that count reads.
            string sql = string.Format("SELECT COUNT(*) As Count FROM {0} WHERE NumeroAlmacenDestino={1} AND ProcesadoConExito={2}", linkedTable, almacen, PENDING);
            return sql;
        }

        private string querySelectBy()
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            // The placeholders are filled by the parameters built in getByDateRange, and their
            // names must match them exactly.
            string sql = string.Format("SELECT * FROM {0} WHERE NumeroAlmacenDestino=@almacenDestino AND Fecha BETWEEN @from AND @to", linkedTable);
            return sql;
        }
        /// <summary>
        /// Returns every row that has the folio, not only one; getLastId walks them all and keeps
        /// the last.
        /// </summary>
        private string queryLastId()
        {
            string linkedTable = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            string sql = string.Format("SELECT * FROM {0} WHERE FolioDocumento=@FolioDocumento ORDER BY Id", linkedTable);
            return sql;
        }
    }
}
