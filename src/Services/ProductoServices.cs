/*
 * Registers new products. For each product it writes the price, the supplier key, the product, a
 * history record and a registration record. Then, for each given warehouse, it writes a MULT row
 * and a multi-inventory row. All of these go through a shared transaction. The list overload reads
 * the last product folio once, saves each product and then commits or rolls back the whole batch
 * through finalize. The single-product save never ends the transaction itself.
 */
using Model.Abstract;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;

namespace Model.Services
{
    public class ProductoServices
    {
        IProductoRepository productoRepository;
        IPrecioRepository precioRepository;
        IRegistroHistorialRepository historialRepository;
        /// <summary>
        /// getInstance builds this repository without the shared transaction.
        /// </summary>
        IFolioProductoRepository folioProductoRepository;
        IClaveProveedorProductoRepository claveProvProdRepository;
        IInveAltaRepository inveAltaRepository;
        IMULTRepository multRepository;
        IMultiInveRepository multiInveRepository;
        IDateServerRepository dateServerRepository;
        ISqlConnectionDB sharedTransaction;
        /// <summary>
        /// Holds the message of the latest failing product. It is set to empty only in the
        /// constructor.
        /// </summary>
        public String LOG_ERRORES { get; set;}

        public ProductoServices(IProductoRepository productoRepository,
            IPrecioRepository precioRepository,
            IRegistroHistorialRepository historialRepository,
            IFolioProductoRepository folioProductoRepository,
            IClaveProveedorProductoRepository claveProvProdRepository,
            IInveAltaRepository inveAltaRepository,
            IMULTRepository multRepository,
            IMultiInveRepository multiInveRepository,
            IDateServerRepository dateServerRepository,
            ISqlConnectionDB sharedTransaction)
        {
            this.productoRepository = productoRepository;
            this.precioRepository = precioRepository;
            this.historialRepository = historialRepository;
            this.folioProductoRepository = folioProductoRepository;
            this.claveProvProdRepository = claveProvProdRepository;
            this.inveAltaRepository = inveAltaRepository;
            this.multRepository = multRepository;
            this.multiInveRepository = multiInveRepository;
            this.sharedTransaction = sharedTransaction;
            this.dateServerRepository = dateServerRepository;
            this.LOG_ERRORES = "";
        }

        public bool save(Usuario usuario, List<Producto> productos, List<ALMACENES> almacenes)
        {
            bool isSave = true;
            // Read once, so every product in the batch receives the same FolioProducto. Nothing
            // here advances it.
            FolioProducto folioProducto = folioProductoRepository.getUltimoFolio();

            foreach (Producto producto in productos)
            {
                // The call comes before && isSave, so each product is still attempted after a
                // failure. For example, if the second of three fails, the third is written, but
                // the whole batch is then rolled back.
                isSave = save(usuario, producto, folioProducto, almacenes, true) && isSave;
            }

            // One commit or rollback covers all products in the list.
            finalize(true, isSave);
            return isSave;
        }

        /// <summary>
        /// Returns false on the first failed chained write or on any exception, and leaves the
        /// transaction open for the caller.
        /// </summary>
        public bool save(Usuario usuario, Producto producto, FolioProducto folio, List<ALMACENES> almacenes, bool finalize = true)
        {
            bool isSave = true;
            try
            {
                RegistroHistorial historial = RegistroHistorial.From(usuario, producto, folio);
                Precios precios = Precios.From(producto);
                ClaveProveedorProducto claveProvProd = ClaveProveedorProducto.From(producto);
                InveAlta inveAlta = FactoryInveAlta.createInstance(usuario.Name, folio.Folio, producto);
                // Uses the server date, or the local clock when the server returns null.
                producto.DatosAdicionales.FechaAlta = (dateServerRepository.getDate()??DateTime.Now);

                isSave = isSave && precioRepository.save(precios);
                isSave = isSave && claveProvProdRepository.save(claveProvProd);
                isSave = isSave && productoRepository.Save(producto);
                isSave = isSave && historialRepository.save(historial);
                isSave = isSave && inveAltaRepository.save(inveAlta);

                // Each warehouse gets its own MULT row and multi-inventory row. With an empty
                // list, none are written.
                foreach (ALMACENES almacen in almacenes)
                {
                    MULT mult = FactoryProductoService.createMULT(producto, almacen);
                    isSave = isSave && multRepository.save(mult);
                    isSave = isSave && multiInveRepository.save(producto, almacen.CVE_ALM);
                }
            }
            catch (Exception ex)
            {
                isSave = false;
                LOG_ERRORES = ex.Message;
            }
            return isSave;
        }

        /// <summary>
        /// Does nothing when finalize is false. Otherwise it commits or rolls back, then closes and
        /// reopens the connection.
        /// </summary>
        public void finalize(bool finalize, bool isSave)
        {
            if (finalize)
            {
                if (isSave)
                {
                    sharedTransaction.commit();
                }
                else
                {
                    sharedTransaction.rollback();
                }
                sharedTransaction.close();
                sharedTransaction.open();
            }
        }

        public static ProductoServices getInstance()
        {
            TransactionSqlConnectionDB sharedTransaction = new TransactionSqlConnectionDB();
            ProductoServices instance = new ProductoServices(new SqlProductoRepository(sharedTransaction),
                                        new SqlPrecioRepository(sharedTransaction),
                                        new SqlRegistroHistorialRepository(sharedTransaction),
                                        new SqlFolioProductoRepository(),
                                        new SqlClaveProveedorProductoRepository(sharedTransaction),
                                        new SqlInveAltaRepository(sharedTransaction),
                                        new SqlMULTRepository(sharedTransaction),
                                        new SqlRemoteMultiInveRepository(sharedTransaction),
                                        new SqlDateServerRepository(),
                                        sharedTransaction);
            return instance;
        }
    }
}
