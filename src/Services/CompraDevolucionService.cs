/*
 * Records purchase returns and cancels them, sending every write through one shared
 * ISqlConnectionDB transaction that each public method commits or rolls back in its finally block.
 * save takes the next folio and writes the return header and a payment record (PAGA_M for
 * "Directa", otherwise PAGA_DET). For each line it then lowers stock, writes kardex, line and
 * history rows, lowers the source purchase's pending quantity, and afterwards marks each linked
 * purchase as partly or fully affected. cancel reverses this: it flags the header cancelled,
 * deletes the payment record, puts stock back, restores pending quantities and recomputes each
 * purchase's status. Both methods fold most write results into one flag with &&, so after the
 * first false result the later checked writes are skipped and the whole transaction is rolled
 * back; errors go to LOG_ERRORES instead of being thrown.
 */
using FirebirdSql.Data.FirebirdClient;
using Model.Abstract;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Concrete;

namespace Model.Services
{
    public class CompraDevolucionService
    {
        /// <summary>
        /// Shared unit of work; getInstance hands this same object to nearly every repository, so
        /// the commit or rollback at the end of save and cancel covers all of their writes.
        /// </summary>
        private ISqlConnectionDB sqlTransaction;
        private IFOLIOSCRepository folioCRepository;
        private ITblControlCOMPCRepository tblControlRepository;
        private IProveedorSaeRepository proveedorSaeRepository;
        private IDateServerRepository dateServerRepository;
        private ICOMPDRepository compDRepository;
        private IObservacionRepository observacionRepository;
        private IPAGA_MRepository pagaMRepository;
        private IPAGA_DETRepository pagaDetRepository;
        private IInveRepository inveRepository;
        private IOMINVERepository ominveRepository;
        private IPAR_COMPDRepository parCompDRepository;
        private IPAR_COMPCRepository parCompCRepository;
        private IKardexSae7Repository kardexRepository;
        private IDOCTOSIGCRepository doctoRepository;
        private IMULTRepository multRepository;
        private IMultiInveRepository multiInveRepository;
        private IConfiguracionRepository configuracionRepository;
        private ICOMPCRepository compCRepository;
        private IIMPURepository impuRepository;
        private IUpdaterExistenciasInventario updaterConsolidado;
        private IRegistroHistorialInveRepository historialInveRepository;
        private IRegistroHistorialMinveRepository historialMinveRepository;

        /// <summary>
        /// Reset to empty at the start of save and cancel. On an exception it holds e.Message in
        /// save but the full e.ToString() in cancel. It stays empty when a write fails by returning
        /// false, so an empty value does not mean success.
        /// </summary>
        public string LOG_ERRORES;

        public CompraDevolucionService(ISqlConnectionDB sqlTransaction,
            IFOLIOSCRepository folioCRepository,
            ITblControlCOMPCRepository tblControlRepository,
            IProveedorSaeRepository proveedorSaeRepository,
            IDateServerRepository dateServerRepository,
            ICOMPDRepository compDRepository,
            IObservacionRepository observacionRepository,
            IPAGA_MRepository pagaMRepository,
            IPAGA_DETRepository pagaDetRepository,
            IPAR_COMPCRepository parCompCRepository,
            IKardexSae7Repository kardexRepository,
            IOMINVERepository ominveRepository,
            IDOCTOSIGCRepository doctoRepository,
            IPAR_COMPDRepository parCompDRepository,
            IInveRepository inveRepository,
            IMULTRepository multRepository,
            IMultiInveRepository multiInveRepository,
            IConfiguracionRepository configuracionRepository,
            ICOMPCRepository compCRepository,
            IIMPURepository impuRepository,
            IUpdaterExistenciasInventario updaterConsolidado,
            IRegistroHistorialInveRepository historialInveRepository,
            IRegistroHistorialMinveRepository historialMinveRepository)
        {
            this.sqlTransaction = sqlTransaction;
            this.folioCRepository = folioCRepository;
            this.tblControlRepository = tblControlRepository;
            this.proveedorSaeRepository = proveedorSaeRepository;
            this.dateServerRepository = dateServerRepository;
            this.compDRepository = compDRepository;
            this.observacionRepository = observacionRepository;
            this.pagaMRepository = pagaMRepository;
            this.pagaDetRepository = pagaDetRepository;
            this.inveRepository = inveRepository;
            this.ominveRepository = ominveRepository;
            this.parCompDRepository = parCompDRepository;
            this.parCompCRepository = parCompCRepository;
            this.kardexRepository = kardexRepository;
            this.doctoRepository = doctoRepository;
            this.multRepository = multRepository;
            this.multiInveRepository = multiInveRepository;
            this.configuracionRepository = configuracionRepository;
            this.compCRepository = compCRepository;
            this.impuRepository = impuRepository;
            this.updaterConsolidado = updaterConsolidado;
            this.historialInveRepository = historialInveRepository;
            this.historialMinveRepository = historialMinveRepository;
        }

        /// <summary>
        /// Returns true and commits only when no exception was thrown and every checked write
        /// returned true; otherwise it rolls back. The connection is closed and reopened either
        /// way, so the same instance can be used again.
        /// </summary>
        public bool save(AltaCompraDevolucionSae devolucionSae)
        {
            bool isSave = true;
            LOG_ERRORES = "";          //Esto es para guardar los errores en forma de cadena y mostrarlos 
            // Cleared first so that a failed or non-direct save leaves it null; it is set only
            // after everything succeeded.
            PagaMInserted = null;

            try
            {

                ConfiguracionMultialmacen configuracionMultialmacen = configuracionRepository
                .getConfiguracion()
                .ConfiguracionMultialmacen;

                bool almacenActivado = configuracionMultialmacen.IsMultialmacenActivado;
                int numAlmacenPorDefecto = configuracionMultialmacen.AlmacenDefault;
                // Read with .Value further down, so a null server date throws there and the catch
                // turns it into a rollback.
                DateTime? dateOfServer = dateServerRepository.getDate();
                ValidacionMultialmacen validacionMultialmacen = ValidacionMultialmacen
                .getInstance(sqlTransaction);
                
                COMPC_CLIB compcLib = new COMPC_CLIB();    //Ya no es tan necesario pero no se puede eliminar

                FolioObservacion folioObservacion = new FolioObservacion();

                // The last folio is advanced in memory and then stored with the document date; the
                // same number becomes the return's document key below.
                FolioC folio = folioCRepository.getUltimoFolio();
                folio.NextFolio();

                isSave = isSave && folioCRepository.updateFolio(folio.NumeroFolio , devolucionSae.FechaDoc);

                TblControlCOMPC tblControlCompc = tblControlRepository.getTblControl();

                // One kardex folio per return: every kardex row of this document gets this
                // ClaveFolio.
                tblControlCompc.ClaveFolio += 1;
                isSave = isSave && tblControlRepository.update(tblControlCompc);

                // Turns the folio number into the 20-character key used as CVE_DOC for the header
                // and as FolioDevolucion on every line.
                devolucionSae.FolioDevolucion = MyHelpers
                .setFormatClaveSae(folio.NumeroFolio.ToString(), 20);
                // The header is built once the folio is known, since FOLIO is read from it.
                COMPD compD = FactoryCompraDevolucionServices
                .getCompD(devolucionSae,dateOfServer.Value, numAlmacenPorDefecto);

                compD.CVE_DOC = devolucionSae.FolioDevolucion;
                compcLib.CLAVE_DOC = devolucionSae.FolioDevolucion;

                // This single folioObservacion is shared by the header observation and every line
                // observation. Its NumeroFolio is copied back into the control row at the end.
                folioObservacion.NumeroFolio = tblControlCompc.ClaveObservacion;

                int diasCreditoProveedor =  proveedorSaeRepository.getDiasCredito(devolucionSae.ClaveProveedor);

                // The header points to its observation only when that save returned true; a false
                // result leaves 0 and does not fail the return.
                compD.CVE_OBS = 0;

                if (observacionRepository.save(devolucionSae.Observacion, folioObservacion))
                {
                    compD.CVE_OBS = devolucionSae.Observacion.Clave;
                }

                
                isSave = isSave && compDRepository.save(compD);

                PAGA_M pagaM = null;
                // Exact, case-sensitive match; any other value, null included, takes the PAGA_DET
                // branch and leaves pagaM null, so PagaMInserted stays null.
                if (devolucionSae.TipoDevolucion == "Directa")
                {
                    pagaM = FactoryCompraDevolucionServices.getPagaM();
                    pagaM.setDatosDevolucionSae(devolucionSae, diasCreditoProveedor);
                    isSave = isSave && pagaMRepository.Save(pagaM);
                }
                else
                {
                    PAGA_DET pagaDet = FactoryCompraDevolucionServices
                    .getPagaDet(devolucionSae, diasCreditoProveedor);

                    isSave = isSave && pagaDetRepository.Save(pagaDet);
                }
                
                // Per source purchase folio, the sum of the pending quantities written back to its
                // lines; read after the loop to pick each purchase's status.
                Dictionary<string, float> datosOriginales = new Dictionary<string, float>();
                int indexPartida = 0;
                foreach (AltaCompraDevolucionSae_Partida partidas in devolucionSae.Partidas)
                {
                    // A missing tax scheme aborts the whole return, and the rollback also undoes
                    // the folio and header already written.
                    IMPU impu = impuRepository.getBy(partidas.Esquema);
                    if (impu == null)
                    {
                        throw new Exception(string.Format(
                            "No se encontro el esquema {0}. Revise el producto [{1}]",
                            partidas.Esquema, partidas.Producto));
                    }


                    Inve inve = inveRepository.existenciaBy(partidas.Producto);

                    partidas.FolioDevolucion = devolucionSae.FolioDevolucion;
                    partidas.TipoProducto = inve.TIPO_ELE;
                    // Only type "P" products consume a movement number, advancing the control
                    // row's counter in place. For example, UltimoMovimiento 100 with two "P" lines
                    // gives 101 and 102, while a service line gets 0 and consumes none.
                    partidas.NumeroMovimientoKardex = partidas.TipoProducto.Equals("P") ? tblControlCompc.UltimoMovimiento += 1 : 0;
                    // indexPartida += 1 yields the new value, so lines are numbered 1, 2, 3…
                    partidas.IndexPartida = indexPartida += 1;
                    
                    // New stock is current minus returned, e.g. EXIST 10 and Cantidad 3 gives 7.
                    // Non-"P" lines get 0, so they can never trip the negative check.
                    partidas.Existencia = partidas.TipoProducto.Equals("P") ? inve.EXIST - partidas.Cantidad : 0f;
                    partidas.CostoPromedio = inve.COSTO_PROM;
                    partidas.ClaveFolioKardex = tblControlCompc.ClaveFolio;

                    #region validacion de existencias positivas(verificacion)
                    // Returning more than is on hand throws, and everything already written for
                    // earlier lines is rolled back.
                    if (partidas.Existencia < 0)
                    {
                        throw new Exception("El inventario no puede tener un valor negativo. " +
                            "Revise la cantidad facturada y el inventario.\n");
                    }

                    #endregion

                    // entityInve carries only the key and the new stock (the costs are added
                    // later) and is what updateExistenciaCompra writes. inve is updated too, so
                    // the history snapshot shows the post-return stock.
                    Inve entityInve = new Inve { CVE_ART = partidas.Producto, EXIST = partidas.Existencia};
                    inve.EXIST = entityInve.EXIST;

                    // The snapshot is taken before the cost fields change, so it holds the
                    // previous COSTO_PROM.
                    RegistroHistorialInve registroHistorialInve = FactoryCompraDevolucionServices.getInveHistorial(inve);
                    isSave = isSave && historialInveRepository.save(registroHistorialInve);

                    #region multialmacen
                    //--------------verificamos si almacen esta activado, si es asi guardamos en multialmacen
                    if (almacenActivado)
                    {
                            // The line's warehouse gives up the returned quantity only when a row
                            // already exists for the product and warehouse; no row is created here,
                            // and the update result is not checked.
                            MULT RecordMULT = multRepository.getBy(partidas.Producto, partidas.NumeroAlmacen);

                            if (RecordMULT != null)
                            {
                                RecordMULT.EXIST = RecordMULT.EXIST - partidas.Cantidad;
                                multRepository.update(RecordMULT);
                            }
                    }
                    #endregion

                    // When the line observation is saved, it takes the next kardex observation key
                    // from the control row and writes an OMINVE row. The OMINVE result is not
                    // checked, and a failed observation leaves ClaveObservacionKardex untouched.
                    bool isObservacionSave = observacionRepository.save(partidas.Observacion, folioObservacion);
                    if (isObservacionSave)
                    {
                        partidas.ClaveObservacionKardex = tblControlCompc.ClaveObservacionKardex += 1;
                        OMINVE ominve = new OMINVE
                        {
                            STR_OBS = partidas.Observacion.Content,
                            CVE_OBS = partidas.ClaveObservacionKardex.ToString(),
                        };
                        ominveRepository.Save(ominve);
                    }

                    // Built only after partidas has its movement number, existence, cost and
                    // observation key filled in above, since partidas is passed to both factories.
                    PAR_COMPD parCompD = FactoryCompraDevolucionServices.getParCompD(partidas, impu, numAlmacenPorDefecto);
                    KardexSae7 kardexSae7 = FactoryCompraDevolucionServices.getKardex(devolucionSae, partidas, dateOfServer.Value, numAlmacenPorDefecto);
                    // The stock row takes the kardex's final average cost and the return cost as
                    // its last cost.
                    entityInve.COSTO_PROM = kardexSae7.COSTO_PROM_FIN;
                    entityInve.ULT_COSTO = partidas.CostoDevolucion;

                    isSave = isSave && inveRepository.updateExistenciaCompra(entityInve);
                    isSave = isSave && historialMinveRepository.save(kardexSae7);

                    isSave = isSave && parCompDRepository.save(parCompD);
                    isSave = isSave && kardexRepository.save(kardexSae7);

                    #region Q
                    // Lines that came from a purchase are linked to it only while every write so
                    // far has succeeded.
                    if (!string.IsNullOrEmpty(partidas.FolioCompra) & isSave)
                    {
                        // PXR is the purchase line's pending quantity; PXRCompras derives, from it
                        // and the returned quantity, the value written back to that line.
                        float PXR = parCompCRepository.getPXR(partidas.FolioCompra, partidas.Producto, partidas.NumPartida);
                        float cantidaDevuelta = partidas.Cantidad;
                        PXRCompras pxrCompra = new PXRCompras(cantidaDevuelta, PXR);

                        // Two link rows, one of type D and one of type C, tie this return line to
                        // the purchase line; cancel later reads them in both directions.
                        DOCTOSIGC doctoTipoD = FactoryCompraDevolucionServices.getInstanceTipoD(partidas);
                        DOCTOSIGC doctoTipoC = FactoryCompraDevolucionServices.getInstanceTipoC(partidas);

                        isSave = isSave && doctoRepository.Save(doctoTipoD);
                        isSave = isSave && doctoRepository.Save(doctoTipoC);

                        isSave = isSave && parCompCRepository.updatePXR(partidas.FolioCompra, 
                            partidas.Producto, partidas.NumPartida, pxrCompra.CantidaAActualizar);

                        // Sums per purchase, e.g. two lines from one purchase with new pending 2
                        // and 0 give 2.
                        if (!datosOriginales.ContainsKey(partidas.FolioCompra))
                        {
                            datosOriginales.Add(partidas.FolioCompra, pxrCompra.CantidaAActualizar);
                        }
                        else
                        {
                            datosOriginales[partidas.FolioCompra] += pxrCompra.CantidaAActualizar;
                        }
                    }
                    #endregion
                }

                #region Comprapnetes 
                // Each linked purchase gets exactly one status update, however many lines it
                // contributed.
                foreach (KeyValuePair<string,float> datosAfectacion in datosOriginales)
                {
                     TipoAfectacionEnlazado tipoAfectacion = TipoAfectacionEnlazado.Terminada;

                     bool estaPlanteado = false;

                    // A return with fewer lines than the source document counts as partial, e.g. 3
                    // of 5 lines. When PartidasOriginales is 0 this test is skipped.
                    if (devolucionSae.PartidasOriginales > 0 && devolucionSae.Partidas.Count < devolucionSae.PartidasOriginales)
                    {
                        estaPlanteado = true;
                    }


                    // Any quantity still pending, or a partial line count, gives Parcial. For
                    // example, a sum of 0 with all lines returned stays Terminada.
                    if (datosAfectacion.Value > 0 | estaPlanteado)
                    {
                        tipoAfectacion = TipoAfectacionEnlazado.Parcial;
                    }

                    // Only the key is set; the COMPC serves just to name the purchase to update.
                    COMPC compC = new COMPC();
                    compC.CVE_DOC = datosAfectacion.Key;
                    isSave = isSave && compCRepository.updateAfectacionFromDevolucion(compC, tipoAfectacion);
                }

                #endregion

                // The control row is saved a second time so that the observation counter and the
                // movement and kardex observation counters advanced in the loop are persisted.
                tblControlCompc.ClaveObservacion = folioObservacion.NumeroFolio;
                isSave = isSave && tblControlRepository.update(tblControlCompc);

                if (isSave)
                {
                    PagaMInserted = pagaM;
                }

            }
            catch (Exception e)
            {
                isSave = false;
                LOG_ERRORES = e.Message; //aqui guardaremos cual fue el error
                Console.WriteLine(String.Format("Error: {0}", e));

            }
            finally
            {
                // Commit or rollback, then close and reopen so the same transaction object is
                // ready for the next call.
                if (isSave)       //si isSave es verdadero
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
        /// Undoes a saved return, given the same data save received, including each line's
        /// TipoProducto, Cantidad, NumPartida and NumeroAlmacen. Returns true and commits only if
        /// every checked write succeeded. A document already cancelled is refused before anything
        /// is written.
        /// </summary>
        public bool cancel(AltaCompraDevolucionSae devolucion)
        {
            bool isSave = true;
            // Set to true once the PAGA_M delete has run for a "Directa" return, even if that
            // delete returned false and everything is then rolled back.
            IsCancelDirecta = false;
            LOG_ERRORES = "";

            try
            {
                ConfiguracionMultialmacen configuracionMultialmacen = configuracionRepository
                .getConfiguracion()
                .ConfiguracionMultialmacen;

                bool almacenActivado = configuracionMultialmacen.IsMultialmacenActivado;
                int numAlmacenPorDefecto = configuracionMultialmacen.AlmacenDefault;

                DateTime? dateOfServer = dateServerRepository.getDate();

                //validaciones--------------------
                if (compDRepository.documentHasStatusCancel(devolucion.FolioDevolucion))
                {
                    throw new Exception("Este documento no puede ser cancelado debido a que ha sido cancelado previamente.");
                }
                
                TblControlCOMPC tblControl = tblControlRepository.getTblControl();

                // The cancellation gets its own kardex folio, shared by all of its reversal
                // movements.
                tblControl.ClaveFolio += 1;
                isSave = isSave && tblControlRepository.update(tblControl);

                isSave = isSave && compDRepository.cancel(devolucion.FolioDevolucion, dateOfServer.Value);
                Console.WriteLine("IsCancel compD Cancel: " + isSave);

                // Uses the same string test as save, so the payment record removed is the kind
                // save created.
                if(devolucion.TipoDevolucion == "Directa")
                {
                    isSave = isSave && pagaMRepository.deleteFromDevolucionCompra(devolucion.FolioDevolucion);
                    IsCancelDirecta = true;
                    Console.WriteLine("IsCancel pagaM: " + isSave);
                }
                else
                {
                    isSave = isSave && pagaDetRepository.delete(devolucion.FolioDevolucion);
                    Console.WriteLine("IsCancel pagaDet: " + isSave);
                }

                foreach (AltaCompraDevolucionSae_Partida partida in devolucion.Partidas)
                {

                    Inve inve = inveRepository.existenciaBy(partida.Producto);
                    IMPU impu = impuRepository.getBy(partida.Esquema);

                    // Only "P" lines touch stock. TipoProducto comes from the caller here, whereas
                    // save read it from the product row.
                    if (partida.TipoProducto.Equals("P"))
                    {
                        // Puts the returned quantity back, e.g. 7 + 3 = 10. The negative check
                        // only fires if stock was already below minus the quantity.
                        inve.EXIST += partida.Cantidad;

                        if (inve.EXIST < 0)
                        {
                            throw new Exception("El inventario no puede tener un valor negativo. " +
                                "Revise la cantidad facturada y el inventario.\n");
                        }

                        // Movement number of the original return line, passed to the kardex
                        // factory for the reversal movement.
                        int numMovOrigen = parCompDRepository.getNumMov(partida.FolioDevolucion, partida.Producto, partida.NumPartida);

                        partida.ClaveFolioKardex = tblControl.ClaveFolio;
                        partida.NumeroMovimientoKardex = partida.TipoProducto.Equals("P") ? tblControl.UltimoMovimiento += 1 : 0;

                        partida.Existencia = inve.EXIST;
                        partida.CostoPromedio = inve.COSTO_PROM;
                        KardexSae7 kardex = FactoryCompraDevolucionServices.getKardexCancelacion(devolucion, partida, inve, numMovOrigen, numAlmacenPorDefecto);
                        Console.WriteLine("isCancel pre kardex: " + isSave);
                        isSave = isSave && kardexRepository.save(kardex);
                        Console.WriteLine("isCancel pos kardex: " + isSave);

                        // Here the whole product row, with its new stock and the kardex final
                        // cost, is written back, and the history snapshot is taken after the cost
                        // change, unlike in save.
                        inve.COSTO_PROM = kardex.COSTO_PROM_FIN;
                        inve.ULT_COSTO = partida.CostoDevolucion;

                        isSave = isSave && inveRepository.updateExistenciaCompra(inve);

                        Console.WriteLine("isCancel update existencia: " + isSave);
                        RegistroHistorialInve registroHistorialInve = FactoryCompraDevolucionServices.getInveHistorial(inve);

                        Console.WriteLine("isSave existenciasCompra pos: " + isSave);
                        isSave = isSave && historialInveRepository.save(registroHistorialInve);
                        Console.WriteLine("hitorialInveRepository: " + isSave);

                        isSave = isSave && historialMinveRepository.save(kardex);

                        // The returned quantity goes back into the line's warehouse, as save took
                        // it out; a missing row is skipped.
                        MULT RecordMULT = almacenActivado ? multRepository.getBy(partida.Producto, partida.NumeroAlmacen) : null;
                        if (RecordMULT != null)
                        {
                            RecordMULT.EXIST = RecordMULT.EXIST + partida.Cantidad;
                            multRepository.update(RecordMULT);
                        }
                    }


                }

                // Link rows seen from the return side are matched to lines by PART_E = NumPartida.
                // The purchase line's pending quantity is raised by the returned amount, e.g. PXR
                // 2 + 3 = 5. Link rows with no matching line are skipped.
                var docsIng = doctoRepository
                                    .getDoctosEBy(devolucion.FolioDevolucion, "c", "d");

                foreach (var docto in docsIng)
                {
                    var partida = devolucion
                        .Partidas
                        .Cast<AltaCompraDevolucionSae_Partida>()
                        .Where(p => p.NumPartida == docto.PART_E)
                        .FirstOrDefault();

                    if (partida != null)
                    {
                        string claveMovimientoOriginalCompra = docto.CVE_DOC;

                        float pxr = parCompCRepository.getPXR(claveMovimientoOriginalCompra, partida.Producto, docto.PARTIDA);
                        pxr += partida.Cantidad;

                        isSave = isSave && parCompCRepository.updatePXR(claveMovimientoOriginalCompra,
                                                                       partida.Producto,
                                                                       docto.PARTIDA,
                                                                       pxr);
                    }
                }

                // Link rows seen from the other direction, grouped by CVE_DOC_E so each purchase
                // is recomputed once; an empty key is skipped below.
                var devolucionesFactDev = doctoRepository
                                    .getDoctosBy(devolucion.FolioDevolucion, "d", "c");

                devolucionesFactDev = devolucionesFactDev
                                        .GroupBy(d => d.CVE_DOC_E)
                                        .Select(s => new Model.Entities.DOCTOSIGC
                                        {
                                            CVE_DOC_E = s.FirstOrDefault()?.CVE_DOC_E ?? ""
                                        }).ToList();

                foreach(var devolucionCompra in devolucionesFactDev)
                {
                    string folioCompra = devolucionCompra.CVE_DOC_E;
                    if (!string.IsNullOrEmpty(folioCompra))
                    {
                        // Totals over all lines of the purchase, so the status reflects every
                        // return still in force against it, not just this one.
                        var sumPXR_AND_CANT = parCompCRepository.getSumPXRAndCANT(folioCompra);

                        float pxr = sumPXR_AND_CANT.PXR;
                        float cant = sumPXR_AND_CANT.CANT;
                            
                        COMPC compc = new COMPC
                        {
                            CVE_DOC = folioCompra
                        };

                        // With PXR 0 the status is left as it is. For example, PXR 10 of CANT 10
                        // gives "O"/"O", and PXR 4 of CANT 10 gives "P"/"d".
                        if(pxr > 0)
                        {
                            string tipoAfectacion = "O";
                            string tipoAfectacionPlaneada = "O";
                            // When all quantity is pending again the purchase is back to "O" for
                            // both; when some is still returned it gets "P" and "d".
                            if (pxr != cant)
                            {
                                tipoAfectacion = "P";
                                tipoAfectacionPlaneada = "d";
                            }

                            isSave = isSave &&
                                     compCRepository.updateAfectacionFromCancelacionDevolucion(compc, 
                                        tipoAfectacion,
                                        tipoAfectacionPlaneada);
                            
                        }
                    }

                }

                
                // Saved again, so that the UltimoMovimiento values consumed by the reversal
                // movements are persisted.
                isSave = isSave && tblControlRepository.update(tblControl);
            }
            catch (Exception e)
            {
                isSave = false;
                LOG_ERRORES = e.ToString(); //aqui guardaremos cual fue el error
                Console.WriteLine(String.Format("Ex: {0}", e));
            }
            finally
            {
                Console.WriteLine("IsCancel: " + isSave);
                if (isSave)       //si isSave es verdadero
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
        /// The payment header from the last save that succeeded for a "Directa" return; null
        /// otherwise.
        /// </summary>
        public PAGA_M PagaMInserted { get; set; }
        public bool IsCancelDirecta { get; set; }

        /// <summary>
        /// Each call builds a new TransactionSqlConnectionDB shared by the repositories. The date
        /// server and configuration repositories are built without it, and the inventory updater is
        /// given null.
        /// </summary>
        public static CompraDevolucionService getInstance()
        {
 
            TransactionSqlConnectionDB transaction = new TransactionSqlConnectionDB();

            CompraDevolucionService service = new CompraDevolucionService(
                transaction,
                new SqlFOLIOSCRepository(TipoDocumentoFolio.devolucion, transaction),
                new SqlTblControlCOMPCRepository(transaction),
                new Concrete.SqlProveedorSaeRepository(transaction),
                new SqlDateServerRepository(),
                new Concrete.SqlCOMPDRepository(transaction),
                new Concrete.SqlObservacionRepository(transaction),
                new SqlPAGA_MRepository(transaction),
                new Concrete.SqlPAGA_DETRepository(transaction),
                new Concrete.SqlPAR_COMPCRepository(transaction),
                new SqlKardexSae7Repository(transaction),
                new Concrete.SqlOMINVERepository(transaction),
                new Concrete.SqlDOCTOSIGCRepository(transaction),
                new Concrete.SqlPAR_COMPDRepository(transaction),
                new Concrete.SqlInveRepository(transaction),
                new SqlMULTRepository(transaction),
                new Concrete.SqlMultiInveRepository(transaction),
                new Concrete.SqlConfiguracionRepository(),
                new ConcreteSae7.SqlCOMPCRepository(transaction),
                new SqlIMPURepository(transaction),
                new Concrete.SqlRemoteUpdaterExistenciasInventario(null),
                new Concrete.SqlRegistroHistorialInveRepository(transaction),
                new Concrete.SqlRegistroHistorialMinveRepository(transaction)
                );

            return service;
        }
    }
}
