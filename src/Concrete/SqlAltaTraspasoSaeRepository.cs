/*
 * Reads and writes transfer headers and their line items in ERP tables through an
 * ISqlConnectionDB. SQL text comes from the private query methods, which take table names from
 * FormatTableDatabase. Result rows are mapped by readerTraspaso and readPartida inside the per-row
 * callbacks passed to connectionSql.query. save inserts the header first and uses the Id it gets
 * back to insert each line item through savePartida. getByDateRange reads all matching headers
 * before it loads their line items, using one extra query per header.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Model.Concrete
{
    public class SqlAltaTraspasoSaeRepository : IAltaTraspasoSaeRepository
    {
        /// <summary>
        /// Shared by every method; set once in the constructor and never replaced.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        /// <summary>
        /// A null or omitted argument creates a new SqlConnectionDB; any other value is used as
        /// given.
        /// </summary>
        public SqlAltaTraspasoSaeRepository(ISqlConnectionDB connectionSql = null)
        {
            if (connectionSql == null)
            {
                connectionSql = new SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Returns the line items of every transfer, with no filter. The callback runs once per
        /// row, and each run adds one mapped item.
        /// </summary>
        public List<AltaTraspasoSae_Partida> getPartidas()
        {
            var tableName = FormatTableDatabase.getTableErp("TraspasosPartidas");
            var sql = string.Format("SELECT * FROM {0}", tableName);
            var partidas = new List<AltaTraspasoSae_Partida>();
            connectionSql.query(sql, (dataReader) =>
            {
                var partida = new AltaTraspasoSae_Partida();
                readPartida(partida, dataReader);
                partidas.Add(partida);
            });
            return partidas;
        }
        
        /// <summary>
        /// Returns the line item with the highest Id whose Producto matches cveArt, or null when
        /// none matches. A null cveArt throws at Trim.
        /// </summary>
        public AltaTraspasoSae_Partida getLastBy(string cveArt)
        {
            var tableName = FormatTableDatabase.getTableErp("TraspasosPartidas");
            // cveArt is trimmed on both sides, but only leading blanks are stripped from the
            // column. A stored "ABC " therefore does not match "ABC".
            var sql = string.Format("SELECT top 1 * FROM {0} WHERE ltrim(Producto)=@Producto ORDER BY Id DESC", tableName);
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@Producto", cveArt.Trim()));
            AltaTraspasoSae_Partida partida = null;
            // TOP 1 lets the callback run at most once, so partida stays null when no row comes
            // back.
            connectionSql.query(sql, (dataReader) =>
            {
                partida = new AltaTraspasoSae_Partida();
                readPartida(partida, dataReader);
            }, parameters);
            return partida;
        }

        /// <summary>
        /// Returns headers whose NumeroAlmacenDestino equals almacenDestino and whose Fecha lies
        /// between from and to, both ends included. Line items are attached to each header.
        /// </summary>
        public IEnumerable<AltaTraspasoSae> getByDateRange(int almacenDestino, DateTime from, DateTime to)
        {
            var traspasos = new List<AltaTraspasoSae>();
            var sql = querySelectBy();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@from", from.toFormatSAE()));
            parameters.Add(new SqlParameter("@to", to.toFormatSAE()));
            parameters.Add(new SqlParameter("@NumeroAlmacenDestino", almacenDestino));

            // The placeholders in the SQL text are replaced by literals. For example,
            // almacenDestino 3 gives "NumeroAlmacenDestino = 3", and each date becomes its
            // toFormatSAE text in single quotes.
            sql = sql.Replace("@from", string.Format("'{0}'", from.toFormatSAE()));
            sql = sql.Replace("@to", string.Format("'{0}'", to.toFormatSAE()));
            sql = sql.Replace("@NumeroAlmacenDestino", string.Format("{0}", almacenDestino));
            Console.WriteLine("sql: " + sql);
            connectionSql.query(sql, (dataReader) => {
                var traspaso = new AltaTraspasoSae();
                readerTraspaso(traspaso, dataReader);
                traspasos.Add(traspaso);
            }, parameters);

            // Runs after all headers are read, so each header's line items come from a separate
            // query.
            this.readPartidas(traspasos);

            return traspasos;
        }

        /// <summary>
        /// Uses the joined query from querySelect, so processing status and dates come from the
        /// consolidated table. Line items are not loaded here.
        /// </summary>
        public IEnumerable<AltaTraspasoSae> getAll()
        {
            var sql = querySelect();
            var traspasos = new List<AltaTraspasoSae>();
            connectionSql.query(sql, (dataReader) =>
            {
                var traspaso = new AltaTraspasoSae();
                readerTraspaso(traspaso, dataReader);
                traspasos.Add(traspaso);
            });
            return traspasos;
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check before enumerating.
        /// </summary>
        public IEnumerable<AltaTraspasoSae> getConciliaciones()
        {
            return null;
        }

        #region Privates

        /// <summary>
        /// Adds every line item stored under each header's Id to that header's Partidas. With n
        /// headers this runs n queries.
        /// </summary>
        private void readPartidas(List<AltaTraspasoSae> traspasos)
        {
            foreach (var traspaso in traspasos)
            {
                var partidas = getPartidas(traspaso.Id).ToList<AltaTraspasoSae_Partida>();
                partidas.ForEach(p => traspaso.Partidas.Add(p));
            }
        }

        /// <summary>
        /// The Importe column is read into TotalDocumento. ProcesadoConExito defaults to false when
        /// the column cannot be read as a bool.
        /// </summary>
        private void readerTraspaso(AltaTraspasoSae traspaso, IDataReader dataReader)
        {
            traspaso.Id = dataReader.parseToInt("Id");
            traspaso.Numero = dataReader.parseToInt("Numero");
            traspaso.Descripcion = dataReader.parseToString("Descripcion");
            traspaso.Tipo = dataReader.parseToString("Tipo");
            traspaso.FolioDocumento = dataReader.parseToString("FolioDocumento");
            traspaso.Fecha = dataReader.parseToDate("Fecha");
            traspaso.NumeroAlmacen = dataReader.parseToInt("NumeroAlmacen");
            traspaso.Sucursal = dataReader.parseToString("Sucursal");
            traspaso.NumeroAlmacenDestino = dataReader.parseToInt("NumeroAlmacenDestino");
            traspaso.TipoDocumento = dataReader.parseToString("TipoDocumento");
            traspaso.ProcesadoConExito = dataReader.parseToBool("ProcesadoConExito", false);
            traspaso.FechaProcesado = dataReader.parseToDate("FechaProcesado");
            traspaso.Estatus = dataReader.parseToString("Estatus");
            traspaso.FechaCancelado = dataReader.parseToDate("FechaCancelado");
            traspaso.TotalDocumento = dataReader.parseToFloat("Importe");
            traspaso.UUID = dataReader.parseToString("UUID");
        }

        /// <summary>
        /// Returns the line items whose TraspasoId equals id, or an empty list when none exist.
        /// </summary>
        public IEnumerable<AltaTraspasoSae_Partida> getPartidas(int id)
        {
            var sql = querySelectPartidas(id);
            var partidas = new List<AltaTraspasoSae_Partida>();
            connectionSql.query(sql, (dataReader) =>
            {
                var partida = new AltaTraspasoSae_Partida();
                readPartida(partida, dataReader);
                partidas.Add(partida);
            });
            return partidas;
        }

        /// <summary>
        /// Maps only these columns. TraspasoId and PrecioVenta are not read back into the item.
        /// </summary>
        private void readPartida(AltaTraspasoSae_Partida partida, IDataReader dataReader)
        {
            partida.Id = dataReader.parseToInt("Id");
            partida.Producto = dataReader.parseToString("Producto");
            partida.Descripcion = dataReader.parseToString("Descripcion");
            partida.Cantidad = dataReader.parseToFloat("Cantidad");
            partida.UnidadMedida = dataReader.parseToString("UnidadMedida");
            partida.UnidadEmpaque = dataReader.parseToFloat("UnidadEmpaque");
            partida.CostoPorUnidad = dataReader.parseToFloat("CostoPorUnidad");
            partida.NumeroAlmacen = dataReader.parseToInt("NumeroAlmacen");
            partida.Departamento = dataReader.parseToString("Departamento");
            partida.Precio = dataReader.parseToFloat("Precio");
        }

        /// <summary>
        /// Inserts the header, then each line item under the new Id. Returns false when no Id comes
        /// back, when any line item is not inserted or when any exception is thrown. The exception is only written to the console.
        /// </summary>
        public bool save(AltaTraspasoSae traspaso)
        {
            bool saved = false;
            try
            {
                var sql = querySave();
                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@Numero", traspaso.Numero));
                parameters.Add(new SqlParameter("@Descripcion", traspaso.Descripcion));
                parameters.Add(new SqlParameter("@Tipo", traspaso.Tipo));
                parameters.Add(new SqlParameter("@FolioDocumento", traspaso.FolioDocumento));
                parameters.Add(new SqlParameter("@Fecha", traspaso.Fecha));
                parameters.Add(new SqlParameter("@NumeroAlmacen", traspaso.NumeroAlmacen));
                parameters.Add(new SqlParameter("@Sucursal", traspaso.Sucursal));
                parameters.Add(new SqlParameter("@NumeroAlmacenDestino", traspaso.NumeroAlmacenDestino));
                parameters.Add(new SqlParameter("@TipoDocumento", traspaso.TipoDocumento));
                parameters.Add(new SqlParameter("@FechaProcesado", traspaso.FechaProcesado));
                parameters.Add(new SqlParameter("@ProcesadoConExito", traspaso.ProcesadoConExito ? 1 : 0));
                // A new header is always stored as pending, whatever traspaso.Estatus holds.
                parameters.Add(new SqlParameter("@Estatus", AltaTraspasoSae.E_PENDING));
                // A date read back from a NULL column comes as MinValue, which SQL Server rejects.
                parameters.Add(new SqlParameter("@FechaCancelado", traspaso.FechaCancelado.HasValue && traspaso.FechaCancelado.Value != DateTime.MinValue ? (object)traspaso.FechaCancelado.Value : DBNull.Value));
                parameters.Add(new SqlParameter("@Observaciones", traspaso.Observaciones ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@Importe", traspaso.Importe));
                parameters.Add(new SqlParameter("@UUID", traspaso.UUID));

                // The returned Id is written to traspaso.Id even when it is 0 or less, and in that
                // case no line items are inserted.
                var id = connectionSql.nonQueryScalar(sql, parameters);
                traspaso.Id = id;
                if (id > 0)
                {
                    saved = true;
                    foreach (var partida in traspaso.Partidas)
                    {
                        // savePartida is called before the && check, so every line item is still
                        // attempted after one fails. With three items and the second failing, all
                        // three are tried and save returns false.
                        saved = savePartida(id, partida) && saved;
                    }
                }
                
            }catch(Exception ex)
            {
                saved = false;
                Console.WriteLine(string.Format("Error: {0}", ex.Message));
            }
            return saved;
        }

        /// <summary>
        /// Rewrites the header row with traspaso.Id; line items are left as they are. Returns true
        /// only if a row was changed.
        /// </summary>
        public bool update(AltaTraspasoSae traspaso)
        {
            bool updated = false;
            try
            {
                var tableTraspasos = FormatTableDatabase.getTableErp("Traspasos");
                // UUID and FechaCancelado are not in the SET list, so update keeps their stored
                // values.
                var sql = string.Format("UPDATE {0} SET Numero=@Numero,Descripcion=@Descripcion,Tipo=@Tipo,FolioDocumento=@FolioDocumento,Fecha=@Fecha,NumeroAlmacen=@NumeroAlmacen,Sucursal=@Sucursal,NumeroAlmacenDestino=@NumeroAlmacenDestino,TipoDocumento=@TipoDocumento,ProcesadoConExito=@ProcesadoConExito,FechaProcesado=@FechaProcesado,Estatus=@Estatus,Observaciones=@Observaciones,Importe=@Importe WHERE Id=@Id", tableTraspasos);
                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@Numero", traspaso.Numero));
                // ADO.NET does not send a parameter whose Value is null, so null strings are
                // replaced with DBNull.Value to write SQL NULL instead.
                parameters.Add(new SqlParameter("@Descripcion", traspaso.Descripcion ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@Tipo", traspaso.Tipo ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@FolioDocumento", traspaso.FolioDocumento ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@Fecha", traspaso.Fecha));
                parameters.Add(new SqlParameter("@NumeroAlmacen", traspaso.NumeroAlmacen));
                parameters.Add(new SqlParameter("@Sucursal", traspaso.Sucursal ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@NumeroAlmacenDestino", traspaso.NumeroAlmacenDestino));
                parameters.Add(new SqlParameter("@TipoDocumento", traspaso.TipoDocumento ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@ProcesadoConExito", traspaso.ProcesadoConExito ? 1 : 0));
                // An unset FechaProcesado (DateTime.MinValue) is stored as NULL.
                parameters.Add(new SqlParameter("@FechaProcesado", traspaso.FechaProcesado == DateTime.MinValue ? DBNull.Value : (object)traspaso.FechaProcesado));
                parameters.Add(new SqlParameter("@Estatus", traspaso.Estatus ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@Observaciones", traspaso.Observaciones ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@Importe", traspaso.Importe));
                parameters.Add(new SqlParameter("@Id", traspaso.Id));
                var count = connectionSql.nonQuery(sql, parameters);
                updated = count > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex.Message));
            }
            return updated;
        }

        /// <summary>
        /// Sets Estatus to E_CANCEL and FechaCancelado to the server's current time for the row
        /// with traspaso.Id. There is no try/catch, so exceptions reach the caller. Returns true
        /// only if a row changed.
        /// </summary>
        public bool updateAsCancel(AltaTraspasoSae traspaso)
        {
            var done = false;
            var sql = queryUpdateAsCancel(traspaso);
            var count = connectionSql.nonQuery(sql, null);
            done = count > 0;
            return done;
        }

        /// <summary>
        /// Returns the highest header Id, not a row count. With Ids 1, 2 and 5 it returns 5.
        /// Returns 0 when the table is empty or the query throws.
        /// </summary>
        public int count()
        {
            int count = 0;
            try
            {
                var sql = queryCount();
                connectionSql.query(sql, (dataReader) => {
                    count = dataReader.parseToInt("Id");
                });
            }catch(Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            
            return count;
        }

        /// <summary>
        /// True when at least one header has the given UUID. False when none does or when the query
        /// throws.
        /// </summary>
        public bool exist(string UUID,string folioDocumento)
        {
            bool exist = false;
            try
            {
                var sql = queryExist();
                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("UUID", UUID));
                connectionSql.query(sql, (dataReader) =>
                {
                    int count = dataReader.parseToInt("Count");
                    exist = count > 0 ? true : false;
                }, parameters);
            }catch(Exception ex)
            {
                Console.WriteLine("Error: "+ex);
            }
            return exist;
        }

        /// <summary>
        /// Inserts one line item linked to traspasoId and returns true when a row is inserted. On
        /// an exception it prints the error and returns false.
        /// </summary>
        private bool savePartida(int traspasoId, AltaTraspasoSae_Partida partida)
        {
            bool saved = false;
            try
            {
                var sql = querySavePartida();
                var parameters = new List<IDataParameter>();
                parameters.Add(new SqlParameter("@TraspasoId", traspasoId));
                parameters.Add(new SqlParameter("@Producto", partida.Producto));
                parameters.Add(new SqlParameter("@Descripcion", partida?.Descripcion ?? (object)DBNull.Value));
                parameters.Add(new SqlParameter("@Cantidad", partida.Cantidad));
                parameters.Add(new SqlParameter("@UnidadMedida", partida.UnidadMedida));
                parameters.Add(new SqlParameter("@UnidadEmpaque", partida.UnidadEmpaque));
                parameters.Add(new SqlParameter("@CostoPorUnidad", partida.CostoPorUnidad));
                parameters.Add(new SqlParameter("@NumeroAlmacen", partida.NumeroAlmacen));
                parameters.Add(new SqlParameter("@Departamento", partida.Departamento));
                parameters.Add(new SqlParameter("@Precio", partida.Precio));
                // The PrecioVenta column receives the item's TotalPrecio, not Precio.
                parameters.Add(new SqlParameter("@PrecioVenta", partida.TotalPrecio));

                var count = connectionSql.nonQuery(sql, parameters);
                saved = count > 0;
            }
            catch (Exception ex)
            {
                saved = false;
                Console.WriteLine(string.Format("Error: {0}", ex));
            }
            return saved;
        }

        /// <summary>
        /// The placeholders here are replaced with literal values in getByDateRange before the
        /// query runs.
        /// </summary>
        private string querySelectBy()
        {
            var tableTraspasos = FormatTableDatabase.getTableErp("Traspasos");
            var sql = string.Format("SELECT * FROM {0} WHERE NumeroAlmacenDestino = @NumeroAlmacenDestino AND Fecha BETWEEN @from AND @to", tableTraspasos);
            return sql;
        }

        /// <summary>
        /// The LEFT JOIN on UUID keeps headers with no consolidated row; their FechaProcesado,
        /// ProcesadoConExito, Estatus and FechaCancelado come back as NULL. The consolidated table
        /// name comes from getLinkedTableErp rather than getTableErp.
        /// </summary>
        private string querySelect()
        {
            var tableTraspasos = FormatTableDatabase.getTableErp("Traspasos");
            var tableTraspasosConsolidados = FormatTableDatabase.getLinkedTableErp("TraspasosConsolidados");
            string sql = "SELECT T.Id,T.Numero,T.Descripcion,T.Tipo,T.FolioDocumento,";
            sql += "T.Fecha,T.NumeroAlmacen,T.Sucursal,T.NumeroAlmacenDestino,T.TipoDocumento,T.Importe,";
            sql += "TC.FechaProcesado,TC.ProcesadoConExito,TC.Estatus,";
            sql += string.Format("TC.FechaCancelado,T.UUID FROM {0} T ", tableTraspasos);
            sql += string.Format("left join {0} TC ON T.UUID = TC.UUID", tableTraspasosConsolidados);
            Console.WriteLine(sql);
            return sql;
        }

        private string querySelectPartidas(int traspasoId)
        {
            var tablePart = FormatTableDatabase.getTableErp("TraspasosPartidas");
            // traspasoId is an int, so the formatted SQL holds only its digits.
            var sql = string.Format("SELECT * FROM {0} WHERE TraspasoId={1}", tablePart, traspasoId);
            return sql;
        }

        private string querySave()
        {
            var tableTraspasos = FormatTableDatabase.getTableErp("Traspasos");
            string sql = "";
            sql += string.Format("INSERT INTO {0}", tableTraspasos);
            // Id is not in the column list; save takes the header's Id from the value
            // nonQueryScalar returns.
            sql += "(Numero,Descripcion,Tipo,FolioDocumento,Fecha,NumeroAlmacen,Sucursal,NumeroAlmacenDestino,TipoDocumento,Estatus,UUID,Observaciones,Importe)";
            sql += "VALUES(@Numero,@Descripcion,@Tipo,@FolioDocumento,@Fecha,@NumeroAlmacen,@Sucursal,@NumeroAlmacenDestino,@TipoDocumento,@Estatus,@UUID,@Observaciones,@Importe)";
            return sql;
        }

        private string querySavePartida()
        {
            var tableTraspasos = FormatTableDatabase.getTableErp("TraspasosPartidas");
            string sql = "";
            sql += string.Format("INSERT INTO {0}", tableTraspasos);
            // TraspasoId ties each line item to the header Id produced by save.
            sql += "(TraspasoId, Producto, Descripcion, Cantidad, UnidadMedida,UnidadEmpaque, CostoPorUnidad, NumeroAlmacen,Departamento,Precio,PrecioVenta)";
            sql += "VALUES(@TraspasoId, @Producto, @Descripcion, @Cantidad, @UnidadMedida, @UnidadEmpaque, @CostoPorUnidad, @NumeroAlmacen, @Departamento, @Precio, @PrecioVenta)";
            return sql;
        }

        private string queryUpdateAsCancel(AltaTraspasoSae traspasoSae)
        {
            var tableTraspaso = FormatTableDatabase.getTableErp("Traspasos");
            var sql = "";
            // E_CANCEL is written inside single quotes, and GETDATE() uses the database server's
            // clock.
            sql += string.Format("UPDATE {0} SET Estatus='{1}', FechaCancelado=GETDATE() ", tableTraspaso, AltaTraspasoSae.E_CANCEL);
            sql += string.Format("WHERE Id={0}", traspasoSae.Id);
            return sql;
        }

        private string queryExist()
        {
            var tableTraspaso = FormatTableDatabase.getTableErp("Traspasos");
            var sql = "";
            // The Count alias is the column name that exist reads.
            sql = string.Format("SELECT COUNT(*) AS Count FROM {0} WHERE UUID=@UUID", tableTraspaso);
            return sql;
        }

        private string queryCount()
        {
            var tableTraspaso = FormatTableDatabase.getTableErp("Traspasos");
            var sql = "";
            // TOP 1 with a descending order yields the single largest Id, which count returns.
            sql = string.Format("SELECT TOP 1 Id FROM {0} ORDER BY Id DESC", tableTraspaso);
            return sql;
        }
        #endregion
    }
}
