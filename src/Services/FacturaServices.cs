/*
 * Records and cancels sales invoices in a SAE-style database. save writes these pieces: the
 * invoice header and its lines, the customer balance, a log entry and the receivable. It also
 * writes inventory and kardex movements and links to source quotations or remissions, then uploads
 * an XML copy over FTP. Cancel returns the stock, marks the invoice cancelled, deletes its
 * receivable and gives linked remissions their pending quantities back. Both methods take
 * consecutive keys from the TblControlFACTF record, change it while working and save it again
 * before finishing. Each call ends by committing the shared ISqlConnectionDB when its running
 * result stayed true, or rolling it back otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Entities;
using Model.Abstract;
using System.Data;
using Model.Helpers;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Shared;

namespace Model.Services
{
    /// <summary>
    /// getInstance builds one of these with every transactional repository on the same connection,
    /// so one commit or rollback covers a whole invoice.
    /// </summary>
    public class FacturaServices
    {
        /// <summary>
        /// The connection whose commit or rollback at the end of save and Cancel decides whether
        /// the writes made through the repositories take effect; it is reopened after each call.
        /// </summary>
        private ISqlConnectionDB sqlTransaction;
        private IFOLIOSFRepository folioRepository;
        private ITblControlFACTFRepository tblControlRepository;
        private IInfCliRepository infCliRepository;
        private IOBS_DOCFRepository observacionRepository;
        private IBitaRepository bitaRepository;
        private IPAR_FACTFRepository parFactFRepository;
        private IFACTFRepository factFRepository;
        private IClienteErpRepository clienteErpRepository;
        private IClienteSaeRepository clienteSaeRepository;
        private ICUEN_MRepository cuenMRepository;
        private ICUEN_DETRepository cuenDetRepository;
        private IDOCTOSIGFRepository doctoRepository;
        private IKardexSae7Repository kardexRepository;
        private IInveRepository inveRepository;
        private IOMINVERepository ominveRepository;
        private IFACTCRepository factCRepository;
        private IFACTRRepository factRRepository;
        private IPAR_FACTCRepository parFactCRepository;
        private IPAR_FACTRRepository parFactRRepository;
        private IMULTRepository multRepository;
        private IMultiInveRepository multiInveRepository;
        private IConfiguracionRepository configuracionRepository;
        private IDateServerRepository dateServerRepository;
        private IIMPURepository impuRepository;
        private IEstVentasRefaccionesRepository estVentasRefaccionesRepository;
        /// <summary>
        /// Created here rather than injected; writes the invoice XML to a local file, and save and
        /// Cancel then hand that file's path to ftpRepository.
        /// </summary>
        private XmlFactFRepository xmlRepository;
        private IDocumentoRepository ftpRepository;
        /// <summary>
        /// Reset to empty at the start of save and Cancel. After a caught exception it holds the
        /// full ToString in save but only the Message in Cancel. It stays empty when a call failed
        /// only because a repository returned false.
        /// </summary>
        public string LOG_ERRORES;
        public FacturaServices(ISqlConnectionDB sqlTransaction, IFOLIOSFRepository folioRepository, ITblControlFACTFRepository tblControlRepository, IInfCliRepository infCliRepository, IOBS_DOCFRepository observacionRepository, IBitaRepository bitaRepository, IPAR_FACTFRepository parFactFRepository, IFACTFRepository factFRepository, IClienteErpRepository clienteErpRepository, IClienteSaeRepository clienteSaeRepository, ICUEN_MRepository cuenMRepository, ICUEN_DETRepository cuenDetRepository, IDOCTOSIGFRepository doctoRepository, IKardexSae7Repository kardexRepository, IInveRepository inveRepository, IOMINVERepository ominveRepository, IFACTCRepository factCRepository, IFACTRRepository factRRepository, IPAR_FACTCRepository parFactCRepository, IPAR_FACTRRepository parFactRRepository, IMULTRepository multRepository, IMultiInveRepository multiInveRepository, IConfiguracionRepository configuracionRepository, IDateServerRepository dateServerRepository, IIMPURepository impuRepository, IEstVentasRefaccionesRepository estVentasRefaccionesRepository)
        {
            this.sqlTransaction = sqlTransaction;
            this.folioRepository = folioRepository;
            this.tblControlRepository = tblControlRepository;
            this.infCliRepository = infCliRepository;
            this.observacionRepository = observacionRepository;
            this.bitaRepository = bitaRepository;
            this.parFactFRepository = parFactFRepository;
            this.factFRepository = factFRepository;
            this.clienteErpRepository = clienteErpRepository;
            this.clienteSaeRepository = clienteSaeRepository;
            this.cuenMRepository = cuenMRepository;
            this.cuenDetRepository = cuenDetRepository;
            this.doctoRepository = doctoRepository;
            this.kardexRepository = kardexRepository;
            this.inveRepository = inveRepository;
            this.ominveRepository = ominveRepository;
            this.factCRepository = factCRepository;
            this.factRRepository = factRRepository;
            this.parFactCRepository = parFactCRepository;
            this.parFactRRepository = parFactRRepository;
            this.multRepository = multRepository;
            this.multiInveRepository = multiInveRepository;
            this.configuracionRepository = configuracionRepository;
            this.dateServerRepository = dateServerRepository;
            this.impuRepository = impuRepository;
            this.estVentasRefaccionesRepository = estVentasRefaccionesRepository;
            xmlRepository = new XmlFactFRepository();
            ftpRepository = new FtpDocumentoRepository();
        }

        /// <summary>
        /// Guarda una factura asi como su bitcacora y los movimientos de kardex asociados
        /// </summary>
        public bool save(AltaFacturaSae facturaSae, Usuario currentUser)
        {
            // Running success flag chained with && after each write, so once one chained call
            // returns false the later chained calls are skipped. Calls outside the chain, such as
            // the ERP balance update, observation saves and statistic reads, still run. The
            // finally block reads the flag to choose commit or rollback.
            bool result = true;
            // Read before the try block, so an exception here goes straight to the caller without
            // commit, rollback or LOG_ERRORES.
            bool isMultialmacen = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen.IsMultialmacenActivado;

            LOG_ERRORES = "";

            try
            {
                // A null user is replaced by a fixed user with Id 1, whose data then goes into the
                // log entry and the receivable.
                if (currentUser == null)
                {
                    currentUser = new Usuario { Name = "Sistemas", Id = 1 };
                }

                // An invoice with no lines is rejected before any key is used; because the throw
                // is inside the try, it still triggers a rollback and fills LOG_ERRORES.
                if (facturaSae.Partidas.Count <= 0)
                {
                    throw new Exception("No existen partidas.No se puede realizar esta acción.");
                }

                // Server date; .Value throws when the repository returns null, and that is caught
                // and rolls everything back.
                DateTime currentDate = dateServerRepository.getDate().Value;

                XmlFactF xml = new XmlFactF();


                List<Inve> productosQueAfectanElInventario = new List<Inve>();

                // The last folio is advanced in memory, formatted into the invoice key and written
                // back with the date, so a rollback also gives the folio back.
                FOLIOSF folio = folioRepository.getUltimoFolio();
                folio.nextFolio();

                facturaSae.Folio = MyHelpers.setFormatClaveSae(folio.ULT_DOC.ToString(), 20);
                result = folioRepository.updateFolio(folio.ULT_DOC, currentDate);

                // Source of the invoice's consecutive keys. UltimoFolioKardex is taken once per
                // invoice and shared by all its kardex rows; UltimaClaveBita is taken for the log
                // entry. Later UltimoDatoMostrador, UltimoMovimientoKardex for each stocked line
                // and UltimoFolioObservacionKardex for each kardex observation are taken too. It
                // is saved here and again after the loop so those later increments are stored.
                TblControlFACTF tblControl = tblControlRepository.getTblControl();
                tblControl.UltimoFolioKardex += 1;
                tblControl.UltimaClaveBita += 1;

                result = result && tblControlRepository.update(tblControl);

                // The returned value, stored under this name, is only passed to getCuenM as its
                // third argument.
                int cveCteSae = clienteErpRepository.getDiasCredito(facturaSae.ClaveCliente);

                // The new balance comes from the caller and is written to both customer tables,
                // but only the SAE write counts toward result.
                result = result && clienteSaeRepository.updateSaldo(facturaSae.ClaveCliente, facturaSae.NuevoSaldoCliente);
                clienteErpRepository.updateSaldo(facturaSae.ClaveCliente, facturaSae.NuevoSaldoCliente);//Actualiza el saldo del cliente en la tabla de clientes

                //INF_CLI
                ClienteSae cliente = facturaSae.ClienteSae;

                // Raised in memory only; it reaches the database with the tblControl update after
                // the loop.
                tblControl.UltimoDatoMostrador += 1;
                int cveInfCli = tblControl.UltimoDatoMostrador;
                InfCli infCli = FactoryCommonFacturaService.getInfCli(cliente, cveInfCli);

                result = result && infCliRepository.save(infCli);

                //OBS_DOCF
                int cveObsDoc = FactoryCommonFacturaService.saveObservacion(observacionRepository, facturaSae.Observacion, tblControl);

                //Bita
                Bita bita = FactoryFacturaService.getBita(facturaSae, tblControl.UltimaClaveBita, currentUser);

                result = result && bitaRepository.save(bita);

                //Cuen_M
                CUEN_M cuenM = FactoryFacturaService.getCuenM(facturaSae, cveObsDoc, cveCteSae, currentUser.Id);

                result = result && cuenMRepository.save(cuenM);

                int partidasCount = 0;
                // Sums PXR per linked source folio. For example, two lines linked to the same
                // remission with PXR 2 and 0 give 2, which later sets that document to P; a total
                // of 0 sets it to T.
                Dictionary<String, Single> amountAfectedPerDocument = new Dictionary<string, Single>();

                foreach (AltaFacturaSae_Partida partida in facturaSae.Partidas)
                {
                    // Tax scheme for the line; unlike Cancel, a missing scheme is not checked here
                    // and is passed on as returned.
                    IMPU esquema = impuRepository.getBy(partida.Esquema);

                    // A linked line may not invoice more than its source expects. For example,
                    // Cantidad 5 against CantidadEsperada 4 throws and rolls back the whole
                    // invoice.
                    if (partida.IsBindingToDocument && partida.Cantidad > partida.CantidadEsperada)
                        throw new Exception(String.Format("Las cantidad del producto {0} excede la cantidad definida en el documento enlazado", partida.Producto));

                    Inve inveActual = inveRepository.existenciaBy(partida.Producto);
                    // Position of the line within the invoice, counting from 1: the first line
                    // gets 1, the second 2.
                    partida.IndexPartida = partidasCount += 1;
                    partida.FolioFactura = facturaSae.Folio;

                    int numMov = 0;
                    int cveOminve = 0;

                    // Runs for every line, before the stock branch; a positive return also
                    // produces an OMINVE row for stocked lines.
                    int cveObsKardex = FactoryCommonFacturaService.saveObservacion(observacionRepository, partida.Observacion, tblControl);

                    // Only products of type "P" move stock and kardex, and never on an invoice of
                    // type "Remision"; other lines keep numMov and cveOminve at 0.
                    if (partida.TipoProd.Equals("P") && facturaSae.TipoFactura != "Remision")
                    {
                        //Actualiza el ultimo movimiento de kardex, para favor de hacerlo tambien en la base de datos de SAE
                        tblControl.UltimoMovimientoKardex += 1;
                        numMov = tblControl.UltimoMovimientoKardex;

                        // Stock is written before the negative check, and the throw below rolls
                        // that update back. For example, EXIST 3 with Cantidad 5 gives -2 and
                        // throws.
                        inveActual.EXIST -= partida.Cantidad;

                        result = result && inveRepository.updateExistenciaFactura(inveActual);

                        if (inveActual.EXIST < 0)
                        {
                            throw new Exception("El inventario no puede tener un valor negativo. Revise la cantidad facturada y el inventario.\n");
                        }

                        //Si tiene configuracion de multialmacen activada
                        if (isMultialmacen)
                        {
                            // With multi-warehouse on, the line's warehouse row is reduced as well
                            // and may not go below zero.
                            MULT multactual = multRepository.getBy(partida.Producto, partida.NumeroAlmacen);

                            multactual.EXIST = multactual.EXIST - partida.Cantidad;

                            if (multactual.EXIST < 0)
                            {
                                throw new Exception(String.Format("El producto {0} no tiene suficientes existencias para realizar la transaccion.", partida.Producto));
                            }

                            result = result && multRepository.update(multactual);
                        }

                        if (cveObsKardex > 0)
                        {
                            tblControl.UltimoFolioObservacionKardex += 1;
                            cveOminve = tblControl.UltimoFolioObservacionKardex;
                            OMINVE ominve = FactoryFacturaService.getOminve(partida.Observacion, cveOminve);

                            result = result && ominveRepository.Save(ominve);
                        }

                        // The kardex row carries the stock left after this line, the line's own
                        // movement number and the kardex folio shared by the whole invoice; it is
                        // also collected for the XML.
                        KardexSae7 kardex = FactoryFacturaService.getKardex(facturaSae, partida, inveActual.EXIST, numMov, tblControl.UltimoFolioKardex, cveOminve, currentDate);

                        result = result && kardexRepository.save(kardex);
                        xml.Minves.Add(kardex);

                        //Actualizar meses de venta
                        Single cant_mes1 = estVentasRefaccionesRepository.getMes1(partida.Producto);
                        // Month-one sales grow by the invoiced quantity, for example 4 already
                        // sold plus 3 gives 7; updateAll is then called for the same product.
                        Single ventaAcumulada = cant_mes1 + partida.Cantidad;
                        result = result && estVentasRefaccionesRepository.updateCantMes(partida.Producto, ventaAcumulada);
                        result = result && estVentasRefaccionesRepository.updateAll(partida.Producto);
                    }

                    // Every line, stocked or not, gets its PAR_FACTF row; lines that are not
                    // stocked pass movement number 0.
                    PAR_FACTF parFactF = FactoryFacturaService.getPartFactF(facturaSae, partida, inveActual, cveObsKardex, numMov, esquema);

                    result = result && parFactFRepository.save(parFactF);

                    // A linked line records the link as two DOCTOSIGF rows. It also writes its PXR
                    // as the new pending quantity on the source line, found by folio, product and
                    // line number.
                    if (partida.IsBindingToDocument)
                    {

                        DOCTOSIGF doctoF = FactoryFacturaService.CreateInstanceTipoF(partida, facturaSae.TipoFactura);
                        DOCTOSIGF doctoC = FactoryFacturaService.CreateInstanceTipoC(partida, facturaSae.TipoFactura);

                        result = result && doctoRepository.save(doctoF);
                        result = result && doctoRepository.save(doctoC);

                        // PXR comes from the caller and is written unchanged; it is not recomputed
                        // here.
                        Single pxs = partida.PXR;


                        if (facturaSae.TipoFactura.Equals("Remision"))
                        {
                            PAR_FACTR parRemision = new PAR_FACTR();
                            parRemision.CVE_DOC = partida.FolioEnlazado;
                            parRemision.CVE_ART = partida.Producto;
                            parRemision.NUM_PAR = partida.NumPartida;
                            parRemision.PXS = pxs;

                            result = result && parFactRRepository.updatePXS(parRemision);
                        }

                        if (facturaSae.TipoFactura.Equals("Cotizacion"))
                        {
                            PAR_FACTC parCotizacion = new PAR_FACTC();
                            parCotizacion.CVE_DOC = partida.FolioEnlazado;
                            parCotizacion.CVE_ART = partida.Producto;
                            parCotizacion.NUM_PAR = partida.NumPartida;
                            parCotizacion.PXS = pxs;

                            result = result && parFactCRepository.updatePXS(parCotizacion);
                        }

                        // Accumulated per source folio for the status update after the loop.
                        if (!amountAfectedPerDocument.ContainsKey(partida.FolioEnlazado))
                            amountAfectedPerDocument.Add(partida.FolioEnlazado, pxs);
                        else
                            amountAfectedPerDocument[partida.FolioEnlazado] += pxs;
                    }

                    xml.Partidas.Add(parFactF);
                }

                // The header is built from tblControl after all per-line increments.
                FACTF factura = FactoryFacturaService.getFACTF(facturaSae, tblControl, cveObsDoc, currentDate);

                result = result && factFRepository.save(factura);
                // Second save of the control record, carrying the counters raised inside the loop.
                result = result && tblControlRepository.update(tblControl);

                xml.Header = factura;

                foreach (var item in amountAfectedPerDocument)
                {
                    // A positive pending total gives P; zero or a negative total gives T. The
                    // status goes to the quotation or remission table according to TipoFactura,
                    // and to neither for other types.
                    TipoAfectacionEnlazado enumAfectacion = item.Value > 0 ? TipoAfectacionEnlazado.P : TipoAfectacionEnlazado.T;

                    if (facturaSae.TipoFactura.Equals("Cotizacion"))
                    {
                        FACTC cont = new FACTC { CVE_DOC = item.Key };

                        result = result && factCRepository.updateAfectacionFromFactura(cont, enumAfectacion);
                    }

                    if (facturaSae.TipoFactura.Equals("Remision"))
                    {
                        FACTR cont = new FACTR { CVE_DOC = item.Key };

                        result = result && factRRepository.updateAfectacionFromFactura(cont, enumAfectacion);
                    }
                }

                string pathXml = "";
                // The branch id feeds the XML UUID, and podRemoto is the FTP folder for new
                // invoices.
                string sucursal = configuracionRepository.getConfiguracion().Sucursales.SucursalActual;

                string podRemoto = PathsFtp.getPathFacturaService();

                xml.setUUID(sucursal);

                // The XML is written only if every earlier chained step succeeded, and uploaded
                // only if the write did. A failed upload makes result false and rolls back the
                // database work as well.
                result = result && xmlRepository.save(xml, out pathXml);
                result = result && ftpRepository.upload(pathXml, podRemoto);
            }
            catch (Exception e)
            {
                result = false;
                // Full exception text, stack trace included.
                LOG_ERRORES = e.ToString();
                Console.WriteLine("Error: {0}", e);
            }
            finally
            {
                // Commit or roll back, then close and reopen so the same connection object stays
                // usable for this instance's next call.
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
        /// Reverses an invoice described in the same AltaFacturaSae shape that save uses, writing
        /// NuevoSaldoClienteCancel as the customer balance; returns false and fills LOG_ERRORES on
        /// any caught failure.
        /// </summary>
        public bool Cancel(AltaFacturaSae facturaSae, Usuario user)
        {

            bool result = true;
            bool isMultialmacen = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen.IsMultialmacenActivado;

            LOG_ERRORES = "";

            try
            {
                XmlFactF xml = new XmlFactF { IsCancelacion = true };

                // Nullable here; the .Value uses below throw when no date came back, and that is
                // caught and rolls back.
                DateTime? currentDate = dateServerRepository.getDate();

                // Counters are raised and saved before the eligibility checks; if a check throws,
                // the rollback undoes this save.
                TblControlFACTF tblControl = tblControlRepository.getTblControl();

                tblControl.UltimoFolioKardex += 1;
                tblControl.UltimaClaveBita += 1;

                result = result && tblControlRepository.update(tblControl);

                // Refuses documents the repository reports as not cancellable. It also refuses any
                // invoice that has CUEN_DET rows for this customer.
                if (factFRepository.documentHasStatusCancel(facturaSae.Folio))
                    throw new Exception("Este documento no puede ser cancelado debido a las siguientes razones: 1) Ha sido cancelado previamente. 2) Se encuentra enlazado completamente. 3) Factura con devoluciones");

                if (cuenDetRepository.countRegistros(facturaSae.Folio, facturaSae.ClienteSae.CLAVE) > 0)
                    throw new Exception("Este documento tienen cargos o abonos en cuentas por pagar");

                result = result && factFRepository.cancel(facturaSae.Folio, currentDate.Value);

                Bita bita = FactoryFacturaService.getBitaCancel(facturaSae, tblControl.UltimaClaveBita, user);
                // The receivable that save created is deleted rather than offset.
                CUEN_M cuenM = FactoryFacturaService.getCuenMCancel(facturaSae);


                result = result && bitaRepository.save(bita);
                result = result && cuenMRepository.delete(cuenM);
                result = result && clienteSaeRepository.updateSaldo(facturaSae.ClaveCliente, facturaSae.NuevoSaldoClienteCancel);
                clienteErpRepository.updateSaldo(facturaSae.ClaveCliente, facturaSae.NuevoSaldoClienteCancel);

                // The XML header carries only the cancellation fields. Folio must parse as an
                // integer after trimming; otherwise int.Parse throws and the cancellation rolls
                // back.
                xml.Header = new FACTF { CVE_DOC = facturaSae.Folio, STATUS = "C", FECHA_CANCELA = currentDate, FOLIO = int.Parse(facturaSae.Folio.Trim()) };

                foreach (AltaFacturaSae_Partida partida in facturaSae.Partidas)
                {

                    Inve inve = inveRepository.existenciaBy(partida.Producto);

                    // A missing scheme aborts the whole cancellation.
                    IMPU esquema = impuRepository.getBy(partida.Esquema);

                    if (esquema == null)
                    {
                        throw new Exception(String.Format("No se encontro el esquema {0} del producto [{1}]. * Favor de revisar el esquema de las partidas asociadas a este documento.", partida.Esquema, partida.Producto));
                    }


                    String tipoDocumento = factFRepository.getTipoDocumentoEnlazado(partida.FolioFactura);

                    int numMovKardex = 0;

                    int cveObsKardex = 0;

                    // Stock is returned only for type "P" products whose linked document type is
                    // not "R".
                    if (partida.TipoProd.Equals("P") && !tipoDocumento.Equals("R"))
                    {
                        // Adds the invoiced quantity back, for example EXIST 2 plus Cantidad 3
                        // gives 5.
                        inve.EXIST += partida.Cantidad;

                        if (inve.EXIST < 0)
                        {
                            throw new Exception(String.Format("La existencia del producto {0} no puede ser negativa.", inve.CVE_ART));
                        }


                        // The movement number the sale stored for this line goes into the
                        // reversing kardex row next to a freshly drawn movement number. No
                        // observations are created while cancelling, so cveObsKardex stays 0.
                        numMovKardex = parFactFRepository.getNumMov(partida.FolioFactura, partida.Producto, partida.NumPartida);

                        tblControl.UltimoMovimientoKardex += 1;
                        KardexSae7 kardex = FactoryFacturaService.getKardexCancelacion(facturaSae, partida, inve.EXIST, cveObsKardex, tblControl.UltimoMovimientoKardex, tblControl.UltimoFolioKardex, numMovKardex, currentDate.Value);

                        result = result && kardexRepository.save(kardex);
                        result = result && inveRepository.updateExistencia(inve);

                        if (isMultialmacen)
                        {
                            // Warehouse stock is increased with no lower-bound check.
                            MULT multactual = multRepository.getBy(partida.Producto, partida.NumeroAlmacen);

                            multactual.EXIST = multactual.EXIST + partida.Cantidad;

                            result = result && multRepository.update(multactual);
                        }

                        xml.Minves.Add(kardex);

                        //Actualizar elmeses de venta
                        Single cant_mes1 = estVentasRefaccionesRepository.getMes1(partida.Producto);
                        // Month-one sales drop by the cancelled quantity, for example 7 minus 3
                        // gives 4.
                        Single ventaAcumulada = cant_mes1 - partida.Cantidad;
                        result = result && estVentasRefaccionesRepository.updateCantMes(partida.Producto, ventaAcumulada);
                        result = result && estVentasRefaccionesRepository.updateAll(partida.Producto);
                    }

                    // Built only for the XML; no PAR_FACTF row is written during cancellation.
                    PAR_FACTF parFactF = FactoryFacturaService.getPartFactF(facturaSae, partida, inve, cveObsKardex, numMovKardex, esquema);

                    xml.Partidas.Add(parFactF);
                }

                // Links from this invoice to remissions. Each link whose PART_E matches a line's
                // NumPartida gives that remission line its quantity back.
                IEnumerable<DOCTOSIGF> doctosF = doctoRepository.getDoctosEBy(facturaSae.Folio, "R", "F");

                foreach (DOCTOSIGF docto in doctosF)
                {
                    AltaFacturaSae_Partida partida = facturaSae.Partidas.Cast<AltaFacturaSae_Partida>().Where(p => p.NumPartida == docto.PART_E).FirstOrDefault();

                    if (partida != null)
                    {
                        PAR_FACTR parRemision = new PAR_FACTR();

                        String folioRemision = docto.CVE_DOC;

                        // Pending quantity on the remission line grows by the cancelled amount,
                        // for example PXS 2 plus Cantidad 3 gives 5.
                        Single pxs = parFactRRepository.getPXS(docto.CVE_DOC, partida.Producto, docto.PARTIDA);
                        pxs += partida.Cantidad;

                        parRemision.CVE_DOC = docto.CVE_DOC;
                        parRemision.CVE_ART = partida.Producto;
                        parRemision.NUM_PAR = docto.PARTIDA;
                        parRemision.PXS = pxs;

                        result = result && parFactRRepository.updatePXS(parRemision);


                    }
                }

                IEnumerable<DOCTOSIGF> doctosR = doctoRepository.getDoctosBy(facturaSae.Folio, "F", "R");
                    // Grouping by CVE_DOC_E keeps one entry per remission folio; a null folio
                    // becomes "" and is skipped below.
                    doctosR = doctosR.GroupBy(d => d.CVE_DOC_E).Select(s => new DOCTOSIGF { CVE_DOC_E = s.FirstOrDefault()?.CVE_DOC_E??"" }).ToList();

                    foreach (DOCTOSIGF doctoR in doctosR)
                    {
                        String folioRemision = doctoR.CVE_DOC_E;

                        if (!string.IsNullOrEmpty(folioRemision))
                        {
                            // Totals over the whole remission decide its status. Pending equal to
                            // the total quantity (5 of 5) gives "O", any smaller positive pending
                            // (3 of 5) gives "P", and zero leaves the status as it is.
                            var datosRemision = parFactRRepository.getSumPXSAndCANT(folioRemision);             
                            Single pxs = datosRemision.PXS;
                            Single cant = datosRemision.CANT;
                            FACTR contRemision = new FACTR { CVE_DOC = folioRemision };
                            
                            if (pxs > 0)
                            {
                                String statusActualizar = "P";
                            
                                if (pxs == cant)
                                    statusActualizar = "O";

                                result = result && factRRepository.updateAfectacionFromCancelacionFactura(contRemision, statusActualizar);

                            }
                        }

                    }

                // Stores the movement counters raised in the loop.
                result = result && tblControlRepository.update(tblControl);

                string pathXml = "";

                string sucursal = configuracionRepository.getConfiguracion().Sucursales.SucursalActual;

                string podRemoto = PathsFtp.getPathFacturaCancelacionService();

                xml.setUUID(sucursal);

                result = result && xmlRepository.save(xml, out pathXml);
                result = result && ftpRepository.upload(pathXml, podRemoto);
                // The local file is removed whether or not the save and upload succeeded.
                xmlRepository.delete(pathXml);

            }
            catch (Exception e)
            {
                result = false;
                // Only the message is kept here, unlike save, which stores the full text.
                LOG_ERRORES = e.Message;
                Console.WriteLine("Error: {0}", e);
            }
            finally
            {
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
        /// Returns the stock of the first list entry with the same CVE_ART, or the product's own
        /// EXIST when the list has none. For example, inve at 10 with a list entry at 6 returns 6.
        /// </summary>
        private float calcularUltimaExistencia(Inve inve, List<Inve> productosQueAfectanElInventario)
        {
            float ultimaexistencia = inve.EXIST;

            Inve inveAuxiliar = productosQueAfectanElInventario.Where(p => p.CVE_ART == inve.CVE_ART).FirstOrDefault();

            if (inveAuxiliar != null)
                ultimaexistencia = inveAuxiliar.EXIST;

            return ultimaexistencia;
        }

        /// <summary>
        /// Subtracts the line's quantity from the running stock of its product, starting from
        /// inve.EXIST the first time. For example, 10 followed by lines of 4 and 3 gives 6 and then
        /// 3, and a further line of 5 throws ArgumentException.
        /// </summary>
        private void addToResumenProductos(List<Inve> productosAfectados, Inve inve, AltaFacturaSae_Partida partida)
        {
            Inve productoEncontrado = productosAfectados.Where(p => p.CVE_ART == inve.CVE_ART).FirstOrDefault();
            Inve productoAux = null;

            if (productoEncontrado != null)
            {
                productoEncontrado.EXIST = productoEncontrado.EXIST - partida.Cantidad;
                productoAux = productoEncontrado;
            }
            else
            {
                Inve productoNuevo = new Inve();
                productoNuevo.CVE_ART = inve.CVE_ART;
                productoNuevo.EXIST = inve.EXIST - partida.Cantidad;

                productoAux = productoNuevo;
            }

            if (productoAux.EXIST < 0)
            {
                throw new ArgumentException("La afectacion total de las partidas excede el inventario actual.");
            }

            // A found entry was changed in place and is appended again, so the list can hold the
            // same object twice and the next lookup keeps finding it.
            productosAfectados.Add(productoAux);
        }

        /// <summary>
        /// Builds the service, creating a new TransactionSqlConnectionDB when no connection is
        /// given. Every repository except configuration and server date shares that connection, so
        /// a caller's connection joins this work to its own. The two exceptions are built without
        /// it.
        /// </summary>
        public static FacturaServices getInstance(ISqlConnectionDB sharedTransaction = null)
        {
            if (sharedTransaction == null)
                sharedTransaction = new TransactionSqlConnectionDB();


            FacturaServices services = new FacturaServices(
                sharedTransaction,
                new SqlFOLIOSFRepository(TipoDocumentoFolioFactura.factura, sharedTransaction),
                new SqlTblControlFACTFRepository(sharedTransaction),
                new SqlInfCliRepository(sharedTransaction),
                new SqlOBS_DOCFRepository(sharedTransaction),
                new SqlBitaRepository(sharedTransaction),
                new SqlPAR_FACTFRepository(sharedTransaction),
                new SqlFACTFRepository(sharedTransaction),
                new SqlClienteErpRepository(sharedTransaction),
                new SqlClienteSaeRepository(sharedTransaction),
                new SqlCUEN_MRepository(sharedTransaction),
                new SqlCUEN_DETRepository(sharedTransaction),
                new SqlDOCTOSIGFRepository(sharedTransaction),
                new SqlKardexSae7Repository(sharedTransaction),
                new SqlInveRepository(sharedTransaction),
                new SqlOMINVERepository(sharedTransaction),
                new SqlFACTCRepository(sharedTransaction),
                new SqlFACTRRepository(sharedTransaction),
                new SqlPAR_FACTCRepository(sharedTransaction),
                new SqlPAR_FACTRRepository(sharedTransaction),
                new SqlMULTRepository(sharedTransaction),
                new SqlMultiInveRepository(sharedTransaction),
                new SqlConfiguracionRepository(),
                new SqlDateServerRepository(),
                new SqlIMPURepository(sharedTransaction),
                new SqlEstVentasRefaccionesRepository(sharedTransaction)
             );
            return services;
        }
    }
}
