/*
 * Records and cancels purchase documents against the inventory database, with all writes made
 * through one shared transaction. save reserves a new folio and writes the header, its
 * extra-fields row and the PAGA_M record. For each line it then writes the line rows, a kardex
 * movement, the updated stock and cost, history rows and any link to a purchase order, and finally
 * marks each linked order finished or partial. cancel reverses a saved purchase: it refuses
 * documents flagged by the cancel-status check or having PAGA_DET rows, reverses stock with
 * cancellation kardex movements and returns pending quantities to the linked orders. Both methods
 * commit only when every step reported success and roll back otherwise, then close and reopen the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Abstract;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Services
{
    /// <summary>
    /// In getInstance every repository that takes a connection shares the transaction held in
    /// sqlTransaction, so the single commit or rollback at the end of save and cancel covers all of
    /// their writes.
    /// </summary>
    public class CompraServices
    {
        #region DependenciesDeclaration
        /// <summary>
        /// Committed or rolled back in the finally block of save and cancel, then closed and
        /// reopened so the same instance can run the next call.
        /// </summary>
        private ISqlConnectionDB sqlTransaction;
        private IFOLIOSCRepository folioCRepository;
        private ITblControlCOMPCRepository tblControlRepository;
        private IProveedorErpRepository proveedorErpRepository;
        private IDateServerRepository dateServerRepository;
        private ICOMPCRepository compCRepository;
        private ICOMPC_CLIBRepository compcClibRepository;
        private IObservacionRepository observacionRepository;
        private IPAGA_MRepository localPagaMRepository;
        private IPAGA_DETRepository pagaDetRepository;
        private IPAR_COMPC_CLIBRepository parCompcClibRepository;
        private IPAR_COMPCRepository parCompcRepository;
        /// <summary>
        /// Receives one kardex movement per purchase line in save, and one per product-type line in
        /// cancel.
        /// </summary>
        private IKardexSae7Repository kardexRepository;
        private IOMINVERepository ominveRepository;
        private IDOCTOSIGCRepository doctoRepository;
        private IPAR_COMPORepository parCompoRepository;
        private IInveRepository inveRepository;
        private ICOMPORepository compoRepository;
        private IMULTRepository multRepository;
        private IMultiInveRepository multiInveRepository;
        private IConfiguracionRepository configuracionRepository;
        private IIMPURepository impuRepository; 
        private ITipoOrdenRepository tipoOrdenRepository;
        private IUpdaterExistenciasInventario updaterConsolidado;
        private XmlCompCRepository xmlRepository = new XmlCompCRepository();
        private IDocumentoRepository ftpRepository = new FtpDocumentoRepository();    
        private IRegistroHistorialInveRepository historialInveRepository;
        private IRegistroHistorialMinveRepository historialMinveRepository;
        #endregion

        public CompraServices(
                ISqlConnectionDB sqlTransaction,
                IFOLIOSCRepository folioCRepository,
                ITblControlCOMPCRepository tblControlRepository,
                IProveedorErpRepository proveedorErpRepository,
                IDateServerRepository dateServerRepository,
                ICOMPCRepository compcRepository,
                ICOMPC_CLIBRepository compcClibRepository,
                IObservacionRepository observacionRepository,
                IPAGA_MRepository localPagaMRepository,
                IPAGA_DETRepository pagaDetRepository,
                IPAR_COMPCRepository parCompcRepository,
                IPAR_COMPC_CLIBRepository parCompcClibRepository,
                IKardexSae7Repository kardexRepository,
                IOMINVERepository ominveRepository,
                IDOCTOSIGCRepository doctoRepository,
                IPAR_COMPORepository parCompoRepository,
                IInveRepository inveRepository,
                ICOMPORepository compoRepository,
                IMULTRepository multRepository,
                IMultiInveRepository multiInveRepository,
                IConfiguracionRepository configuracionRepository,
                ITipoOrdenRepository tipoOrdenRepository,
                IIMPURepository impuRepository,
                IUpdaterExistenciasInventario updaterConsolidado,
                IRegistroHistorialInveRepository historialInveRepository,
                IRegistroHistorialMinveRepository historialMinveRepository)
        {
            this.sqlTransaction = sqlTransaction;
            this.folioCRepository = folioCRepository;
            this.tblControlRepository = tblControlRepository;
            this.proveedorErpRepository = proveedorErpRepository;
            this.dateServerRepository = dateServerRepository;
            this.compCRepository = compcRepository;
            this.compcClibRepository = compcClibRepository;
            this.observacionRepository = observacionRepository;
            this.localPagaMRepository = localPagaMRepository;
            this.pagaDetRepository = pagaDetRepository;
            this.parCompcClibRepository = parCompcClibRepository;
            this.parCompcRepository = parCompcRepository;
            this.kardexRepository = kardexRepository;
            this.ominveRepository = ominveRepository;
            this.doctoRepository = doctoRepository;
            this.parCompoRepository = parCompoRepository;
            this.inveRepository = inveRepository;
            this.compoRepository = compoRepository;
            this.multRepository = multRepository;
            this.multiInveRepository = multiInveRepository;
            this.configuracionRepository = configuracionRepository;
            this.impuRepository = impuRepository;
            this.tipoOrdenRepository = tipoOrdenRepository;
            this.updaterConsolidado = updaterConsolidado;
            this.historialInveRepository = historialInveRepository;
            this.historialMinveRepository = historialMinveRepository;
        }

        /// <summary>
        /// Reset to empty at the start of save and set to the exception message when a step throws;
        /// a false result caused by a repository returning false leaves it empty. cancel does not
        /// reset it first.
        /// </summary>
        public string LOG_ERRORES;
        #region Properties
        /// <summary>
        /// Holds the payable record written by the last save only when that save succeeded; it is
        /// reset to null at the start of every save.
        /// </summary>
        public PAGA_M PagaMInserted { get; set; }
        #endregion
        /// <summary>
        /// Returns true only if no step threw and every chained repository result was true. Because
        /// the results are joined with &amp;&amp;, the writes after the first false are skipped,
        /// while lookups, observation saves and MULT updates still run and are then undone by the
        /// rollback in finally.
        /// </summary>
        public bool save(AltaCompraSae compraSae)
        {
            bool response = true;
            // Read before the try block, so a failure here reaches the caller without the commit
            // or rollback in finally.
            ConfiguracionMultialmacen configMult = this.configuracionRepository.getConfiguracion().ConfiguracionMultialmacen;
            bool isMultiAlmacenactivado = configMult.IsMultialmacenActivado;
            int almacenDefault = configMult.AlmacenDefault;
            LOG_ERRORES = "";
            PagaMInserted = null;
            try
            {
                #region COMPC and COMPO
                //Header
                COMPC_CLIB compcClib = new COMPC_CLIB();

                //Observacion Header
                FolioObservacion observacionKEY = new FolioObservacion();
                
                //Paga_M
                PAGA_M localPagaM = FactoryCompraServices.getPagaM();
                #endregion

                #region Update tblFolio,tblControl
                // Reserves the next purchase folio: the last folio is read, advanced in memory and
                // written back with the document date before anything uses its number.
                FolioC currentFolioC = folioCRepository.getUltimoFolio();
                currentFolioC.NextFolio();
                response = response && folioCRepository.updateFolio(currentFolioC.NumeroFolio, compraSae.FechaDoc);

                // ClaveFolio is bumped and stored at once; the same tblControl object then
                // collects the kardex and observation counters drawn during the lines and is
                // stored again at the end.
                TblControlCOMPC tblControl = this.tblControlRepository.getTblControl();
                tblControl.ClaveFolio += 1;
                response = response && this.tblControlRepository.update(tblControl);
                #endregion

                // The formatted folio is stored in compraSae because the lines also carry it
                // through p.FolioCompra and the kardex factory reads the document from there.
                compraSae.Folio = MyHelpers.setFormatClaveSae(currentFolioC.NumeroFolio.ToString());
                //Header compres (built once the folio is known, since FOLIO is read from it)
                COMPC compC = FactoryCompraServices.getCompC(compraSae,almacenDefault);

                compC.CVE_DOC = compraSae.Folio;
                compcClib.CLAVE_DOC = compraSae.Folio;
                // The observation key starts at the stored ClaveObservacion; the same key object
                // goes to every observation save, and the value it holds afterwards is written
                // back to tblControl at the end.
                observacionKEY.NumeroFolio = tblControl.ClaveObservacion;

                // Read through .Value inside the loop, so a null server date throws at the first
                // line and the whole document is rolled back.
                DateTime? currentDate = this.dateServerRepository.getDate();

                #region Observacion
                // CVE_OBS stays 0 when the observation save returns false; otherwise the header
                // points at the key the saved observation received.
                compC.CVE_OBS = 0;
                if(this.observacionRepository.save(compraSae.Observacion,observacionKEY))
                {
                    compC.CVE_OBS = compraSae.Observacion.Clave;
                }
                #endregion

                response = response && this.compCRepository.save(compC);
                response = response && this.compcClibRepository.Save(compcClib);

                #region Paga_M
                // The payable record is filled from the document with the payment date FechaPag,
                // not the document date.
                localPagaM.setDatosCompraSae(compraSae, compraSae.FechaPag);
                response = response && this.localPagaMRepository.Save(localPagaM);
                #endregion
                //--Partidas
                Dictionary<string, float> diccionarioDocumentosEnlazados = new Dictionary<string, float>();
                // 1-based line counter; it becomes both IndexPartida and the NUM_PART of the
                // extra-fields row.
                int count = 0;
                foreach (AltaCompraSae_Partida p in compraSae.Partidas)
                {
                    // A missing tax scheme throws, which aborts the whole document and rolls back
                    // everything written so far, including the folio reservation.
                    IMPU producto = this.impuRepository.getBy(p.Esquema);
                    if (producto == null)
                        throw new Exception(String.Format("No se encontro el esquema {0}. Revise el producto [{1}]", p.Esquema, p.Producto));

                    Inve existencia = inveRepository.existenciaBy(p.Producto);
                    p.TipoProducto = existencia.TIPO_ELE;
                    // Only type "P" lines draw a kardex movement number from the shared
                    // UltimoMovimiento counter; with UltimoMovimiento at 120 and lines of types P,
                    // other, P, the numbers are 121, 0, 122.
                    p.NumeroMovimientoKardex = p.TipoProducto.Equals("P")?++tblControl.UltimoMovimiento : 0;
                    p.IndexPartida = ++count;
                    p.FolioCompra = compraSae.Folio;
                    // The stock and average cost read before the update are kept on the line so
                    // the kardex factory can compute from the prior values.
                    p.Existencia = existencia.EXIST;//Existencias de inve
                    p.CostoPromedio = existencia.COSTO_PROM;
                    p.ClaveFolioKardex = tblControl.ClaveFolio;

                    PAR_COMPC parCompc = FactoryCompraServices.getParCompc(p,producto,almacenDefault);
                   
                    PAR_COMPC_CLIB parCompcClib = new PAR_COMPC_CLIB()
                    {
                        CLAVE_DOC = compraSae.Folio,
                        NUM_PART = count
                    };

                    // Line observations share the header's key object. When one is saved, a new
                    // kardex observation number is drawn and an OMINVE row holding the text is
                    // stored under that number.
                    bool saveOBSPartida = this.observacionRepository.save(p.Observacion, observacionKEY);
                    
                    if (saveOBSPartida)
                    {                        
                        p.ClaveObservacionKardex =++tblControl.ClaveObservacionKardex;
                        parCompc.CVE_OBS = p.Observacion.Clave;
                        OMINVE oMinve = new OMINVE()
                        {
                            STR_OBS = p.Observacion.Content,
                            CVE_OBS = p.ClaveObservacionKardex.ToString()
                        };
                        this.ominveRepository.Save(oMinve);

                    }

                    // Built only after all line fields above are set, because the factory reads
                    // them from p.
                    KardexSae7 kardex = FactoryCompraServices.getKardex(compraSae, p,almacenDefault);

                    response = response && this.parCompcRepository.save(parCompc);
                    response = response && this.parCompcClibRepository.save(parCompcClib);
                    response = response && this.kardexRepository.save(kardex);
                    // Stock takes the values the line and kardex carry: the line's new stock, the
                    // kardex final average cost and the line cost as last cost. The history row is
                    // built after these assignments, so it records the new values.
                    existencia.EXIST = p.NuevaExistencia;
                    existencia.COSTO_PROM = kardex.COSTO_PROM_FIN;
                    existencia.ULT_COSTO = p.CostoDevolucion;
                    existencia.FCH_ULTCOM = currentDate.Value.ToShortDateString();
                    RegistroHistorialInve historial = FactoryCompraServices.getInveHistorial(existencia);
                    Console.WriteLine("isSave existenciasCompra ant: " + response.ToString());
                    response = response && this.inveRepository.updateExistenciaCompra(existencia);
                    Console.WriteLine("isSave existenciasCompra pos: " + response.ToString());
                    response = response && this.historialInveRepository.save(historial);
                    Console.WriteLine("hitorialInveRepository: " + response.ToString());
                    response = response && this.historialMinveRepository.save(kardex);
                    Console.WriteLine("hitorialMinveRepository: " + response.ToString());
                    // With multi-warehouse on, the purchased quantity is added to the product's
                    // row for the line's warehouse; a missing row is only logged, and the document
                    // still goes through.
                    if (isMultiAlmacenactivado)
                    {
                        MULT mult = multRepository.getBy(p.Producto, p.NumeroAlmacen);
                        if (mult == null)
                        {
                            Console.WriteLine($"El Producto [{p.Producto}] No existe en el Almacén #{p.NumeroAlmacen}(Tabla MULT de la base de datos SAE).");
                        }
                        else
                        {
                            mult.EXIST = mult.EXIST + p.Cantidad;
                            multRepository.update(mult);
                        }
                    }

                    // Order linking runs only for lines that name an order, and only while every
                    // step so far has succeeded.
                    if (!String.IsNullOrEmpty(p.FolioOrden) & response)
                    {
                        // The order line's current pending quantity and the received quantity go
                        // into PXRCompras, and its CantidaAActualizar is written back as the new
                        // pending amount.
                        float pxrActual = parCompoRepository.getPXR(p.FolioOrden, p.Producto, p.NumPartida);
                        float cantidadActualizar = p.Cantidad;
                        PXRCompras pxr = new PXRCompras(cantidadActualizar, pxrActual);

                        // Two link rows are saved for the same line, one per direction; cancel
                        // later reads them back by the type pairs "o"/"c" and "c"/"o".
                        DOCTOSIGC doctoSigCTipoC = FactoryCompraServices.getInstanceTipoC(p);
                        DOCTOSIGC doctoSigCTipoO = FactoryCompraServices.getInstanceTipoO(p);

                        response = response && this.doctoRepository.Save(doctoSigCTipoC);
                        Console.WriteLine("doctoSigCTipoC: " + response.ToString());
                        response = response && this.doctoRepository.Save(doctoSigCTipoO);
                        Console.WriteLine("doctoSigCTipoO: " + response.ToString());
                        response = response && this.parCompoRepository.updatePXR(p.FolioOrden, p.Producto, p.NumPartida, pxr.CantidaAActualizar);
                        Console.WriteLine("updatePXR: " + response.ToString());

                        // The remaining pending amounts are summed per order, so an order linked
                        // from several lines gets the total left across the order lines touched
                        // here.
                        if (!diccionarioDocumentosEnlazados.ContainsKey(p.FolioOrden))
                        {
                            diccionarioDocumentosEnlazados.Add(p.FolioOrden, pxr.CantidaAActualizar);
                        }
                        else
                        {
                            diccionarioDocumentosEnlazados[p.FolioOrden] += pxr.CantidaAActualizar;
                        }
                        Console.WriteLine("Salvar doctosSiguientes: " + response.ToString());
                    }
                }

                // An order is marked finished unless something stays pending: a remaining sum
                // above zero, or a partial delivery with fewer lines than the document originally
                // had. When PartidasOriginales is 0 the partial test is off; with
                // PartidasOriginales 3 and 2 lines, every linked order is marked partial even if
                // its sum is 0.
                foreach (KeyValuePair<string, float> item in diccionarioDocumentosEnlazados)
                {
                    TipoAfectacionEnlazado tipoAfectacion = TipoAfectacionEnlazado.Terminada;
                    bool isEntregaParcial = false;
                    if (compraSae.PartidasOriginales > 0 && compraSae.Partidas.Count < compraSae.PartidasOriginales)
                    {
                        isEntregaParcial = true;
                    }

                    if (item.Value > 0f | isEntregaParcial)
                    {
                        tipoAfectacion = TipoAfectacionEnlazado.Parcial;
                    }
                    var update = new COMPO() {CVE_DOC = item.Key};
                    response = response && this.compoRepository.updateAfectacionFromCompra(update, tipoAfectacion);
                }
                Console.WriteLine("diccionarioDocumentosEnlazados: " + response.ToString());
                // The final tblControl save persists the movement and kardex observation counters
                // drawn during the lines, together with the observation key as the observation
                // saves left it.
                tblControl.ClaveObservacion = observacionKEY.NumeroFolio;
                response = response && this.tblControlRepository.update(tblControl);

                if (response)
                    PagaMInserted = localPagaM;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing scheme, turns into a false result with its
                // message kept in LOG_ERRORES.
                response = false;
                LOG_ERRORES = ex.Message;
                Console.WriteLine("Error: {0}", ex);
            }
            finally
            {
                Console.WriteLine("Finally:" + response.ToString());
                //Save or delete all changes
                if (response)
                { 
                    // Both branches close and reopen the connection after committing or rolling
                    // back, so the next call starts on an open connection.
                    this.sqlTransaction.commit();
                    this.sqlTransaction.close();
                    this.sqlTransaction.open();
                }
                else
                {
                    this.sqlTransaction.rollback();
                    this.sqlTransaction.close();
                    this.sqlTransaction.open();
                }
            }

            return response;
        }

        /// <summary>
        /// Cancels a saved purchase. Folio, Proveedor and every line's TipoProducto, Cantidad,
        /// NumPartida, FolioCompra and NumeroAlmacen are read from compraSae rather than from the
        /// database, so they must match what save stored.
        /// </summary>
        public bool cancel(AltaCompraSae compraSae)
        {
            bool response = true;
            try
            {
                ConfiguracionMultialmacen configMult = this.configuracionRepository.getConfiguracion().ConfiguracionMultialmacen;
                bool isMultiAlmacenactivado = configMult.IsMultialmacenActivado;
                int almacenDefault = configMult.AlmacenDefault;
                DateTime? currentDate = dateServerRepository.getDate();
                // Either refusal throws before anything is written; the catch turns it into a
                // false result and finally rolls back.
                if (this.compCRepository.documentHasStatusCancel(compraSae.Folio))
                {
                    throw new Exception("Este documento no puede ser cancelado debido a las siguientes razones: 1) Ha sido cancelado previamente. 2) Se encuentra enlazado completamente. 3) Compra con devoluciones");
                }

                if (pagaDetRepository.countRegistros(compraSae.Folio,compraSae.Proveedor.Clave) > 0)
                {
                    throw new Exception("Este documento tienen cargos o abonos en cuentas por pagar");
                }

                // Stored unchanged here; the counters advanced below are persisted by the last
                // update in this method.
                TblControlCOMPC tblControl = this.tblControlRepository.getTblControl();
                response = response && this.tblControlRepository.update(tblControl);
                Console.WriteLine("IsCancel tblcontrol " + response.ToString());
                response = response && this.compCRepository.cancel(compraSae.Folio, currentDate.Value);
                Console.WriteLine("IsCancel compcCancel" + response.ToString());
                response = response && this.localPagaMRepository.deleteFromCompra(compraSae.Folio);
                Console.WriteLine("IsCancel pagaMRepository" + response.ToString());

                // A new ClaveFolio is drawn for this document's cancellation kardex rows and
                // stored with the final update.
                tblControl.ClaveFolio += 1;
                foreach (AltaCompraSae_Partida p in compraSae.Partidas)
                {
                    Inve existencia = inveRepository.existenciaBy(p.Producto);
                    Console.WriteLine(p.Producto + "Tipo de producto: " + p.TipoProducto);
                    // Only type "P" lines touch stock; here TipoProducto comes from the caller's
                    // line, whereas save read it from inve.
                    if (p.TipoProducto.Equals("P"))
                    {
                        // Stock below zero aborts the whole cancellation; with stock 3 and a line
                        // quantity of 5, the result is -2 and the method throws.
                        existencia.EXIST = (existencia.EXIST - p.Cantidad);
                        if (existencia.EXIST < 0)
                        {
                            throw new Exception("El inventario no puede tener un valor negativo. Revise la cantidad facturada y el inventario.\n");// Una excepcion es manejada atravez de un ciclo try-catch
                        }
                        p.ClaveFolioKardex = tblControl.ClaveFolio;
                        p.NumeroMovimientoKardex = p.TipoProducto.Equals("P")?++tblControl.UltimoMovimiento : 0;
                        p.Existencia = existencia.EXIST;//Existencias de inve

                        // The movement number of the original purchase line is passed to the
                        // cancellation kardex factory.
                        int movimientoEnlazado = parCompcRepository.getNumMov(p.FolioCompra, p.Producto, p.NumPartida); //Con esto recupero la partida de esta compra
                        Console.WriteLine($"movimientoEnlazado: {movimientoEnlazado}");
                        KardexSae7 kardex = FactoryCompraServices.getKardexCancelacion(compraSae, p,existencia,movimientoEnlazado,almacenDefault);
                        Console.WriteLine($"Refer: {kardex.REFER} - Almacen: {kardex.ALMACEN}");
                       
                        // As in save, stock takes the cost figures computed for the kardex row,
                        // and the history row is built after the update so it records the new
                        // values.
                        existencia.COSTO_PROM = kardex.COSTO_PROM_FIN;
                        existencia.ULT_COSTO = p.CostoDevolucion;
                        existencia.FCH_ULTCOM = currentDate.Value.ToShortDateString();

                        response = response && this.kardexRepository.save(kardex);
                        Console.WriteLine("IsCancel kardex" + response.ToString());
                        response = response && inveRepository.updateExistenciaCompra(existencia);
                        Console.WriteLine("IsCancel inve" + response.ToString());
                        RegistroHistorialInve historial = FactoryCompraServices.getInveHistorial(existencia);
                        Console.WriteLine("isSave existenciasCompra pos: " + response.ToString());
                        Console.WriteLine($"Costo Promedio: {historial.COSTO_PROM}");
                        response = response && this.historialInveRepository.save(historial);
                        Console.WriteLine("hitorialInveRepository: " + response.ToString());
                        response = response && this.historialMinveRepository.save(kardex);
                        // The purchased quantity leaves the line's warehouse again, as save put it
                        // in; a missing row is skipped.
                        MULT mult = isMultiAlmacenactivado ? multRepository.getBy(p.Producto, p.NumeroAlmacen) : null;
                        if (mult != null)
                        {
                            mult.EXIST = mult.EXIST - p.Cantidad;
                            multRepository.update(mult);
                        }
                    }
                }
                // For each purchase-to-order link, the line whose NumPartida matches PART_E gives
                // the quantity added back to that order line's pending amount; a PXR of 2 after
                // receiving 5 becomes 7. Links without a matching line are skipped.
                IEnumerable<DOCTOSIGC> doctosSigTipoC = doctoRepository.getDoctosEBy(compraSae.Folio, "o", "c");
                foreach(DOCTOSIGC docto in doctosSigTipoC)
                {
                    AltaCompraSae_Partida partidaCompra = compraSae.Partidas.Cast<AltaCompraSae_Partida>().Where(p => p.NumPartida == docto.PART_E).FirstOrDefault();
                    if(partidaCompra != null)
                    {
                        string folioOrden = docto.CVE_DOC;
                        float pxrActual = parCompoRepository.getPXR(folioOrden, partidaCompra.Producto, docto.PARTIDA);
                        pxrActual += partidaCompra.Cantidad;
                        Console.WriteLine("Is Cancel pre update pxr: " + response.ToString() + "Folio orden: " + folioOrden);
                        response = response && this.parCompoRepository.updatePXR(folioOrden, partidaCompra.Producto, docto.PARTIDA, pxrActual);
                        Console.WriteLine("Is Cancel pos update pxr: " + response.ToString());
                    }
                }

                IEnumerable<DOCTOSIGC> doctosSigc = doctoRepository.getDoctosBy(compraSae.Folio, "c", "o");
                // Collapses the links to one entry per order folio; a missing folio becomes an
                // empty string and is skipped below.
                doctosSigc = doctosSigc.GroupBy(d => d.CVE_DOC_E).Select(s=> new DOCTOSIGC() {CVE_DOC_E = s.FirstOrDefault()?.CVE_DOC_E ?? ""}).ToList();
                foreach(var documentoO in doctosSigc)
                {
                    string folioOrden = documentoO.CVE_DOC_E;
                    if (!string.IsNullOrEmpty(folioOrden))
                    {
                        // Each order is re-evaluated from its totals after the pending amounts
                        // were restored. PXR 0 leaves the order untouched. PXR equal to CANT, for
                        // example 10 and 10, sets "O", and anything between, for example PXR 4,
                        // sets "P" and the order status to "Pendiente".
                        PAR_COMPO pxrCantidad = parCompoRepository.getSumPXRAndCANT(folioOrden);
                        float pxrActual = pxrCantidad.PXR;
                        float cant = pxrCantidad.CANT;
                        COMPO update = new COMPO() {CVE_DOC = folioOrden};
                        TipoOrden tipoOrden = new TipoOrden()
                        {
                            OrdenSae = folioOrden,
                            Estatus = "Pendiente"
                        };
                        if (pxrActual > 0f)
                        {
                            string afectacion = "P";
                            if (pxrActual == cant)
                            {
                                afectacion = "O";
                            }
                            response = response && this.compoRepository.updateAfectacionFromCancelacionCompra(update, afectacion);
                            Console.WriteLine("IsCancel updateAfectacionFromCancelacionCompra" + response.ToString());
                            tipoOrdenRepository.updateStatus(tipoOrden);
                            Console.WriteLine("IsCancel tipoOrden" + response.ToString());
                        }
                    }

                }


                // Persists ClaveFolio and UltimoMovimiento as advanced by the cancellation lines.
                response = response && this.tblControlRepository.update(tblControl);
                Console.WriteLine("IsCancel update tblControl" + response.ToString());
            }
            catch (Exception ex)
            {
                // Unlike save, the exception is not printed; only its message is kept.
                LOG_ERRORES = ex.Message;
                response = false;
            }
            finally
            {
                Console.WriteLine("finally isCancel: " + response.ToString());
                // Same commit or rollback, then reconnect, sequence as save.
                if (response)
                {
                    this.sqlTransaction.commit();
                    this.sqlTransaction.close();
                    this.sqlTransaction.open();
                }
                else
                {
                    this.sqlTransaction.rollback();
                    this.sqlTransaction.close();
                    this.sqlTransaction.open();
                }
            }
            return response;
        }

        /// <summary>
        /// Builds one TransactionSqlConnectionDB and passes it to every repository that takes a
        /// connection; the date and configuration repositories are built without it.
        /// </summary>
        public static CompraServices getInstance()
        {
            ISqlConnectionDB transaction = new TransactionSqlConnectionDB();
            CompraServices compraSae =
                new CompraServices(
                    transaction,
                    new SqlFOLIOSCRepository(TipoDocumentoFolio.compra, transaction),
                    new SqlTblControlCOMPCRepository(transaction),
                    new SqlProveedorErpRepository(transaction),
                    new SqlDateServerRepository(),
                    new ConcreteSae7.SqlCOMPCRepository(transaction),
                    new SqlCOMPC_CLIBRepository(transaction),
                    new SqlObservacionRepository(transaction),
                    new SqlPAGA_MRepository(transaction),
                    new SqlPAGA_DETRepository(transaction),
                    new SqlPAR_COMPCRepository(transaction),
                    new SqlPAR_COMPC_CLIBRepository(transaction),
                    new SqlKardexSae7Repository(transaction),
                    new SqlOMINVERepository(transaction),
                    new SqlDOCTOSIGCRepository(transaction),
                    new SqlPAR_COMPORepository(transaction),
                    new SqlInveRepository(transaction),
                    new SqlCOMPORepository(transaction),
                    new SqlMULTRepository(transaction),
                    new SqlMultiInveRepository(transaction),
                    new SqlConfiguracionRepository(),
                    new SqlTipoOrdenRepository(transaction),
                    new SqlIMPURepository(transaction),
                    new SqlRemoteUpdaterExistenciasInventario(null),
                    new SqlRegistroHistorialInveRepository(transaction),
                    new SqlRegistroHistorialMinveRepository(transaction)
            );
            return compraSae;
        }
    }
}
