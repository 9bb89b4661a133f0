/*
 * Reads and writes boletines through an injected ISqlConnectionDB: a header row in Boletines and
 * its products in Boletines_Productos, with table names from
 * FormatTableDatabase.getLinkedTableErp. Reads load the headers first; once that query has
 * finished, one more query per header fills its Productos. save inserts the header with the server
 * date, stores the returned Id and inserts each product under it. Per-branch state lives in
 * numbered columns: getBySucursal and updateAsProcesado build names such as AplicaSucursal16 and
 * ProcesadoSucursal16 from the branch number, so only numbers with matching columns give valid
 * SQL.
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
    public class SqlBoletinUnicoRemotoRepository : IBoletinUnicoRepository
    {
        /// <summary>
        /// Used by every query and insert in the class.
        /// </summary>
        private ISqlConnectionDB sqlConnection;

        /// <summary>
        /// When no connection is passed, a new SqlConnectionDB is created, so the field is set
        /// either way.
        /// </summary>
        public SqlBoletinUnicoRemotoRepository(
           ISqlConnectionDB sqlConnection = null)
        {
            if (sqlConnection == null)
            {
                sqlConnection = new SqlConnectionDB();
            }

            this.sqlConnection = sqlConnection;
        }

        public int getLastId()
        {
            throw new NotImplementedException("No implementado...");
        }

        /// <summary>
        /// Returns boletines flagged for this branch and not yet marked as processed there, each
        /// with its products.
        /// </summary>
        public IEnumerable<BoletinUnico> getBySucursal(int numeroSucursal)
        {
            List<BoletinUnico> boletines = new List<BoletinUnico>();
            var query = getQueryBySucursal(numeroSucursal);

            sqlConnection.query(query, dataReader =>
            {
                var boletin = new BoletinUnico();
                readBoletin(boletin, dataReader);

                boletines.Add(boletin);
            });

            // Products are fetched after the header reader has finished, one query per boletin, so
            // N headers cost N+1 queries.
            foreach (var boletin in boletines)
            {
                boletin.Productos = readProductos(boletin.Id);
            }

            return boletines;
        }

        /// <summary>
        /// Takes the numeric boletin Id and returns its product rows as a List. readProductos runs
        /// the same query but fills an ObservableCollection for the Productos property.
        /// </summary>
        public IEnumerable<BoletinUnico_Producto> getPartidasByUUID(int boletinId)
        {
            var query = getQueryProductos(boletinId);
            List<BoletinUnico_Producto> productos = new List<BoletinUnico_Producto>();

            sqlConnection.query(query, dataReader =>
            {
                var producto = new BoletinUnico_Producto();
                readProducto(producto, dataReader);

                productos.Add(producto);
            });

            return productos;
        }

        /// <summary>
        /// Returns every boletin with its products, whatever its processed state in any branch.
        /// </summary>
        public IEnumerable<BoletinUnico> getAll()
        {
            List<BoletinUnico> boletines = new List<BoletinUnico>();
            var query = getQuery();

            sqlConnection.query(query, dataReader =>
            {
                var boletin = new BoletinUnico();
                readBoletin(boletin, dataReader);

                boletines.Add(boletin);
            });

            foreach (var boletin in boletines)
            {
                boletin.Productos = readProductos(boletin.Id);
            }

            return boletines;
        }

        /// <summary>
        /// Maps header columns only; Productos is filled later by readProductos.
        /// </summary>
        void readBoletin(BoletinUnico boletin, IDataReader dataReader)
        {
            boletin.Id = dataReader.parseToInt("Id");
            boletin.FechaElaboracion = dataReader.parseToDate("FechaElaboracion");
            boletin.UUID = dataReader.parseToString("UUID");
            boletin.Folio = dataReader.parseToString("Folio");
            boletin.AplicaSucursal16 = dataReader.parseToBool("AplicaSucursal16");
            boletin.AplicaSucursal23 = dataReader.parseToBool("AplicaSucursal23");
            boletin.AplicaSucursal26 = dataReader.parseToBool("AplicaSucursal26");
        }

        ObservableCollection<BoletinUnico_Producto> readProductos(int boletinId)
        {
            ObservableCollection<BoletinUnico_Producto> productos = new ObservableCollection<BoletinUnico_Producto>();
            var query = getQueryProductos(boletinId);

            sqlConnection.query(query, dataReader =>
            {
                var producto = new BoletinUnico_Producto();
                readProducto(producto, dataReader);

                productos.Add(producto);
            });

            return productos;
        }

        /// <summary>
        /// Product rows use AplicaSuc16/23/26 column names, while the header uses
        /// AplicaSucursal16/23/26.
        /// </summary>
        void readProducto(BoletinUnico_Producto producto, IDataReader dataReader)
        {
            producto.Id = dataReader.parseToInt("Id");
            producto.CVE_ART = dataReader.parseToString("CVE_ART");
            producto.DESCR = dataReader.parseToString("DESCR");
            producto.FechaInicio = dataReader.parseToDate("FechaInicio");
            producto.FechaFin = dataReader.parseToDate("FechaFin");
            producto.AplicaSucursal16 = dataReader.parseToBool("AplicaSuc16");
            producto.AplicaSucursal23 = dataReader.parseToBool("AplicaSuc23");
            producto.AplicaSucursal26 = dataReader.parseToBool("AplicaSuc26");
            producto.PrecioNormal = dataReader.parseToFloat("PrecioNormal");
            producto.Preciaso = dataReader.parseToFloat("Preciaso");
            producto.AnunciarComo = dataReader.parseToString("AnunciarComo");
            producto.Observaciones = dataReader.parseToString("Observaciones");
        }

        /// <summary>
        /// FechaElaboracion takes dateServer, not a date carried on the boletin. Returns false on
        /// an exception; if the returned Id is 0 or less, no products are inserted and the result
        /// stays true.
        /// </summary>
        public bool save(BoletinUnico boletin, DateTime dateServer)
        {
            bool isSave = true;

            try
            {
                string query = getQueryInsert();
                List<IDataParameter> parameters = new List<IDataParameter>()
                {
                    new SqlParameter("Folio", boletin.Folio),
                    new SqlParameter("UUID", boletin.UUID),
                    new SqlParameter("FechaElaboracion", dateServer),
                    new SqlParameter("AplicaSucursal16", boletin.AplicaSucursal16),
                    new SqlParameter("AplicaSucursal23", boletin.AplicaSucursal23),
                    new SqlParameter("AplicaSucursal26", boletin.AplicaSucursal26),
                };

                // The Id is set before saveProductos runs, because saveProductos copies it into
                // each product's BoletinId.
                boletin.Id = sqlConnection.nonQueryScalar(query, parameters);

                if (boletin.Id > 0)
                {
                    isSave = isSave && saveProductos(boletin);
                }
            }
            catch (Exception ex)
            {
                isSave = false;
                Console.WriteLine(String.Format("Error: {0}", ex));
            }

            return isSave;
        }

        /// <summary>
        /// A null uuid is sent as an empty string. True when at least one boletin has that UUID, so
        /// duplicate UUIDs also return true.
        /// </summary>
        public bool exist(string uuid)
        {
            bool exist = false;

            var query = getQueryExist();
            List<IDataParameter> parameters = new List<IDataParameter>()
            {
                new SqlParameter("@UUID", uuid ?? "")
            };

            sqlConnection.query(query, dataReader =>
            {
                var count = dataReader.parseToInt("COUNT"); ;
                exist = count >= 1;
            }, parameters);

            return exist;
        }

        /// <summary>
        /// For boletin Id 42 and branch 23, the UPDATE sets ProcesadoSucursal23 = 1 only if
        /// AplicaSucursal23 = 1. A boletin not flagged for that branch changes no row, and the
        /// method returns false.
        /// </summary>
        public bool updateAsProcesado(BoletinUnico boletin, int numeroSucursal)
        {
            bool isUpdate = false;

            try
            {
                string query = queryUpdateProcesado(boletin.Id, numeroSucursal);
                // No parameters are passed: the id and branch number are already in the SQL text.
                int row = sqlConnection.nonQuery(query, null);

                isUpdate = row > 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("Error: {0}", ex));
            }

            return isUpdate;
        }

        /// <summary>
        /// &amp;&amp; short-circuits, so once one product fails, the rest are not inserted and the
        /// result is false.
        /// </summary>
        bool saveProductos(BoletinUnico boletin)
        {
            bool isSave = true;

            foreach (var producto in boletin.Productos)
            {
                // Links each product to the header just inserted, before it is saved.
                producto.BoletinId = boletin.Id;
                isSave = isSave && saveProducto(producto);
            }

            return isSave;
        }

        /// <summary>
        /// Returns false on zero affected rows or on an exception, which is logged to the console
        /// and not rethrown.
        /// </summary>
        bool saveProducto(BoletinUnico_Producto producto)
        {
            bool isSave = false;

            try
            {
                var query = getQueryInsertProduct();
                List<IDataParameter> parameters = new List<IDataParameter>()
                {
                    new SqlParameter("@BoletinId", producto.BoletinId),
                    new SqlParameter("@CVE_ART", producto.CVE_ART),
                    new SqlParameter("@DESCR", producto.DESCR),
                    new SqlParameter("@AplicaSuc16", producto.AplicaSucursal16),
                    new SqlParameter("@AplicaSuc23", producto.AplicaSucursal23),
                    new SqlParameter("@AplicaSuc26", producto.AplicaSucursal26),
                    new SqlParameter("@FechaInicio", producto.FechaInicio),
                    new SqlParameter("@FechaFin", producto.FechaFin),

                    new SqlParameter("@PrecioNormal", producto.PrecioNormal),
                    new SqlParameter("@Preciaso", producto.Preciaso),
                    new SqlParameter("@AnunciarComo", producto.AnunciarComo),
                    new SqlParameter("@Observaciones", producto.Observaciones),
                };

                var response = sqlConnection.nonQuery(query, parameters);
                isSave = response >= 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("Error: {0}", ex));
            }


            return isSave;
        }

        string getQueryExist()
        {
            var table = FormatTableDatabase.getLinkedTableErp("Boletines");
            string sql = "";
            sql += $"SELECT COUNT(*) AS 'COUNT' FROM {table} WHERE UUID = @UUID";
            return sql;
        }

        string getQuery()
        {
            var table = FormatTableDatabase.getLinkedTableErp("Boletines");

            String sql = $"SELECT * FROM {table}";
            return sql;
        }

        string getQueryProductos(int boletinId)
        {
            var table = FormatTableDatabase.getLinkedTableErp("Boletines_Productos");

            // boletinId is written into the text; for example 42 gives WHERE BoletinId = 42.
            String sql = $"SELECT * FROM {table} WHERE BoletinId = {boletinId}";
            return sql;
        }

        string getQueryInsert()
        {
            var table = FormatTableDatabase.getLinkedTableErp("Boletines");

            String sql = "";
            sql += $"INSERT INTO {table}(Folio,UUID,FechaElaboracion,AplicaSucursal16,AplicaSucursal23,AplicaSucursal26)";
            sql += "VALUES(@Folio,@UUID,@FechaElaboracion,@AplicaSucursal16,@AplicaSucursal23,@AplicaSucursal26)";
            return sql;
        }

        string getQueryInsertProduct()
        {
            var table = FormatTableDatabase.getLinkedTableErp("Boletines_Productos");

            String sql = "";
            sql += $"INSERT INTO {table}(BoletinId,CVE_ART,DESCR,AplicaSuc16,AplicaSuc23,AplicaSuc26,FechaInicio,FechaFin,PrecioNormal,Preciaso,AnunciarComo,Observaciones)";
            sql += "VALUES(@BoletinId,@CVE_ART,@DESCR,@AplicaSuc16,@AplicaSuc23,@AplicaSuc26,@FechaInicio,@FechaFin,@PrecioNormal,@Preciaso,@AnunciarComo,@Observaciones)";
            return sql;
        }

        string getQueryBySucursal(int numeroSucursal)
        {
            var table = FormatTableDatabase.getLinkedTableErp("Boletines");

            String sql = "";
            // For numeroSucursal 23 this reads WHERE AplicaSucursal23 = 1 AND ProcesadoSucursal23
            // is null. updateAsProcesado sets that column to 1, so a processed boletin drops out
            // of later calls for the same branch.
            sql += $"SELECT*FROM {table} WHERE AplicaSucursal{numeroSucursal} = 1 AND ProcesadoSucursal{numeroSucursal} is null";
            return sql;
        }

        string queryUpdateProcesado(int boletinId, int numeroSucursal)
        {
            var table = FormatTableDatabase.getLinkedTableErp("Boletines");

            string sql = "";
            // For boletinId 42 and numeroSucursal 16 this gives SET ProcesadoSucursal16 = 1 WHERE
            // AplicaSucursal16 = 1 AND Id=42.
            sql += $"UPDATE {table} SET ProcesadoSucursal{numeroSucursal} = 1 WHERE AplicaSucursal{numeroSucursal} = 1 AND Id={boletinId}";
            return sql;
        }

    }
}
