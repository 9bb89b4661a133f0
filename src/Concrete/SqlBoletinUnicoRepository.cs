/*
 * Stores and loads bulletins and their product rows in two SQL tables through one ISqlConnectionDB
 * instance, which is built with a default SqlConnectionDB when none is passed in. Reads run a
 * query and map each row in a callback: getAll first loads every header row and then runs one
 * product query per header. Writes insert the header first, take the returned id, stamp it on
 * every product and then insert the products one at a time. The per-call success flags are
 * combined with &&, so a single failure makes the overall result false.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    public class SqlBoletinUnicoRepository : IBoletinUnicoRepository
    {
        private ISqlConnectionDB sqlConnection;

        /// <summary>
        /// Passing no connection creates a default SqlConnectionDB, so tests or callers can inject
        /// their own implementation and everyone else gets the default.
        /// </summary>
        public SqlBoletinUnicoRepository(ISqlConnectionDB sqlConnection = null)
        {
            if (sqlConnection == null)
                sqlConnection = new SqlConnectionDB();

            this.sqlConnection = sqlConnection;
        }

        public IEnumerable<BoletinUnico> getBySucursal(int numeroSucursal)
        {
            throw new Exception("No implementado para repositorio local.");
        }

        /// <summary>
        /// Returns the next id by adding one to the highest existing Id. With an empty table the
        /// callback never runs, so 0 + 1 = 1; with a highest Id of 41 it returns 42.
        /// </summary>
        public int getLastId()
        {
            var query = queryLastId();

            var id = 0;
            sqlConnection.query(query, (dataReader) =>
            {
                id = dataReader.parseToInt("Id");
            });

            return id + 1;
        }

        public bool updateAsProcesado(BoletinUnico boletin, int numeroSucursal)
        {
            throw new Exception("No implementado para repositorio local.");
        }

        /// <summary>
        /// Makes N + 1 queries for N bulletins: one for all header rows, then one per bulletin for
        /// its products.
        /// </summary>
        public IEnumerable<BoletinUnico> getAll()
        {
            var boletines = new List<BoletinUnico>();

            var query = getQuery();

            sqlConnection.query(query, (dataReader) =>
            {
                var boletin = new BoletinUnico();
                boletin.Id = dataReader.parseToInt("Id");
                boletin.Folio = dataReader.parseToString("Folio");
                boletin.FechaElaboracion = dataReader.parseToDate("FechaElaboracion");
                boletin.UUID = dataReader.parseToString("UUID");
                // The false argument is passed to parseToBool alongside each sucursal flag column.
                boletin.AplicaSucursal16 = dataReader.parseToBool("AplicaSucursal16",false);
                boletin.AplicaSucursal23 = dataReader.parseToBool("AplicaSucursal23", false);
                boletin.AplicaSucursal26 = dataReader.parseToBool("AplicaSucursal26", false);

                boletines.Add(boletin);
            });

            //Agregamos productos
            foreach (var boletin in boletines)
            {
                boletin.Productos = readProductos(boletin.Id);
            }

            return boletines;
        }

        /// <summary>
        /// Builds one BoletinUnico_Producto per row whose BoletinId matches, returning an empty
        /// collection when the bulletin has no products.
        /// </summary>
        private ObservableCollection<BoletinUnico_Producto> readProductos(int boletinId)
        {
            var productos = new ObservableCollection<BoletinUnico_Producto>();

            var query = getQueryProductos(boletinId);
            
            sqlConnection.query(query, (dataReader) =>
            {
                var producto = new BoletinUnico_Producto();
                producto.Id = dataReader.parseToInt("Id");
                producto.BoletinId = dataReader.parseToInt("BoletinId");
                producto.CVE_ART = dataReader.parseToString("CVE_ART");
                producto.DESCR = dataReader.parseToString("DESCR");
                producto.FechaInicio = dataReader.parseToDate("FechaInicio");
                producto.FechaFin = dataReader.parseToDate("FechaFin");
                // In the products table the flag columns are named AplicaSucN, unlike the header
                // table's AplicaSucursalN, while the entity uses AplicaSucursalN in both.
                producto.AplicaSucursal16 = dataReader.parseToBool("AplicaSuc16", false);
                producto.AplicaSucursal23 = dataReader.parseToBool("AplicaSuc23", false); ;
                producto.AplicaSucursal26 = dataReader.parseToBool("AplicaSuc26", false);
                producto.PrecioNormal = dataReader.parseToFloat("PrecioNormal");
                producto.Preciaso = dataReader.parseToFloat("Preciaso");
                producto.AnunciarComo = dataReader.parseToString("AnunciarComo");
                producto.Observaciones = dataReader.parseToString("Observaciones");

                productos.Add(producto);
            });

            return productos;
        }

        /// <summary>
        /// FechaElaboracion is taken from dateServer, not from the bulletin. Any exception is
        /// written to the console and turns the result into false. A false result can therefore
        /// mean that the header row was written but one of its products was not.
        /// </summary>
        public bool save(BoletinUnico boletin, DateTime dateServer)
        {
            var success = true;

            try
            {
                var query = getQueryInsert();
                var sqlParameters = new List<IDataParameter>()
                {
                    new SqlParameter("Folio",  boletin.Folio),
                    new SqlParameter("UUID",  boletin.UUID),
                    new SqlParameter("FechaElaboracion", dateServer),
                    new SqlParameter("AplicaSucursal16", boletin.AplicaSucursal16),
                    new SqlParameter("AplicaSucursal23", boletin.AplicaSucursal23),
                    new SqlParameter("AplicaSucursal26", boletin.AplicaSucursal26),
                };

                // The id returned by nonQueryScalar is written back onto the bulletin, because
                // saveProductos copies it into each product's BoletinId.
                boletin.Id = sqlConnection.nonQueryScalar(query, sqlParameters);
                if (boletin.Id > 0)
                {
                    success = success && saveProductos(boletin);
                }
            }
            catch(Exception ex)
            {
                success = false;
                Console.WriteLine(string.Format("Error: {0}", ex));
            }

            return success;
        }

        /// <summary>
        /// True when at least one header row has this UUID. The COUNT alias matches the column read
        /// in the callback.
        /// </summary>
        public bool exist(string uuid)
        {
            var exist = false;

            var query = getQueryExist(uuid);

            sqlConnection.query(query, (dataReader) =>
            {
                var count = dataReader.parseToInt("COUNT");
                exist = count >= 1;
            });

            return exist;
        }

        /// <summary>
        /// The assignment to BoletinId runs before the &amp;&amp; on every iteration, so every
        /// product gets the id. Because &amp;&amp; short-circuits, once one insert fails the later
        /// products are not inserted at all. For example, with three products and the second
        /// failing, the third is never attempted.
        /// </summary>
        private bool saveProductos(BoletinUnico boletin)
        {
            var success = true;

            foreach (var producto in boletin.Productos)
            {
                producto.BoletinId = boletin.Id;

                success = success && saveProducto(producto);
            }

            return success;
        }

        /// <summary>
        /// Succeeds only when nonQuery reports at least one affected row. An exception is logged
        /// and leaves the result false.
        /// </summary>
        private bool saveProducto(BoletinUnico_Producto producto)
        {
            bool success = false;

            try
            {
                var query = getQueryInsertProduct();

                var sqlParameters = new List<IDataParameter>()
                {
                    new SqlParameter("@BoletinId",  producto.BoletinId),
                    new SqlParameter("@CVE_ART",  producto.CVE_ART),
                    new SqlParameter("@DESCR",  producto.DESCR),
                    new SqlParameter("@AplicaSuc16",  producto.AplicaSucursal16),
                    new SqlParameter("@AplicaSuc23",  producto.AplicaSucursal23),
                    new SqlParameter("@AplicaSuc26",  producto.AplicaSucursal26),
                    new SqlParameter("@FechaInicio",  producto.FechaInicio),
                    new SqlParameter("@FechaFin",  producto.FechaFin),
                    new SqlParameter("@PrecioNormal",  producto.PrecioNormal),
                    new SqlParameter("@Preciaso",  producto.Preciaso),
                    new SqlParameter("@AnunciarComo",  producto.AnunciarComo),
                    new SqlParameter("@Observaciones",  producto.Observaciones),
                };

                var result = sqlConnection.nonQuery(query, sqlParameters);

                success = result >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error: {0}", ex));
            }

            return success;
        }

        /// <summary>
        /// The uuid is placed directly inside a quoted SQL literal, so a null uuid becomes empty
        /// text and each single quote is doubled to keep the literal closed. For example, ab'c
        /// becomes ab''c.
        /// </summary>
        private string getQueryExist(string uuid)
        {
            var tableBoletines = FormatTableDatabase.getTableErp("Boletines");

            var safeUuid = (uuid ?? "").Replace("'", "''");

            var query = "";
            query += string.Format("SELECT COUNT(*) AS 'COUNT' FROM {0} WHERE UUID = '{1}'", tableBoletines, safeUuid);

            return query;
        }

        private string getQuery()
        {
            var tableBoletines = FormatTableDatabase.getTableErp("Boletines");

            var query = string.Format("SELECT * FROM {0}", tableBoletines);

            return query;
        }

        private string getQueryProductos(int boletinId)
        {
            var tableBoletinesProductos = FormatTableDatabase.getTableErp("Boletines_Productos");

            // boletinId is an int, so formatting it into the text can only produce digits and an
            // optional minus sign.
            var query = string.Format("SELECT * FROM {0} WHERE BoletinId = {1}", tableBoletinesProductos, boletinId);

            return query;
        }

        private string getQueryInsert()
        {
            var tableBoletines = FormatTableDatabase.getTableErp("Boletines");

            var query = "";
            // The column list and the VALUES list must stay in the same order and must match the
            // parameter names built in save.
            query += string.Format("INSERT INTO {0}(Folio,UUID,FechaElaboracion,AplicaSucursal16,AplicaSucursal23,AplicaSucursal26)", tableBoletines);
            query += "VALUES(@Folio,@UUID,@FechaElaboracion,@AplicaSucursal16,@AplicaSucursal23,@AplicaSucursal26)";

            return query;
        }

        private string getQueryInsertProduct()
        {
            var tableBoletines = FormatTableDatabase.getTableErp("Boletines_Productos");

            var query = "";
            // Adding a product field requires changing this column list, the VALUES list below,
            // the parameter list in saveProducto and the mapping in readProductos together.
            query += string.Format("INSERT INTO {0}(BoletinId,CVE_ART,DESCR,AplicaSuc16,AplicaSuc23,AplicaSuc26,FechaInicio,FechaFin,PrecioNormal,Preciaso,AnunciarComo,Observaciones)", tableBoletines);
            query += "VALUES(@BoletinId,@CVE_ART,@DESCR,@AplicaSuc16,@AplicaSuc23,@AplicaSuc26,@FechaInicio,@FechaFin,@PrecioNormal,@Preciaso,@AnunciarComo,@Observaciones)";

            return query;
        }

        private string queryLastId()
        {
            var tableBoletines = FormatTableDatabase.getTableErp("Boletines");

            var query = "";
            // TOP 1 with ORDER BY Id DESC returns only the highest Id, which getLastId then
            // increments.
            query += string.Format("SELECT TOP 1 Id FROM  {0} ORDER BY Id DESC", tableBoletines);

            return query;
        }

    }
}
