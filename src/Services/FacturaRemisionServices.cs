/*
 * Records a remission invoice and cancels one, writing through many repositories that share one
 * SQL connection. save takes the next folio and bumps the control counters, then writes customer
 * data, observations and a log entry. For each line it writes a line row, and for lines of type
 * "P" it also lowers stock and writes stock history and a kardex movement; the header and the
 * control row come last. cancel flags the document as cancelled and logs it, then for each "P"
 * line returns the quantity and writes a kardex movement tied to the original one. Each write is
 * chained with &&, so after one returns false the later writes are skipped, and the finally block
 * then commits or rolls back.
 */
using Model.Abstract;
using Model.Entities;
using Model.Services;
using System;
using System.Linq;
using Model.Concrete;
using Model.Helpers;

namespace Model.Services
{

    /// <summary>
    /// Commit and rollback are issued only on sqlTransaction, so only writes made by repositories
    /// bound to that same object are covered by them.
    /// </summary>
    public class FacturaRemisionServices
    {

        /// <summary>
        /// Ends every save and cancel with a commit or rollback, then is closed and reopened so the
        /// instance can serve the next call.
        /// </summary>
        private ISqlConnectionDB sqlTransaction;
        private IFOLIOSFRepository folioRepository;
        private ITblControlFACTFRepository tblControlRepository;
        private IInfCliRepository infCliRepository;
        private IOBS_DOCFRepository observacionRepository;
        private IBitaRepository bitaRepository;
        private IPAR_FACTRRepository parFactRRepository;
        private IFACTRRepository factRRepository;
        private IClienteErpRepository clienteErpRepository;
        private IClienteSaeRepository clienteSaeRepository;
        private ICUEN_MRepository cuenMRepository;
        private IDOCTOSIGFRepository doctoRepository;
        private IKardexSae7Repository kardexRepository;
        private IInveRepository inveRepository;
        private IOMINVERepository ominveRepository;
        private IMULTRepository multRepository;
        private IMultiInveRepository multiInveRepository;
        private IConfiguracionRepository configuracionRepository;
        private IDateServerRepository dateServerRepository;
        private IIMPURepository impuRepository;

        private XmlFactRRepository xmlRepository;
        private FtpDocumentoRepository ftpRepository;

        private IRegistroHistorialInveRepository historialInveRepository;
        private IRegistroHistorialMinveRepository historialMinveRepository;

        /// <summary>
        /// Reset to empty at the start of each call; save stores the full exception text
        /// (e.ToString()), cancel stores only e.Message.
        /// </summary>
        public string LOG_ERRORES;

        public FacturaRemisionServices(
            ISqlConnectionDB sqlTransaction,
            IFOLIOSFRepository folioRepository,
            ITblControlFACTFRepository tblControlRepository,
            IInfCliRepository infCliRepository,
            IOBS_DOCFRepository observacionRepository,
            IBitaRepository bitaRepository,
            IPAR_FACTRRepository parFactRRepository,
            IFACTRRepository factRRepository,
            IClienteErpRepository clienteErpRepository,
            IClienteSaeRepository clienteSaeRepository,
            ICUEN_MRepository cuenMRepository,
            IDOCTOSIGFRepository doctoRepository,
            IKardexSae7Repository kardexRepository,
            IInveRepository inveRepository,
            IOMINVERepository ominveRepository,
            IMULTRepository multRepository,
            IMultiInveRepository multiInveRepository,
            IConfiguracionRepository configuracionRepository,
            IDateServerRepository dateServerRepository,
            IIMPURepository impuRepository,
            IRegistroHistorialInveRepository historialInveRepository,
            IRegistroHistorialMinveRepository historialMinveRepository)
        {
            this.sqlTransaction = sqlTransaction;
            this.folioRepository = folioRepository;
            this.tblControlRepository = tblControlRepository;
            this.infCliRepository = infCliRepository;
            this.observacionRepository = observacionRepository;
            this.bitaRepository = bitaRepository;
            this.parFactRRepository = parFactRRepository;
            this.factRRepository = factRRepository;
            this.clienteErpRepository = clienteErpRepository;
            this.clienteSaeRepository = clienteSaeRepository;
            this.cuenMRepository = cuenMRepository;
            this.doctoRepository = doctoRepository;
            this.kardexRepository = kardexRepository;
            this.inveRepository = inveRepository;
            this.ominveRepository = ominveRepository;
            this.multRepository = multRepository;
            this.multiInveRepository = multiInveRepository;
            this.configuracionRepository = configuracionRepository;
            this.dateServerRepository = dateServerRepository;
            this.impuRepository = impuRepository;

            this.historialInveRepository = historialInveRepository;
            this.historialMinveRepository = historialMinveRepository;

            xmlRepository = new XmlFactRRepository();
            ftpRepository = new FtpDocumentoRepository();
        }

        /// <summary>
        /// Returns true only when no exception was thrown and every chained write reported success;
        /// only then is the work committed.
        /// </summary>
        public bool save(
            AltaFacturaRemisionSae remisionSae,
            Usuario currentUser
            )
        {
            LOG_ERRORES = "";
            bool isSave = true;
            // This read sits outside the try, so an exception here reaches the caller and neither
            // commit nor rollback runs.
            ConfiguracionMultialmacen configuracionMultialmacen = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen;
            bool IsMultialmacenActivado = configuracionMultialmacen.IsMultialmacenActivado;
            int AlmacenDefault = configuracionMultialmacen.AlmacenDefault;

            try
            {
                if (currentUser == null) currentUser = new Usuario { Name = "Sistemas", Id = 1 };
                // An empty line list throws before any write; the catch sets false and the finally
                // rolls back.
                if(remisionSae.Partidas.Count <=0) throw new Exception("No existen partidas.No se puede realizar esta acción.");

                // This one server timestamp is used for the folio update, every kardex movement
                // and the header; .Value throws if the server returns no date, which is caught
                // like any other failure.
                DateTime now = dateServerRepository.getDate().Value;

                FOLIOSF folioUltimo = folioRepository.getUltimoFolio();
                // The advanced ULT_DOC becomes the document key after setFormatClaveSae pads it to
                // width 20, and the same number is written back as the last folio.
                folioUltimo.nextFolio();
                remisionSae.Folio = MyHelpers.setFormatClaveSae(folioUltimo.ULT_DOC.ToString(), 20);
                // Plain assignment, not &&, because this is the first write; every later write is
                // skipped once isSave is false.
                isSave = folioRepository.updateFolio(folioUltimo.ULT_DOC, now);

                // The kardex folio and log key are bumped and saved at once; the single
                // UltimoFolioKardex value is shared by every kardex row of this document, e.g. 500
                // becomes 501 for all lines.
                TblControlFACTF tblControl = tblControlRepository.getTblControl();
                tblControl.UltimoFolioKardex = tblControl.UltimoFolioKardex + 1;
                tblControl.UltimaClaveBita = tblControl.UltimaClaveBita + 1;
                isSave = isSave && tblControlRepository.update(tblControl);

                // This and the later movement and kardex observation counters change only in
                // memory until the tblControlRepository.update after the header is written.
                tblControl.UltimoDatoMostrador = tblControl.UltimoDatoMostrador + 1;
                InfCli infCli = FactoryCommonFacturaService.getInfCli(remisionSae.ClienteSae, tblControl.UltimoDatoMostrador);
                isSave = isSave && infCliRepository.save(infCli);

                // The id returned here is passed to getFACTR for the header; each line saves its
                // own observation separately below.
                int idObservacion = FactoryCommonFacturaService.saveObservacion(observacionRepository, remisionSae.Observacion, tblControl);

                Bita bita = FactoryFacturaRemisionService.getBita(remisionSae, tblControl.UltimaClaveBita, currentUser);
                isSave = isSave && bitaRepository.save(bita);

                // Lines are numbered 1..n in list order, and each one carries the new folio into
                // the factories.
                int numPartida = 0;
                foreach (AltaFacturaRemisionSae_Partida partida in remisionSae.Partidas)
                {
                    // Tax scheme and stock row are read for every line, including non-"P" ones,
                    // because getPartFactR takes both.
                    IMPU impu = impuRepository.getBy(partida.Esquema);
                    Inve inve = inveRepository.existenciaBy(partida.Producto);

                    partida.NumPartida = ++numPartida;
                    partida.FolioFactura = remisionSae.Folio;

                    int idkardex = 0;
                    int IdObservacionKardex = 0;
                    // Only a positive id from this call leads to a kardex observation further
                    // down.
                    int idObservacionPartFactR = FactoryCommonFacturaService.saveObservacion(observacionRepository, partida.Observacion, tblControl);

                    // Only type "P" lines move stock; other lines get just a line row with
                    // idkardex left at 0.
                    if (partida.TipoProd.Equals("P"))
                    {
                        // Prefix increment gives each "P" line the next movement number, e.g. 1000
                        // yields 1001 then 1002 for two lines.
                        idkardex = ++tblControl.UltimoMovimientoKardex;
                        Console.WriteLine("Articulo: " + partida?.Producto);
                        Console.WriteLine("Existencia: " + inve?.EXIST);
                        Console.WriteLine("Cantidad: " + partida?.Cantidad);
                        // Stock drops by the line quantity, e.g. EXIST 10 and Cantidad 3 leaves 7;
                        // the history snapshot below is taken after this change.
                        inve.EXIST = inve.EXIST - partida.Cantidad;
                        RegistroHistorialInve inf = FactoryFacturaRemisionService.getInveHistorial(inve);

                        isSave = isSave && inveRepository.updateExistenciaFactura(inve);
                        isSave = isSave && historialInveRepository.save(inf);

                        // The check comes after the stock and history writes; the throw sends
                        // control to the catch, and the finally rolls those writes back.
                        if (inve.EXIST < 0) throw new Exception("El inventario no puede tener un valor negativo. Revise la cantidad facturada y el inventario.\n");

                        // The line's warehouse gives up the invoiced quantity too; a missing row is
                        // skipped.
                        if (IsMultialmacenActivado)
                        {
                            MULT mult = multRepository.getBy(partida.Producto, partida.NumeroAlmacen);
                            if (mult != null)
                            {
                                mult.EXIST = mult.EXIST - partida.Cantidad;
                                isSave = isSave && multRepository.update(mult);
                            }
                        }

                        // The kardex observation takes its own counter, separate from the document
                        // observation ids.
                        if (idObservacionPartFactR > 0)
                        {
                            IdObservacionKardex = ++tblControl.UltimoFolioObservacionKardex;
                            OMINVE observacionKardex = FactoryFacturaService.getOminve(partida.Observacion, IdObservacionKardex);
                            isSave = isSave && ominveRepository.Save(observacionKardex);
                        }

                        // The movement records the stock left after this line, the shared kardex
                        // folio and the default warehouse.
                        KardexSae7 kardex = FactoryFacturaRemisionService.getKardex(remisionSae, partida, inve.EXIST, IdObservacionKardex, idkardex, tblControl.UltimoFolioKardex, now, AlmacenDefault);
                        isSave = isSave && kardexRepository.save(kardex);
                        // The same kardex object is written a second time to the movement history.
                        isSave = isSave && historialMinveRepository.save(kardex);
                    }

                    // Built for every line; for non-"P" lines the kardex id passed here is 0.
                    PAR_FACTR partFactR = FactoryFacturaRemisionService.getPartFactR(
                        remisionSae,
                        partida, inve, impu,
                        idObservacionPartFactR,
                        idkardex, AlmacenDefault);

                    isSave = isSave && parFactRRepository.save(partFactR);
                }

                // The header is written after all lines, using the observation id and counters
                // gathered above.
                FACTR factR = FactoryFacturaRemisionService.getFACTR(
                    remisionSae,
                    tblControl,
                    idObservacion, now);

                isSave = isSave && factRRepository.save(factR);
                // Second update of the control row, saving the counters that were raised in memory
                // since the first one.
                isSave = isSave && tblControlRepository.update(tblControl);
            }
            catch (Exception e)
            {
                // Any exception forces a rollback and a false result; the text is kept in
                // LOG_ERRORES for the caller.
                isSave = false;
                LOG_ERRORES = e.ToString();
                Console.WriteLine("Error: {0}", e);
            }
            finally
            {
                Console.WriteLine("Finally:" + isSave.ToString());
                // Both branches close and reopen the connection after ending the transaction, so
                // the same object starts fresh on the next call.
                if (isSave)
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

            return isSave;
        }

        /// <summary>
        /// Uses the lines and quantities carried by the passed remision object; they are not
        /// reloaded from the stored document.
        /// </summary>
        public bool cancel(AltaFacturaRemisionSae remision, Usuario user)
        {
            bool isSave = true;

            LOG_ERRORES = "";
            try
            {
                ConfiguracionMultialmacen configuracionMultialmacen = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen;
                int AlmacenDefault = configuracionMultialmacen.AlmacenDefault;

                // A true result throws before any write, so nothing changes and false is returned.
                if (factRRepository.documentHasStatusCancel(remision.Folio))
                    throw new Exception("Este documento no puede ser cancelado debido a que ha sido cancelado previamente o se encuentra enlazado completamente.");

                DateTime? now = dateServerRepository.getDate();

                // Same immediate bump of the kardex folio and log key as in save; all reversing
                // movements share the new folio.
                TblControlFACTF control = tblControlRepository.getTblControl();
                control.UltimoFolioKardex = control.UltimoFolioKardex + 1;
                control.UltimaClaveBita = control.UltimaClaveBita + 1;
                isSave = isSave && tblControlRepository.update(control);

                Bita bita = FactoryFacturaRemisionService.getBitaCancel(remision, control.UltimaClaveBita, user);
                // The header is flagged as cancelled before any line is processed; a later failure
                // rolls this back as well.
                isSave = isSave && factRRepository.cancel(remision.Folio, now.Value);
                isSave = isSave && bitaRepository.save(bita);

                Console.WriteLine("pos bita: " + isSave.ToString());

                foreach (AltaFacturaRemisionSae_Partida partida in remision.Partidas)
                {
                    Inve inve = inveRepository.existenciaBy(partida.Producto);
                    // Only "P" lines get stock back; other lines need no change.
                    if (partida.TipoProd.Equals("P"))
                    {
                        // The quantity is added back, e.g. EXIST 7 and Cantidad 3 gives 10; the
                        // result is negative only if the stored stock was already below minus the
                        // quantity.
                        inve.EXIST += partida.Cantidad;
                        if (inve.EXIST < 0) throw new Exception(string.Format("La existencia del producto {0} no puede ser negativa.", inve.CVE_ART));
                        
                        // The original movement is found by folio and line; if none exists the
                        // exception rolls the whole cancellation back.
                        ParametrosBusquedaKardex parameters = FactoryFacturaRemisionService.getParametrosBusqueda(remision.Folio, partida);
                        Console.WriteLine("Pos getParametros de busqueda:" + isSave.ToString());
                        KardexSae7 kardexRelacionado = kardexRepository.getBy(parameters);
                        if (kardexRelacionado == null) throw new Exception("Problema Tipo K en este documento.");
                        Console.WriteLine("Pos get kardexRelacionado:" + isSave.ToString());

                        // The reversing movement has no observation (0), takes the next movement
                        // number, and points to the original through its NUM_MOV.
                        KardexSae7 kardex = FactoryFacturaRemisionService.getKardexCancelacion(remision, partida, inve.EXIST, 0, ++control.UltimoMovimientoKardex, control.UltimoFolioKardex, kardexRelacionado.NUM_MOV, now.Value, AlmacenDefault);
                        Console.WriteLine("Pos get kardex" + isSave.ToString());

                        isSave = isSave && kardexRepository.save(kardex);
                        Console.WriteLine("pos kardex: " + isSave.ToString());

                        isSave = isSave && inveRepository.updateExistencia(inve);
                        Console.WriteLine("Pos update existencia" + isSave.ToString());

                        // The quantity goes back into the line's warehouse, as save took it out.
                        if (configuracionMultialmacen.IsMultialmacenActivado)
                        {
                            // As in save, a missing warehouse row is skipped and gets no error.
                            MULT mult = multRepository.getBy(partida.Producto, partida.NumeroAlmacen);
                            if (mult != null)
                            {
                                mult.EXIST = mult.EXIST + partida.Cantidad;
                                isSave = isSave && multRepository.update(mult);
                            }
                        }

                        // The history snapshot here is built by FactoryCompraServices, not the
                        // remission factory, and reflects the restored stock.
                        RegistroHistorialInve inf = FactoryCompraServices.getInveHistorial(inve);
                        Console.WriteLine("isSave existenciasCompra pos: " + isSave.ToString());
                        isSave = isSave && historialInveRepository.save(inf);
                        Console.WriteLine("hitorialInveRepository: " + isSave.ToString());
                        isSave = isSave && historialMinveRepository.save(kardex);
                    }
                }

                // Saves the movement counter that was raised in memory by each reversing movement.
                isSave = isSave && tblControlRepository.update(control);
                Console.WriteLine("pos update: " + isSave.ToString());
            }
            catch (Exception e)
            {
                isSave = false;
                LOG_ERRORES = e.Message;
                Console.WriteLine("Error 1: " + e.ToString());
                Console.WriteLine("Error 2: " + e.InnerException);
            }
            finally
            {
                Console.WriteLine("is cancel: " + isSave.ToString());
                if (isSave)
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

            return isSave;
        }

        /// <summary>
        /// With no argument a new transaction object is created; every repository except the
        /// configuration and date-server ones receives that object, and the folio repository is set
        /// to the remission document type.
        /// </summary>
        public static FacturaRemisionServices getInstance(ISqlConnectionDB sharedTransaction = null)
        {
            if (sharedTransaction == null) sharedTransaction = new Shared.TransactionSqlConnectionDB();
            return new FacturaRemisionServices(
                sharedTransaction,
                new ConcreteSae7.SqlFOLIOSFRepository(TipoDocumentoFolioFactura.remision, sharedTransaction),
                new ConcreteSae7.SqlTblControlFACTFRepository(sharedTransaction),
                new Concrete.SqlInfCliRepository(sharedTransaction),
                new ConcreteSae7.SqlOBS_DOCFRepository(sharedTransaction),
                new Concrete.SqlBitaRepository(sharedTransaction),
                new ConcreteSae7.SqlPAR_FACTRRepository(sharedTransaction),
                new ConcreteSae7.SqlFACTRRepository(sharedTransaction),
                new Concrete.SqlClienteErpRepository(sharedTransaction),
                new Concrete.SqlClienteSaeRepository(sharedTransaction),
                new ConcreteSae7.SqlCUEN_MRepository(sharedTransaction),
                new ConcreteSae7.SqlDOCTOSIGFRepository(sharedTransaction),
                new ConcreteSae7.SqlKardexSae7Repository(sharedTransaction),
                new Concrete.SqlInveRepository(sharedTransaction),
                new Concrete.SqlOMINVERepository(sharedTransaction),
                new ConcreteSae7.SqlMULTRepository(sharedTransaction),
                new Concrete.SqlMultiInveRepository(sharedTransaction),
                new Concrete.SqlConfiguracionRepository(),
                new ConcreteSae7.SqlDateServerRepository(),
                new ConcreteSae7.SqlIMPURepository(sharedTransaction),
                new SqlRegistroHistorialInveRepository(sharedTransaction),
                new SqlRegistroHistorialMinveRepository(sharedTransaction)
                );
        }
    }
}
