/*
 * Records a customer return (devolución), either against an invoice or as a direct return, and can
 * cancel one. All writes go through repositories that share one transactional connection. save
 * reserves a folio, advances the counters in TblControlFACTF, updates the customer's balance and
 * writes the header records. It then writes stock, kardex and sales statistics for each line, and
 * finally the FACTD header and the status of each linked invoice. cancel reverses the stock,
 * balance, account and invoice-link effects. Both methods combine step results in one flag, then
 * commit or roll back in finally and reopen the connection for the next call.
 */
using Model.Abstract;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Services
{
    /// <summary>
    /// Reach it through getInstance or the constructor. Each instance holds one connection, and
    /// save and cancel each end that connection's transaction.
    /// </summary>
    public class FacturaDevolucionServices
    {
        //interfaces
        private ISqlConnectionDB sqlTransaction;
        private IFOLIOSFRepository folioRepository;
        private ITblControlFACTFRepository tblControlRepository;
        private IInfCliRepository infCliRepository;
        private IOBS_DOCFRepository observacionRepository;
        private IBitaRepository bitaRepository;
        private IPAR_FACTDRepository parFactDRepository;
        private IPAR_FACTFRepository parFactFRepository;
        private IFACTDRepository factDRepository;
        private IClienteErpRepository clienteErpRepository;
        private IClienteSaeRepository clienteSaeRepository;
        private ICUEN_MRepository cuenMRepository;
        private ICUEN_DETRepository cuenDetRepository;
        private IDOCTOSIGFRepository doctoRepository;
        private IKardexSae7Repository kardexRepository;
        private IInveRepository inveRepository;
        private IOMINVERepository ominveRepository;
        private IFACTFRepository factFRepository;
        private IMULTRepository multRepository;
        private IMultiInveRepository multiInveRepository;
        private IConfiguracionRepository configuracionRepository;
        private IDateServerRepository dateServerRepository;
        private IIMPURepository impuRepository;
        private IEstVentasRefaccionesRepository estVentasRefaccionesRepository;
        private XmlFactDRepository xmlRepository;
        private IDocumentoRepository ftpRepository;
        private IRegistroHistorialInveRepository historialInveRepository;
        private IRegistroHistorialMinveRepository historialMinveRepository;

        /// <summary>
        /// Holds the message of the last exception caught by save or cancel. Each call resets it to
        /// empty, so it only reflects the most recent call.
        /// </summary>
        public string LOG_ERRORES = "";

        public FacturaDevolucionServices(ISqlConnectionDB sqlTransaction, IFOLIOSFRepository folioRepository,
            ITblControlFACTFRepository tblControlRepository, IInfCliRepository infCliRepository,
            IOBS_DOCFRepository observacionRepository, IBitaRepository bitaRepository,
            IPAR_FACTDRepository parFactDRepository, IPAR_FACTFRepository parFactFRepository,
            IFACTDRepository factDRepository, IClienteErpRepository clienteErpRepository,
            IClienteSaeRepository clienteSaeRepository, ICUEN_MRepository cuenMRepository,
            ICUEN_DETRepository cuenDetRepository, IDOCTOSIGFRepository doctoRepository,
            IKardexSae7Repository kardexRepository, IInveRepository inveRepository,
            IOMINVERepository ominveRepository, IFACTFRepository factFRepository, IMULTRepository multRepository,
            IMultiInveRepository multiInveRepository, IConfiguracionRepository configuracionRepository,
            IDateServerRepository dateServerRepository, IIMPURepository impuRepository, 
            IEstVentasRefaccionesRepository estVentasRefaccionesRepository, 
            IRegistroHistorialInveRepository historialInveRepository, 
            IRegistroHistorialMinveRepository historialMinveRepository)
        {
            this.sqlTransaction = sqlTransaction;            
            this.folioRepository = folioRepository;
            this.tblControlRepository = tblControlRepository;
            this.infCliRepository = infCliRepository;
            this.observacionRepository = observacionRepository;
            this.bitaRepository = bitaRepository;
            this.parFactDRepository = parFactDRepository;
            this.parFactFRepository = parFactFRepository;
            this.factDRepository = factDRepository;
            this.clienteErpRepository = clienteErpRepository;
            this.clienteSaeRepository = clienteSaeRepository;
            this.cuenMRepository = cuenMRepository;
            this.cuenDetRepository = cuenDetRepository;
            this.doctoRepository = doctoRepository;
            this.kardexRepository = kardexRepository;
            this.inveRepository = inveRepository;
            this.ominveRepository = ominveRepository;
            this.factFRepository = factFRepository;
            this.configuracionRepository = configuracionRepository;
            this.multRepository = multRepository;
            this.multiInveRepository = multiInveRepository;
            this.dateServerRepository = dateServerRepository;
            this.impuRepository = impuRepository;
            this.estVentasRefaccionesRepository = estVentasRefaccionesRepository;
            this.historialInveRepository = historialInveRepository;
            this.historialMinveRepository = historialMinveRepository;
            //no pasar por interfaz
            xmlRepository = new XmlFactDRepository();
            ftpRepository = new FtpDocumentoRepository();
        }

        public bool save(AltaFacturaDevolucionSae devolucionSae, Usuario currentUser)
        {
            // The multi-warehouse configuration is read before the try. A failure here leaves the
            // method before the commit or rollback in finally.
            LOG_ERRORES = "";
            //repositorios  mutlialmacen
            ConfiguracionMultialmacen configuracion = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen;
            bool isActivadoMultialmacen = configuracion.IsMultialmacenActivado;
            int idAlmacenDefault = configuracion.AlmacenDefault;
            // Results are combined with &&, so after the first false result the later chained
            // writes are skipped. In-memory steps and unchained calls, such as the ERP balance
            // update, observation saves and sales statistics, still run.
            bool isSave = true; 
            try
            {
                if (currentUser == null)
                {
                    currentUser = new Usuario() { Name = "Sistemas", Id = 1 };
                }
                // A return with no lines throws. The catch turns this into false, and finally
                // rolls back.
                if (!(devolucionSae.Partidas.Count > 0))
                {
                    throw new Exception("No existen partidas.No se puede realizar esta acción.");
                }
                //obtencion de folio del documento
                FOLIOSF ultimoFolio = folioRepository.getUltimoFolio();
                // The folio is advanced and stored as a 20-character key. updateFolio assigns
                // isSave directly, as the first write, rather than chaining it.
                ultimoFolio.nextFolio();
                devolucionSae.Folio = MyHelpers.setFormatClaveSae(ultimoFolio.ULT_DOC.ToString(), 20);
                isSave = folioRepository.updateFolio(ultimoFolio.ULT_DOC, DateTime.Now);
                //TBLCONTROL1             
                TblControlFACTF tblControl = tblControlRepository.getTblControl();
                // The kardex folio and the log key advance once per document, so every kardex row
                // of this return shares the same UltimoFolioKardex.
                tblControl.UltimoFolioKardex = tblControl.UltimoFolioKardex + 1;
                tblControl.UltimaClaveBita = tblControl.UltimaClaveBita + 1;
                isSave = isSave && tblControlRepository.update(tblControl);

                devolucionSae.ClienteSae.SALDO = clienteSaeRepository.getSaldo(devolucionSae.ClaveCliente);
                int diasCredito = clienteErpRepository.getDiasCredito(devolucionSae.ClaveCliente);
                //se actualiza el saldo en el cliente
                isSave = isSave &&  clienteSaeRepository.updateSaldo(devolucionSae.ClaveCliente, devolucionSae.NuevoSaldoCliente);
                //se actualiza saldo(no sacar y colocar en un metodo, esta encadenado a la creacion de inf_ cli)
                clienteErpRepository.updateSaldo(devolucionSae.ClaveCliente, devolucionSae.NuevoSaldoCliente);
                //save inf_cli
                ClienteSae clienteSae = devolucionSae.ClienteSae;
                tblControl.UltimoDatoMostrador = tblControl.UltimoDatoMostrador + 1;
                InfCli infoCliente = FactoryCommonFacturaService.getInfCli(clienteSae, tblControl.UltimoDatoMostrador);
                isSave = isSave && infCliRepository.save(infoCliente);
                //save observacion
                int numObservacion = FactoryCommonFacturaService.saveObservacion(observacionRepository, devolucionSae.Observacion, tblControl);
                //save bita
                Bita bita = FactoryFacturaDevolucionService.getBita(devolucionSae, tblControl.UltimaClaveBita, currentUser);
                isSave = isSave && bitaRepository.save(bita);
                //save Cuen_det
                if (devolucionSae.TipoFactura.Equals("Factura"))
                {
                    CUEN_DET cuenDet = FactoryFacturaDevolucionService.getCuenDet(devolucionSae, devolucionSae.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().FirstOrDefault().FolioEnlazadoFactura, currentUser.Id);
                    isSave = isSave && cuenDetRepository.save(cuenDet);
                }
                //save Cuen_m
                if (devolucionSae.TipoFactura.Equals("Directa"))
                {
                    CUEN_M cuenM = FactoryFacturaDevolucionService.getCuenM(devolucionSae, numObservacion, diasCredito,currentUser.Id);
                    isSave = isSave && cuenMRepository.save(cuenM);
                }

                //guardado de partidas
                int numeroPartida = 0;
                foreach (AltaFacturaDevolucionSae_Partida partidaSae in devolucionSae.Partidas)
                {
                    Inve inveActual = inveRepository.existenciaBy(partidaSae.Producto);
                    IMPU impu = impuRepository.getBy(partidaSae.Esquema);
                    // Lines are numbered from 1 in the order of Partidas.
                    partidaSae.IndexPartida = ++numeroPartida;
                    partidaSae.FolioDevolucion = devolucionSae.Folio;
                    //PARTIDAS KARDEX
                    int movimiento = 0;
                    int observacionKardex = 0;
                    // Every line's observation is saved. A kardex observation (OMINVE) is only
                    // added for type P lines whose observation number is greater than 0.
                    int observacionPartida = FactoryCommonFacturaService.saveObservacion(observacionRepository, partidaSae.Observacion, tblControl);
                    //partida kardex, si el producto es tipo P se guarda en kardex y en inve
                    if (partidaSae.TipoProd.Equals("P"))
                    {
                        // Pre-increments, so each type P line gets the next movement number.
                        // Example: with UltimoMovimientoKardex at 100, two type P lines get 101
                        // and 102.
                        movimiento = ++tblControl.UltimoMovimientoKardex;
                        // A return adds stock back. Example: EXIST 3 plus Cantidad 2 gives 5. The
                        // history row takes a copy of this updated state.
                        inveActual.EXIST = inveActual.EXIST + partidaSae.Cantidad;
                        RegistroHistorialInve historial = FactoryFacturaDevolucionService.getInveHistorial(inveActual);
                        isSave = isSave && inveRepository.updateExistenciaFactura(inveActual);
                        isSave = isSave && historialInveRepository.save(historial);
                        System.Console.WriteLine("update existencia factura: "+isSave);
                        // Checked after the stock write. Throwing here rolls back everything
                        // written so far.
                        if (inveActual.EXIST < 0)
                        {
                            throw new Exception("El inventario no puede tener un valor negativo. Revise la cantidad facturada y el inventario.\n");
                        }
                        //guardado de multinve
                        if (isActivadoMultialmacen)
                        {
                            // A product with no MULT row for this warehouse is skipped without
                            // failing the save.
                            MULT mult = multRepository.getBy(partidaSae.Producto, partidaSae.NumeroAlmacen);
                            if (mult != null)
                            {
                                // The returned quantity goes back into the line's warehouse.
                                mult.EXIST = mult.EXIST + partidaSae.Cantidad;
                                isSave = isSave && multRepository.update(mult);
                            }
                        }
                        if (observacionPartida > 0)
                        {
                            // Kardex observations use their own counter in tblControl, apart from
                            // document observations.
                            observacionKardex = ++tblControl.UltimoFolioObservacionKardex;
                            OMINVE oMInveKardex = FactoryFacturaDevolucionService.getOminve(partidaSae.Observacion, observacionKardex);
                            isSave = isSave && ominveRepository.Save(oMInveKardex);
                        }
                        // The kardex row records the stock after the return, the document's shared
                        // kardex folio and this line's movement number.
                        KardexSae7 kardex = FactoryFacturaDevolucionService.getKardex(devolucionSae, partidaSae, inveActual.EXIST, movimiento, tblControl.UltimoFolioKardex, observacionKardex, idAlmacenDefault);
                        isSave = isSave && kardexRepository.save(kardex);
                        isSave = isSave && historialMinveRepository.save(kardex);
                        // The returned quantity is taken off the current month's sales. Example:
                        // Mes1 of 10 and Cantidad 2 store 8. These statistics calls do not feed
                        // isSave.
                        float vtasAql = estVentasRefaccionesRepository.getMes1(partidaSae.Producto);
                        float vtasAlmacen = vtasAql - partidaSae.Cantidad;
                        System.Console.WriteLine("estVentas ant: " + isSave);
                        estVentasRefaccionesRepository.updateCantMes(partidaSae.Producto,vtasAlmacen);
                        System.Console.WriteLine("estVentas pos: " + isSave);
                        estVentasRefaccionesRepository.updateAll(partidaSae.Producto);
                        System.Console.WriteLine("estVentas pos 2: " + isSave);
                    }
                    // Written for every line, including those that are not type P.
                    PAR_FACTD parFactD = FactoryFacturaDevolucionService.getPartFactD(devolucionSae, partidaSae, inveActual, impu, observacionPartida, movimiento, idAlmacenDefault);
                    isSave = isSave && parFactDRepository.save(parFactD);

                    //save doctosig factura
                    if (partidaSae.IsBindingToDocument)
                    {
                        DOCTOSIGF doctoSigDefault = FactoryFacturaDevolucionService.CreateInstanceTipoD(partidaSae);
                        DOCTOSIGF doctoSigNew = FactoryFacturaDevolucionService.CreateInstanceTipoF(partidaSae);
                        PAR_FACTF parFactPXS = new PAR_FACTF();
                        parFactPXS.CVE_DOC = partidaSae.FolioEnlazadoFactura;
                        parFactPXS.CVE_ART = partidaSae.Producto;
                        parFactPXS.NUM_PAR = partidaSae.NumPartida;
                        parFactPXS.PXS = partidaSae.PXS;
                        isSave = isSave && doctoRepository.save(doctoSigDefault);
                        isSave = isSave && doctoRepository.save(doctoSigNew);
                        isSave = isSave && parFactFRepository.updatePXS(parFactPXS);
                    }
                }
                
                //save FACTD
                FACTD factd = FactoryFacturaDevolucionService.getFACTD(devolucionSae, tblControl, numObservacion,idAlmacenDefault);
                isSave = isSave && factDRepository.save(factd);
                //updateTblControl
                isSave = isSave && tblControlRepository.update(tblControl);
                //updateAfectacionFactura
                if (devolucionSae.Partidas.Cast<IDocumentoBaseFactura_Partida>().Where(p => p.IsBindingToDocument).Count() > 0)
                {
                    var cotizacionesEncontradas = devolucionSae.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().GroupBy(p => p.FolioEnlazadoFactura).Select(x => x.FirstOrDefault());
                    foreach (var item in cotizacionesEncontradas)
                    {
                        string folioCotizacion = item.FolioEnlazadoFactura;
                        //busqueda
                        var partidasXCotizacion = devolucionSae.Partidas.Cast<AltaFacturaDevolucionSae_Partida>().Where(p => p.FolioEnlazadoFactura.Equals(folioCotizacion));
                        //seteamos estatus terminada
                        TipoAfectacionEnlazado tipoAfectacionCoti = TipoAfectacionEnlazado.Terminada;
                        //recorremos siguiendo la regla de negocio
                        foreach (var itemPartidasXCot in partidasXCotizacion)
                        {
                            if (itemPartidasXCot.PXS > 0)
                            {
                                tipoAfectacionCoti = TipoAfectacionEnlazado.Parcial;
                                break;
                            }
                        }
                        FACTF factFcoti = new FACTF() { CVE_DOC = folioCotizacion };
                        isSave = isSave && factFRepository.updateAfectacionFromFactura(factFcoti, tipoAfectacionCoti);
                    }                
                }
            }
            catch (Exception ex)
            {
                isSave = false;
                LOG_ERRORES = ex.Message;
                System.Console.WriteLine("Error: {0}", ex);
            }
            finally
            {
                System.Console.WriteLine("finally" + isSave);
                // The commit or rollback covers every write made through the shared connection.
                // Close then open leaves the connection ready for the next call on this instance.
                if(isSave){
                    sqlTransaction.commit();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }else{
                    sqlTransaction.rollback();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }
            }
            return isSave;
        }


        public bool cancel(AltaFacturaDevolucionSae devolucion, Usuario currentUser)
        {
            // Same result-chaining scheme as save: the first false result skips the later chained
            // writes.
            bool isSave = true;
            LOG_ERRORES = "";
            try
            {
                //repositorios multi almacen
                ConfiguracionMultialmacen configuracion = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen;
                int idAlmacenDefault = configuracion.AlmacenDefault;
                if (currentUser == null)
                {
                    currentUser = new Usuario() { Name = "Pruebas", Id = 1 };
                }

                // A return that is already cancelled is rejected before anything is written.
                if (factDRepository.documentHasStatusCancel(devolucion.Folio))
                {
                    throw new Exception("Este documento no puede ser cancelado debido a que ha sido cancelado previamente.");
                }
                
                DateTime? fechaCancelacion = dateServerRepository.getDate();
                TblControlFACTF tblControl = tblControlRepository.getTblControl();
                // Advances the kardex folio and log key just as save does, so all cancellation
                // kardex rows share one folio.
                tblControl.UltimoFolioKardex = tblControl.UltimoFolioKardex + 1;
                tblControl.UltimaClaveBita = tblControl.UltimaClaveBita + 1;
                isSave = isSave && tblControlRepository.update(tblControl);
                Bita bita = FactoryFacturaDevolucionService.getBitaCancel(devolucion, tblControl.UltimaClaveBita, currentUser);
                // Built before it is known which of CUEN_DET or CUEN_M will be deleted.
                CUEN_M cuenM = FactoryFacturaDevolucionService.getCuenMCancel(devolucion);
                // Links written by save for a return against an invoice: invoice folio and line.
                IEnumerable<DOCTOSIGF> doctosF = doctoRepository.getDoctosEBy(devolucion.Folio, "F", "D");
                // Marks the FACTD header as cancelled on the server date.
                isSave = isSave && factDRepository.cancel(devolucion.Folio, fechaCancelacion.Value);
                isSave = isSave && bitaRepository.save(bita);
                // A return against an invoice was credited in CUEN_DET, a direct return in CUEN_M.
                if (doctosF.Any())
                    isSave = isSave && cuenDetRepository.delete(new CUEN_DET { CVE_CLIE = devolucion.ClaveCliente, REFER = doctosF.First().CVE_DOC, DOCTO = devolucion.Folio });
                else
                    isSave = isSave && cuenMRepository.delete(cuenM);
                // Restores the balance as the caller's ClienteSae.SALDO plus the return amount,
                // without reading the database first. Example: 500 + 120 = 620. Here the ERP
                // update is chained into isSave, unlike in save.
                isSave = isSave && clienteSaeRepository.updateSaldo(devolucion.ClaveCliente, devolucion.ClienteSae.SALDO + devolucion.Importe);
                isSave = isSave && clienteErpRepository.updateSaldo(devolucion.ClaveCliente,devolucion.ClienteSae.SALDO + devolucion.Importe);

                foreach (AltaFacturaDevolucionSae_Partida partida in devolucion.Partidas)
                {
                    // Unlike save, the IMPU row is only used for the check below.
                    Inve inveActual = inveRepository.existenciaBy(partida.Producto);
                    // Looks up the tax scheme by the line's Esquema value, as in save. A missing
                    // scheme aborts the whole cancellation.
                    IMPU impu = impuRepository.getBy(partida.Esquema);
                    if (impu == null)
                    {
                        throw new Exception(string.Format("No se encontro el esquema {0} del producto [{1}]. * Favor de revisar el esquema de las partidas asociadas a este documento.",partida.Esquema, partida.Producto));
                    }

                    if (partida.TipoProd.Equals("P"))
                    {
                        // Takes the returned quantity out of stock again. Example: EXIST 5 minus 2
                        // gives 3. Falling below zero throws and rolls back. The line's cost is
                        // set to the current average before the kardex row is built.
                        inveActual.EXIST = inveActual.EXIST - partida.Cantidad;
                        partida.Costo = inveActual.COSTO_PROM;
                        if (inveActual.EXIST < 0)
                        {
                            throw new Exception("El inventario no puede tener un valor negativo. Revise la cantidad facturada y el inventario.\n");
                        }
                        // Looks up the movement number of the original return line so the
                        // cancellation kardex row can refer to it.
                        int numMov = parFactDRepository.getNumMov(partida.FolioDevolucion, partida.Producto, partida.NumPartida);
                        KardexSae7 kardex = FactoryFacturaDevolucionService.getKardexCancelacion(devolucion, partida, inveActual.EXIST, ++tblControl.UltimoMovimientoKardex, tblControl.UltimoFolioKardex, 0, numMov, fechaCancelacion.Value, idAlmacenDefault);
                        // The cancelled return counts as a sale again. Example: Cantidad 2 at a
                        // unit price of 50 adds 2 to VTAS_ANL_C and 100 to VTAS_ANL_M.
                        inveActual.VTAS_ANL_C = inveActual.VTAS_ANL_C + partida.Cantidad;
                        inveActual.VTAS_ANL_M = inveActual.VTAS_ANL_M + (partida.PrecioUnitario * partida.Cantidad);
                        isSave = isSave && kardexRepository.save(kardex);
                        isSave = isSave && inveRepository.updateExistencia(inveActual);
                        if (configuracion.IsMultialmacenActivado)
                        {
                            MULT mult = multRepository.getBy(partida.Producto, partida.NumeroAlmacen);
                            if (mult != null)
                            {
                                mult.EXIST = mult.EXIST - partida.Cantidad;
                                isSave = isSave && multRepository.update(mult);
                            }
                        }
                        //se actualiza las ventas pero no se guarda en kardex
                        isSave = isSave && inveRepository.updateVTAS_ANL(inveActual);
                        // Adds the quantity back to the current month's sales, the reverse of the
                        // subtraction in save.
                        float vtasAlmacen = estVentasRefaccionesRepository.getMes1(partida.Producto);
                        float sumVtasAlm = vtasAlmacen + partida.Cantidad;
                        //nueva logica para MES , MES1, MUN
                        estVentasRefaccionesRepository.updateCantMes(partida.Producto,sumVtasAlm);
                        estVentasRefaccionesRepository.updateAll(partida.Producto);
                        //se guarda en registroHistorial
                        RegistroHistorialInve historial = FactoryCompraServices.getInveHistorial(inveActual);
                        System.Console.WriteLine("isSave existenciasCompra pos: "+isSave);                    
                        isSave = isSave && historialInveRepository.save(historial);
                        System.Console.WriteLine("hitorialInveRepository: "+isSave);                    
                        //guardar en hitorialReporsitory
                        isSave = isSave && historialMinveRepository.save(kardex);
                    }
                    
                }

                // Handles each linked invoice once, with all of its link records together.
                foreach (var doctosFactura in doctosF.GroupBy(d => d.CVE_DOC))
                {
                    // Read once per invoice: getBy reads on its own connection, outside this
                    // transaction.
                    List<PAR_FACTF> partidasFactura = parFactFRepository.getBy(doctosFactura.Key).ToList();
                    foreach (DOCTOSIGF docto in doctosFactura)
                    {
                        // The invoice line gets back the pending quantity this return took.
                        PAR_FACTF parFactF = partidasFactura.Where(p => p.NUM_PAR == docto.PARTIDA).FirstOrDefault();
                        parFactF.PXS += docto.CANT_E;
                        isSave = isSave && parFactFRepository.updatePXS(parFactF);
                    }
                    // Nothing returned any more leaves the invoice open (O); otherwise it stays
                    // partly returned (P).
                    string enlazado = partidasFactura.Sum(p => p.PXS) == partidasFactura.Sum(p => p.CANT) ? "O" : "P";
                    isSave = isSave && factFRepository.updateAfectacionFromCancelacionDevolucion(new FACTF { CVE_DOC = doctosFactura.Key }, enlazado);
                }
                // Saves the movement counter advanced in the line loop.
                isSave = isSave && tblControlRepository.update(tblControl);
            }
            catch (Exception ex)
            {
                isSave = false;
                LOG_ERRORES = ex.Message;
                System.Console.WriteLine("Error: {0}", ex);
            }
            finally
            {
                System.Console.WriteLine("Finally" + isSave);
                // Same ending as save: commit or roll back the shared transaction, then reopen the
                // connection.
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
        /// Creates a new transactional connection for each instance and passes it to every
        /// repository except configuration and server date. Those two are built without it, so
        /// their reads are outside the transaction. The folio repository is bound to the return
        /// folio series.
        /// </summary>
        public static FacturaDevolucionServices getInstance()
        {
            //isSae7
            TransactionSqlConnectionDB sqlConnec = new TransactionSqlConnectionDB();
            FacturaDevolucionServices servicies = new FacturaDevolucionServices(
                sqlConnec,
                new SqlFOLIOSFRepository(TipoDocumentoFolioFactura.devolucion, sqlConnec),
                new SqlTblControlFACTFRepository(sqlConnec), new SqlInfCliRepository(sqlConnec),
                new SqlOBS_DOCFRepository(sqlConnec), new SqlBitaRepository(sqlConnec),
                new SqlPAR_FACTDRepository(sqlConnec), new SqlPAR_FACTFRepository(sqlConnec),
                new SqlFACTDRepository(sqlConnec), new SqlClienteErpRepository(sqlConnec),
                new SqlClienteSaeRepository(sqlConnec), new SqlCUEN_MRepository(sqlConnec),
                new SqlCUEN_DETRepository(sqlConnec), new SqlDOCTOSIGFRepository(sqlConnec),                
                new SqlKardexSae7Repository(sqlConnec), new SqlInveRepository(sqlConnec),
                new SqlOMINVERepository(sqlConnec),new SqlFACTFRepository(sqlConnec), 
                new SqlMULTRepository(sqlConnec), new SqlMultiInveRepository(sqlConnec), new SqlConfiguracionRepository(),
                new SqlDateServerRepository(), new SqlIMPURepository(sqlConnec),new SqlEstVentasRefaccionesRepository(sqlConnec)
                ,new SqlRegistroHistorialInveRepository(sqlConnec), new SqlRegistroHistorialMinveRepository(sqlConnec));
            return servicies;
        }
    }
}
