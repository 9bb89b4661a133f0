/*
 * Records and cancels purchase orders inside one shared database transaction. save advances the
 * order folio, writes the order header, its extra-fields row and an order-type row, then, for each
 * line item, writes a line row and its extra-fields row and raises the product's pending-receipt
 * quantity. It then stores the advanced observation counter and a history record. Most writes are
 * chained through one success flag, so after a failure the later chained writes are skipped. The
 * finally block commits or rolls back and then closes and reopens the connection, unless the
 * caller passes finalize as false and calls finalize afterwards. cancel checks the header status,
 * cancels the header and the order type, and takes each line's quantity back off pending receipt.
 */
using Model.Abstract;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;

namespace Model.Services
{
    public class OrdenCompraServices
    {
        /// <summary>
        /// The connection that every repository built by getInstance shares; only this class
        /// commits, rolls back, closes and reopens it.
        /// </summary>
        ISqlConnectionDB sqlTransaction;
        IFOLIOSCRepository folioCRepository;
        ITblControlCOMPCRepository tblControlRepository;
        IConfiguracionRepository configuracionRepository;
        IDateServerRepository dateServerRepository;
        ICOMPORepository compORepository;
        IObservacionRepository observacionRepository;
        ICOMPO_CLIBRepository compoClibRepository;
        IPAR_COMPORepository parCompoRepository;
        IPAR_COMPO_CLIBRepository parCompoClibRepository;
        IInveRepository inveRepository;
        ITipoOrdenRepository tipoOrdenRepository;
        IIMPURepository impuRepository;
        XmlCompORepository xmlRepository;
        IDocumentoRepository ftpRepository;
        IRegistroHistorialRepository historialRepository;
        IPrecioRepository precioRepository;

        /// <summary>
        /// Text of the last error. save clears it at the start and fills it with the full exception
        /// text; cancel fills it with the message only and never clears it.
        /// </summary>
        public String LOG_ERRORES;

        public OrdenCompraServices(ISqlConnectionDB sqlTransaction, IFOLIOSCRepository folioCRepository, ITblControlCOMPCRepository tblControlRepository, IConfiguracionRepository configuracionRepository, IDateServerRepository dateServerRepository, ICOMPORepository compORepository, IObservacionRepository observacionRepository, ICOMPO_CLIBRepository compoClibRepository, IInveRepository inveRepository, IPAR_COMPORepository parCompoRepository, IPAR_COMPO_CLIBRepository parCompoClibRepository, ITipoOrdenRepository tipoOrdenRepository, IIMPURepository impuRepository, IRegistroHistorialRepository historialRepository, IPrecioRepository precioRepository)
        {
            this.sqlTransaction = sqlTransaction;
            this.folioCRepository = folioCRepository;
            this.tblControlRepository = tblControlRepository;
            this.configuracionRepository = configuracionRepository;
            this.dateServerRepository = dateServerRepository;
            this.compORepository = compORepository;
            this.observacionRepository = observacionRepository;
            this.compoClibRepository = compoClibRepository;
            this.inveRepository = inveRepository;
            this.parCompoRepository = parCompoRepository;
            this.parCompoClibRepository = parCompoClibRepository;
            this.tipoOrdenRepository = tipoOrdenRepository;
            this.impuRepository = impuRepository;
            this.historialRepository = historialRepository;
            this.precioRepository = precioRepository;
            this.xmlRepository = new XmlCompORepository();
            this.ftpRepository = new FtpDocumentoRepository();
        }

		/// <summary>
		/// Returns true only if no exception was thrown and every chained write reported success.
		/// When finalize is false, the transaction is left open so the caller can add more work and
		/// later end it with finalize.
		/// </summary>
		public bool save(AltaOrdenCompraSae ordenSae, Usuario usuario, bool finalize = true)
        {
            bool isSuccess = true;
            bool activado = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen.IsMultialmacenActivado;
            LOG_ERRORES = "";
            try
            {
                ConfiguracionMultialmacen multialmacen = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen;
                int almacen = multialmacen.AlmacenDefault;
                // The server date. If it is null, date.Value throws, and the catch turns that into
                // a rollback.
                DateTime? date = dateServerRepository.getDate();

                FolioObservacion folioObservacion = new FolioObservacion();

                COMPO_CLIB compoClib = new COMPO_CLIB();
                // NextFolio advances the last folio in memory. updateFolio then stores the new
                // number with the order date, before anything uses it.
                FolioC folio = folioCRepository.getUltimoFolio();
                folio.NextFolio();
                
                isSuccess = isSuccess && folioCRepository.updateFolio(folio.NumeroFolio, ordenSae.FechaDoc);

                // The control row holds the observation counter that the header and line
                // observations draw from. The row is written here and again at the end, after the
                // counter has moved.
                TblControlCOMPC tblControlCOMPC = tblControlRepository.getTblControl();
                isSuccess = isSuccess && tblControlRepository.update(tblControlCOMPC);

                // The folio is padded to a width of 20. The same key is used below for the header
                // CVE_DOC, the extra-fields CLAVE_DOC, each line's FolioOrden and each line's
                // extra-fields CLAVE_DOC.
                ordenSae.Folio = MyHelpers.setFormatClaveSae(folio.NumeroFolio.ToString(), 20);
                // Built once the folio is known, since the header's FOLIO is read from it.
                COMPO compo = FactoryOrdenCompraServices.getCompO(ordenSae, date.Value, almacen);
                compo.CVE_DOC = ordenSae.Folio;
                compoClib.CLAVE_DOC = ordenSae.Folio;
                folioObservacion.NumeroFolio = tblControlCOMPC.ClaveObservacion;
                // Stays 0 when the observation save returns false. In that case no observation key
                // is linked to the header.
                compo.CVE_OBS = 0;
                if (observacionRepository.save(ordenSae.Observacion, folioObservacion))
                {//si se guarda correctamente la observacion, el folio es incrementado
                    compo.CVE_OBS = ordenSae.Observacion.Clave;
                }
                // Because of the short-circuit &&, once isSuccess is false these saves are not run
                // at all. Nothing has been committed yet, so the rollback in finally discards the
                // earlier writes.
                isSuccess = isSuccess && compORepository.save(compo);
                isSuccess = isSuccess && compoClibRepository.Save(compoClib);

                //Save tipoOrden, instancia el objeto de la clase en base a la orden sae
                TipoOrden tipoOrden = FactoryOrdenCompraServices.getTipoOrden(ordenSae, usuario, date.Value);
                    isSuccess = isSuccess && tipoOrdenRepository.save(tipoOrden);

                // Gives each line a 1-based number. For example, with three items, IndexPartida
                // and NUM_PART take the values 1, 2 and 3.
                int count = 0;
                foreach (AltaOrdenCompraSae_Partida partida in ordenSae.Partidas)
                {
                    // If the product lookup returns null, reading inve.COMP_X_REC below throws,
                    // and the whole order is rolled back.
                    IMPU impu = impuRepository.getBy(partida.Esquema);//obtenemos las especificaciones de los impuestos
                    Inve inve = inveRepository.getBy(partida.Producto);//Obtenemos la información del producto
                    Precios precios = precioRepository.getBy(partida.Producto);
                    partida.IndexPartida = ++count;
                    partida.FolioOrden = ordenSae.Folio;
                    // Everything ordered starts as pending to receive.
                    partida.PXR = partida.Cantidad;

                    PAR_COMPO par_compo = FactoryOrdenCompraServices.getParCompo(partida, impu, precios, almacen);
                    PAR_COMPO_CLIB par_compo_clib = new PAR_COMPO_CLIB()
                    {
                        CLAVE_DOC = ordenSae.Folio,
                        NUM_PART = count,
                    };

                    // Carries only the key and the new pending-receipt total. For example, 10
                    // already pending plus 4 ordered gives 14.
                    Inve producto = new Inve
                    {
                        CVE_ART = partida.Producto,
                        COMP_X_REC = inve.COMP_X_REC + partida.Cantidad
                    };

                    // Line observations draw on the same folioObservacion counter as the header
                    // observation, so all of them get consecutive keys.
                    if (observacionRepository.save(partida.Observacion, folioObservacion))
                    {//si se guarda correctamente la observacion, el folio es incrementado
                        par_compo.CVE_OBS = partida.Observacion.Clave;
                    }

                    isSuccess = isSuccess && parCompoRepository.save(par_compo);
                    isSuccess = isSuccess && parCompoClibRepository.save(par_compo_clib);
                    isSuccess = isSuccess && inveRepository.updateComp_X_Rec(producto);
                }

                // Stores the counter after it has advanced through the header and all line
                // observations.
                tblControlCOMPC.ClaveObservacion = folioObservacion.NumeroFolio;
                isSuccess = isSuccess && tblControlRepository.update(tblControlCOMPC);

                RegistroHistorial registro = FactoryOrdenCompraServices.getRegistroHistorial(usuario, ordenSae);
                // The result of this save is not added to isSuccess.
                historialRepository.save(registro);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null lookup or a null date, forces a
                // rollback in finally.
                isSuccess = false;
                LOG_ERRORES = String.Format("{0}", ex.ToString());
                Console.WriteLine("Error: {0}", ex);
            }
            finally
            {				
                // When finalize is false, the transaction is left open and the caller must call
                // finalize.
                if (finalize)
                {
                    Console.WriteLine("isSave" + isSuccess);
                    if (isSuccess)
                    {
                        // After the commit, the shared connection is closed and opened again.
                        sqlTransaction.commit();
                        sqlTransaction.close();
                        sqlTransaction.open();
                    }
                    else
                    {
                        sqlTransaction.rollback();
                        sqlTransaction.close();
                        sqlTransaction.open();
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Ends a transaction that save left open when it was called with finalize false. Commit or
        /// rollback is followed by a close and a reopen, as in save.
        /// </summary>
        public void finalize(bool isSuccess)
        {
            if (isSuccess)
            {
                sqlTransaction.commit();
                sqlTransaction.close();
                sqlTransaction.open();
            }
            else
            {
                sqlTransaction.rollback();
                sqlTransaction.close();
                sqlTransaction.open();
            }
        }

        /// <summary>
        /// Always ends the transaction. It commits only if no exception was thrown and every
        /// chained step succeeded; otherwise it rolls back.
        /// </summary>
        public bool cancel(AltaOrdenCompraSae ordenSae)
        {
            bool result = true;
            try
            {
                DateTime? fecha = dateServerRepository.getDate();
                TipoOrden tipoOrden = FactoryOrdenCompraServices.getTipoOrdenCancel(ordenSae);

                // If no header exists for the folio, reading STATUS throws, and the catch rolls
                // back.
                COMPO compo = compORepository.getBy(ordenSae.Folio);
                // Cancelling is refused for status "C" and status "T"; any other status goes
                // ahead.
                if (compo.STATUS.Equals("C"))
                {
                    throw new Exception(String.Format("El documento [{0}] se encuentra cancelado, no se puede cancelar.", ordenSae.Folio));
                }
                if (compo.STATUS.Equals("T"))
                {
                    throw new Exception(String.Format("El documento [{0}] se encuentra enlazado completamente, no se puede cancelar.", ordenSae.Folio));
                }

                // Only the header cancel and the stock updates that follow count in result; the
                // order type cancel is not checked.
                result = result && compORepository.cancel(ordenSae.Folio, fecha.Value);
                tipoOrdenRepository.cancel(tipoOrden);

                foreach (AltaOrdenCompraSae_Partida partida in ordenSae.Partidas)
                {
                    // The stock check runs for each line. A missing product throws, which rolls
                    // back the header cancel too.
                    Inve inve = inveRepository.getBy(partida.Producto);
                    if (inve == null)
                    {
                        throw new Exception(String.Format("Error al consultar el producto [{0}]. No existe este producto.", partida.Producto));
                    }
                    // Subtracts what save added. For example, 14 pending minus 4 gives 10. No
                    // lower bound is applied here.
                    Inve model = new Inve
                    {
                        CVE_ART = partida.Producto,
                        COMP_X_REC = inve.COMP_X_REC - partida.Cantidad
                    };
                    result = result && inveRepository.updateComp_X_Rec(model);
                }
            }
            catch (Exception ex)
            {
                // Only the message is stored here, unlike save, which stores the full exception
                // text.
                this.LOG_ERRORES = ex.Message;
                result = false;
                Console.WriteLine(String.Format("Error: {0}", ex.ToString()));
            }
            finally
            {
                Console.WriteLine("finally: " + result);
                if (result)
                {
                    sqlTransaction.commit();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }
                else
                {
                    sqlTransaction.rollback();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }
            }
            return result;
        }

        
        /// <summary>
        /// Builds each repository on one TransactionSqlConnectionDB, except the configuration and
        /// date repositories, so the saves and cancels share a single transaction.
        /// </summary>
        public static OrdenCompraServices getInstance()
        {
            TransactionSqlConnectionDB sqlTransaction = new TransactionSqlConnectionDB();
            OrdenCompraServices instance =
                new OrdenCompraServices(
                    sqlTransaction,
                    new SqlFOLIOSCRepository(Entities.TipoDocumentoFolio.orden, sqlTransaction),
                    new SqlTblControlCOMPCRepository(sqlTransaction),
                    new SqlConfiguracionRepository(),
                    new SqlDateServerRepository(),
                    new SqlCOMPORepository(sqlTransaction),
                    new SqlObservacionRepository(sqlTransaction),
                    new SqlCOMPO_CLIBRepository(sqlTransaction),
                    new SqlInveRepository(sqlTransaction),
                    new SqlPAR_COMPORepository(sqlTransaction),
                    new SqlPAR_COMPO_CLIBRepository(sqlTransaction),
                    new SqlTipoOrdenRepository(sqlTransaction),
                    new SqlIMPURepository(sqlTransaction),
                    new SqlRegistroHistorialRepository(sqlTransaction),
                    new SqlPrecioRepository(sqlTransaction)
                );
            return instance;
        }
    }
}
