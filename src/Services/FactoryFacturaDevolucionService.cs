/*
 * Static builders for a devolución and the records it touches: the FACTD header and PAR_FACTD
 * lines, a kardex inventory movement per line, an observation row, the receivable movement and its
 * detail, paired DOCTOSIGF links to the invoice, an inventory history snapshot, and the records
 * used when the devolución is cancelled. Each method only allocates and fills a new object from
 * its arguments. The caller supplies all numbering (kardex movement and folio, observation keys,
 * bita key) and stock levels. Registration and cancellation mirror each other: getKardex writes
 * SIGNO 1 with no linked movement, while getKardexCancelacion writes SIGNO -1 and links back
 * through MOV_ENLAZADO.
 */
using System;
using Model.Entities;

namespace Model.Services
{
    public class FactoryFacturaDevolucionService
    {
        /// <summary>
        /// Same pattern as the quotation log entry, but with its own activity code and Status "F".
        /// The text reads "No. [folio] $ importe" with default number formatting.
        /// </summary>
        public static Bita getBita(AltaFacturaDevolucionSae devolucion, int claveBita, Usuario user)
        {
            Bita bita = new Bita(
                claveBita,
                devolucion.Importe,
                user);

            bita.CveClie = devolucion.ClaveCliente;
            bita.CveActividad = "    6";
            bita.Observaciones = String.Format("No. [{0}] $ {1}", devolucion.Folio, devolucion.Importe);
            bita.Status = "F";

            return bita;
        }

        /// <summary>
        /// Maps one returned line to PAR_FACTD. Unlike the quotation line, all four tax rates and
        /// apply flags are copied from the product's IMPU scheme, while TOTIMP1 and TOTIMP4 still
        /// come from the line's IEPS and IVA totals. Warehouse and kardex movement number are
        /// passed in rather than read from the capture.
        /// </summary>
        public static PAR_FACTD getPartFactD(AltaFacturaDevolucionSae devolucion, AltaFacturaDevolucionSae_Partida partida, Inve inve, IMPU impu, int claveObservacion, int ultimoMovimientoKardex, int numeroAlmacen)
        {
            PAR_FACTD par = new PAR_FACTD();

            par.CVE_DOC = devolucion.Folio;
            // IndexPartida is this document's line number. The DOCTOSIGF builders pair it with
            // NumPartida as the linked invoice's line number.
            par.NUM_PAR = partida.IndexPartida;
            par.CVE_ART = partida.Producto;
            par.CANT = partida.Cantidad;
            par.PXS = partida.Cantidad;
            par.PREC = partida.PrecioUnitario;
            par.COST = partida.Costo;
            par.IMPU1 = impu.IMPUESTO1;
            par.IMPU2 = impu.IMPUESTO2;
            par.IMPU3 = impu.IMPUESTO3;
            par.IMPU4 = impu.IMPUESTO4;
            par.IMP1APLA = impu.IMP1APLICA;
            par.IMP2APLA = impu.IMP2APLICA;
            par.IMP3APLA = impu.IMP3APLICA;
            par.IMP4APLA = impu.IMP4APLICA;
            par.TOTIMP1 = partida.TotalIeps;
            par.TOTIMP2 = 0f;
            par.TOTIMP3 = 0f;
            par.TOTIMP4 = partida.TotalIva;
            par.DESC1 = partida.Descuento;
            par.DESC2 = 0f;
            par.DESC3 = 0f;
            par.COMI = devolucion.Comision;
            par.APAR = 0f;
            par.ACT_INV = "S";
            par.NUM_ALM = numeroAlmacen;
            par.POLIT_APLI = "";
            par.TIP_CAM = 1f;
            par.UNI_VENTA = partida.Unidad;
            par.TIPO_PROD = partida.TipoProd;
            par.CVE_OBS = claveObservacion;
            par.REG_SERIE = 0;
            par.E_LTPD = 0;
            par.TIPO_ELEM = "N";
            // getKardex stores its argument of the same name in KardexSae7.NUM_MOV. Passing one
            // value to both ties this line to its inventory movement.
            par.NUM_MOV = ultimoMovimientoKardex;
            par.TOT_PARTIDA = partida.TotalPartida;
            par.IMPRIMIR = "S";
            par.VERSION_SINC = DateTime.Today;
            par.MAN_IEPS = "N";
            par.CVE_ESQ = devolucion.Esquema;

            return par;
        }

        /// <summary>
        /// Header of type "D", laid out like the quotation header. The differences are that the
        /// warehouse comes from numeroAlmacen, AUTOANIO comes from TipoVenta.Clave, and TIP_DOC_E
        /// depends on TipoFactura.
        /// </summary>
        public static FACTD getFACTD(AltaFacturaDevolucionSae devolucionSae, TblControlFACTF tblControl, int claveObservacion, int numeroAlmacen)
        {
            FACTD factd = new FACTD();

            factd.TIP_DOC = "D";
            factd.CVE_DOC = devolucionSae.Folio;
            factd.CVE_CLPV = devolucionSae.ClienteSae.CLAVE; /* CLAVE TAL CUAL VIENE DE TABLA CLIENTE */
            factd.STATUS = "E";
            factd.DAT_MOSTR = tblControl.UltimoDatoMostrador;
            factd.CVE_VEND = devolucionSae.ClaveVendedor;
            factd.CVE_PEDI = devolucionSae.SuPedido;
            factd.FECHA_DOC = devolucionSae.Fecha; 
            factd.FECHA_ENT = devolucionSae.Entrega;
            factd.FECHA_VEN = devolucionSae.Fecha;
            factd.CAN_TOT = devolucionSae.Subtotal;
            factd.IMP_TOT1 = devolucionSae.TotalIeps;
            factd.IMP_TOT2 = 0f;
            factd.IMP_TOT3 = 0f;
            factd.IMP_TOT4 = devolucionSae.TotalIva;
            factd.DES_TOT = devolucionSae.TotalDescuento;
            factd.DES_FIN = 0f;
            factd.COM_TOT = devolucionSae.TotalComision;
            factd.CONDICION = devolucionSae.Condicion;
            factd.CVE_OBS = claveObservacion;
            factd.NUM_ALMA = numeroAlmacen;
            factd.ACT_CXC = "S";
            factd.ACT_COI = "N";
            factd.ENLAZADO = "O";
            // The comparison is exact and case-sensitive. Only "Factura" gives "F"; any other
            // text, such as "factura", gives "O", and a null TipoFactura throws
            // NullReferenceException.
            if (devolucionSae.TipoFactura.Equals("Factura")) { factd.TIP_DOC_E = "F"; } else { factd.TIP_DOC_E = "O"; }
            factd.NUM_MONED = 1;
            factd.TIPCAMB = 1f;
            factd.NUM_PAGOS = 1;
            factd.FECHAELAB = DateTime.Now;
            factd.PRIMERPAGO = 0f;
            factd.RFC = devolucionSae.ClienteSae.RFC;
            factd.CTLPOL = 0;
            factd.ESCFD = "N";
            factd.AUTORIZA = 0;
            factd.SERIE = "";
            // As with the quotation, a folio that does not parse as an integer after trimming
            // makes Int32.Parse throw.
            factd.FOLIO = Int32.Parse(devolucionSae.Folio.Trim());
            factd.AUTOANIO = devolucionSae.TipoVenta.Clave.ToString();
            factd.DAT_ENVIO = 0;
            factd.CONTADO = "N";
            factd.CVE_BITA = tblControl.UltimaClaveBita;
            factd.BLOQ = "N";
            factd.FORMAENVIO = "I";
            factd.DES_FIN_PORC = 0f;
            factd.DES_TOT_PORC = devolucionSae.Descuento;
            factd.IMPORTE = devolucionSae.Importe;
            factd.COM_TOT_PORC = devolucionSae.Comision;
            factd.METODODEPAGO = "NA";
            factd.NUMCTAPAGO = "";
            factd.VERSION_SINC = DateTime.Today;
            return factd;
        }

        /// <summary>
        /// Builds the inventory movement for one returned line with concept 2 and SIGNO 1. Both
        /// stock fields take the caller's existenciaActual. The three average-cost fields are all
        /// set to the line cost, so no cost averaging happens here.
        /// </summary>
        public static KardexSae7 getKardex(AltaFacturaDevolucionSae devolucion, AltaFacturaDevolucionSae_Partida partida, float existenciaActual, int ultimoMovimientoKardex, int ultimoFolioKardex, int claveObservacionKardex, int numeroAlmacen)
        {
            KardexSae7 kardex = new KardexSae7();

            kardex.CVE_ART = partida.Producto;
            kardex.ALMACEN = numeroAlmacen;
            kardex.NUM_MOV = ultimoMovimientoKardex;
            kardex.CVE_CPTO = 2;
            kardex.FECHA_DOCU = devolucion.Fecha;
            kardex.TIPO_DOC = "D";
            kardex.REFER = devolucion.Folio;
            kardex.CLAVE_CLPV = devolucion.ClaveCliente;
            kardex.VEND = devolucion.ClaveVendedor;
            kardex.CANT = partida.Cantidad;
            kardex.CANT_COST = 0f;
            kardex.PRECIO = partida.PrecioUnitario;
            kardex.COSTO = partida.Costo;
            kardex.AFEC_COI = null;
            kardex.CVE_OBS = claveObservacionKardex;
            kardex.REG_SERIE = 0;
            kardex.UNI_VENTA = partida.Unidad;
            kardex.E_LTPD = 0;
            kardex.EXISTENCIA = existenciaActual;
            kardex.EXIST_G = existenciaActual;
            kardex.TIPO_PROD = partida.TipoProd;
            kardex.FACTOR_CON = 1f;
            kardex.FECHAELAB = DateTime.Now;
            kardex.CTLPOL = null; 
            // The folio is stored as text, so 57 becomes "57".
            kardex.CVE_FOLIO = ultimoFolioKardex.ToString();
            kardex.SIGNO = 1;
            kardex.COSTEADO = "S";
            kardex.COSTO_PROM_INI = partida.Costo;
            kardex.COSTO_PROM_FIN = partida.Costo;      
            kardex.COSTO_PROM_GRAL = partida.Costo;  
            kardex.DESDE_INVE = "N";
            // Zero means no linked movement. getKardexCancelacion fills this field with
            // numeroMovimientoRelacionado instead.
            kardex.MOV_ENLAZADO = 0; 
            
            return kardex;
        }

        /// <summary>
        /// Wraps the observation text under a key received as an int and stored as text.
        /// </summary>
        public static OMINVE getOminve(Observacion observacion, int ultimoFolioObservacionKardex)
        {
            OMINVE omInve = new OMINVE();

            omInve.STR_OBS = observacion.Content;
            omInve.CVE_OBS = ultimoFolioObservacionKardex.ToString();
            
            return omInve;
        }

        /// <summary>
        /// Receivable movement for the devolución: client, folio and importe are copied, with fixed
        /// concept 8, SIGNO -1 and CVE_OBS 0. The due date is Fecha plus diasCredito days, so 30
        /// gives a date thirty days later and 0 gives Fecha itself.
        /// </summary>
        public static CUEN_M getCuenM(AltaFacturaDevolucionSae devolucion, int claveOservacion, int diasCredito, int idUsuario)
        {
            CUEN_M cuenM = new CUEN_M();

            cuenM.CVE_CLIE = devolucion.ClaveCliente;
            cuenM.REFER = devolucion.Folio;
            cuenM.NUM_CPTO = 8;
            cuenM.NUM_CARGO = 1;
            cuenM.CVE_OBS = 0;
            cuenM.NO_FACTURA = devolucion.Folio;
            cuenM.DOCTO = devolucion.Folio;
            cuenM.IMPORTE = devolucion.Importe;
            cuenM.FECHA_APLI = devolucion.Fecha;
            cuenM.FECHA_VENC = devolucion.Fecha.AddDays(diasCredito);
            cuenM.AFEC_COI = "A";

            // Reads the vendor key through devolucion.Vend, which throws if Vend is null.
            cuenM.STRCVEVEND = devolucion.Vend.CVE_VEND;
            cuenM.NUM_MONED = 1;
            cuenM.TCAMBIO = 1f;
            cuenM.IMPMON_EXT = devolucion.Importe;

            cuenM.FECHAELAB = DateTime.Now;
            cuenM.TIPO_MOV = "A";
            cuenM.SIGNO = -1;
            cuenM.USUARIO = idUsuario;
            cuenM.ENTREGADA = "N";
            cuenM.FECHA_ENTREGA = devolucion.Entrega;
            cuenM.STATUS = "A";

            return cuenM;
        }

        /// <summary>
        /// Detail row tying the devolución to another folio. REFER and NO_FACTURA hold folioLigado,
        /// while DOCTO holds the devolución's own folio. Both application and due dates are the
        /// current time, not the document dates.
        /// </summary>
        public static CUEN_DET getCuenDet(AltaFacturaDevolucionSae devolucion, string folioLigado, int usuario)
        {
            CUEN_DET cuenDet = new CUEN_DET();

            // The client key here comes from ClienteSae.CLAVE, whereas getCuenM uses
            // devolucion.ClaveCliente.
            cuenDet.CVE_CLIE = devolucion.ClienteSae.CLAVE;
            cuenDet.REFER = folioLigado;
            cuenDet.ID_MOV = 1;
            cuenDet.NUM_CPTO = 12;
            cuenDet.NUM_CARGO = 1;
            cuenDet.CVE_OBS = 0;
            cuenDet.NO_FACTURA = folioLigado;
            cuenDet.DOCTO = devolucion.Folio;
            cuenDet.IMPORTE = devolucion.Importe;
            cuenDet.FECHA_APLI = DateTime.Now;
            cuenDet.FECHA_VENC = DateTime.Now;
            cuenDet.AFEC_COI = "A";

            cuenDet.STRCVEVEND = devolucion.Vend.CVE_VEND;
            cuenDet.NUM_MONED = 1;
            cuenDet.TCAMBIO = 1f;
            cuenDet.IMPMON_EXT = devolucion.Importe;

            cuenDet.FECHAELAB = DateTime.Now;
            cuenDet.TIPO_MOV = "A";
            cuenDet.SIGNO = -1;
            cuenDet.USUARIO = usuario;
            cuenDet.NO_PARTIDA = 1;

            return cuenDet;
        }

        /// <summary>
        /// Link row seen from the devolución: type "D" with ANT_SIG "A", pointing at document type
        /// "F". PARTIDA is this document's IndexPartida and PART_E the invoice's NumPartida;
        /// CreateInstanceTipoF builds the mirror row with documents and line numbers swapped.
        /// </summary>
        public static DOCTOSIGF CreateInstanceTipoD(AltaFacturaDevolucionSae_Partida partida)
        {
            DOCTOSIGF doctosig = new DOCTOSIGF();

            doctosig.TIP_DOC = "D";
            doctosig.CVE_DOC = partida.FolioDevolucion;
            doctosig.ANT_SIG = "A";

            doctosig.TIP_DOC_E = "F";
            doctosig.CVE_DOC_E = partida.FolioEnlazadoFactura;
            doctosig.PARTIDA = partida.IndexPartida;
            doctosig.PART_E = partida.NumPartida;
            doctosig.CANT_E = partida.Cantidad;

            return doctosig;
        }

        /// <summary>
        /// Snapshots the product's stock and cost fields and parses its last purchase and last sale
        /// dates from text. If a text does not parse, TryParse sets its out variable to
        /// DateTime.MinValue, which overwrites the DateTime.Now assigned just above.
        /// </summary>
        public static RegistroHistorialInve getInveHistorial(Inve inve)
        {
            RegistroHistorialInve registroHistorialInve = new RegistroHistorialInve();

            DateTime fechaUltVenta = DateTime.Now;
            DateTime fechaUltCompra = DateTime.Now;

            DateTime.TryParse(inve.FCH_ULTCOM, out fechaUltCompra);
            DateTime.TryParse(inve.FCH_ULTVTA, out fechaUltVenta);

            // Writes both parsed dates to standard output.
            Console.WriteLine("VENTA: " + fechaUltVenta.ToString());
            Console.WriteLine("COMPRA: " + fechaUltCompra.ToString());

            if (fechaUltCompra.Equals(DateTime.MinValue)) { fechaUltVenta = DateTime.Now;}

            registroHistorialInve.CVE_ART = inve.CVE_ART;
            registroHistorialInve.EXIST = inve.EXIST;
            registroHistorialInve.FCH_ULTCOM = fechaUltCompra;
            registroHistorialInve.FCH_ULTVTA = fechaUltVenta;
            registroHistorialInve.COSTO_PROM = inve.COSTO_PROM;
            registroHistorialInve.ULT_COSTO = inve.ULT_COSTO;
            
            return registroHistorialInve;
        }

        /// <summary>
        /// Mirror of CreateInstanceTipoD seen from the invoice side: type "F" with ANT_SIG "S",
        /// pointing at the devolución. PARTIDA is NumPartida and PART_E is IndexPartida.
        /// </summary>
        public static DOCTOSIGF CreateInstanceTipoF(AltaFacturaDevolucionSae_Partida partida)
        {
            DOCTOSIGF doctosig = new DOCTOSIGF();
            
            doctosig.TIP_DOC = "F";
            doctosig.CVE_DOC = partida.FolioEnlazadoFactura;
            doctosig.ANT_SIG = "S";
            
            doctosig.TIP_DOC_E = "D";
            doctosig.CVE_DOC_E = partida.FolioDevolucion;
            doctosig.PARTIDA = partida.NumPartida;
            doctosig.PART_E = partida.IndexPartida;
            doctosig.CANT_E = partida.Cantidad;

            return doctosig;
        }

        /// <summary>
        /// Log entry for a cancellation, with its own activity code. The text uses Subtotal
        /// formatted with "c", the current culture's currency format, rather than Importe.
        /// </summary>
        public static Bita getBitaCancel(AltaFacturaDevolucionSae devolucion, int claveBita, Usuario user)
        {
            Bita bita = new Bita(
                claveBita,
                devolucion.Importe,
                user);

            bita.CveClie = devolucion.ClaveCliente;
            bita.CveActividad = "    7";
            bita.Observaciones = String.Format("No. [{0}] {1}", devolucion.Folio, devolucion.Subtotal.ToString("c"));
            bita.Status = "F";

            return bita;
        }

        /// <summary>
        /// Fills only the client, DOCTO and concept 8, which match the values getCuenM writes for
        /// the same devolución. All other fields keep their defaults.
        /// </summary>
        public static CUEN_M getCuenMCancel(AltaFacturaDevolucionSae devolucion)
        {
            CUEN_M cuenM = new CUEN_M();

            cuenM.CVE_CLIE = devolucion.ClaveCliente;
            cuenM.DOCTO = devolucion.Folio;
            cuenM.NUM_CPTO = 8;

            return cuenM;
        }

        /// <summary>
        /// Cancellation counterpart of getKardex. It uses concept 56 and SIGNO -1, takes FECHAELAB
        /// from the caller's dateOfServer instead of the local clock, and sets MOV_ENLAZADO to
        /// numeroMovimientoRelacionado. Every other field is filled the same way.
        /// </summary>
        public static KardexSae7 getKardexCancelacion(AltaFacturaDevolucionSae devolucion, AltaFacturaDevolucionSae_Partida partida, float existenciaActual, int ultimoMovimientoKardex, int ultimoFolioKardex, int claveObservacionKardex, int numeroMovimientoRelacionado, DateTime dateOfServer, int numeroAlmacen)
        {
            KardexSae7 kardex = new KardexSae7();

            kardex.CVE_ART = partida.Producto;
            kardex.ALMACEN = numeroAlmacen;
            kardex.NUM_MOV = ultimoMovimientoKardex;
            kardex.CVE_CPTO = 56;
            kardex.FECHA_DOCU = devolucion.Fecha;
            kardex.TIPO_DOC = "D";
            kardex.REFER = devolucion.Folio;
            kardex.CLAVE_CLPV = devolucion.ClaveCliente;
            kardex.VEND = devolucion.ClaveVendedor;
            kardex.CANT = partida.Cantidad;
            kardex.CANT_COST = 0f;
            kardex.PRECIO = partida.PrecioUnitario;
            kardex.COSTO = partida.Costo;
            kardex.AFEC_COI = null;
            kardex.CVE_OBS = claveObservacionKardex;
            kardex.REG_SERIE = 0;
            kardex.UNI_VENTA = partida.Unidad;
            kardex.E_LTPD = 0;
            kardex.EXISTENCIA = existenciaActual;
            kardex.EXIST_G = existenciaActual;
            kardex.TIPO_PROD = partida.TipoProd;
            kardex.FACTOR_CON = 1f;
            kardex.FECHAELAB = dateOfServer;
            kardex.CTLPOL = null; 
            kardex.CVE_FOLIO = ultimoFolioKardex.ToString();
            kardex.SIGNO = -1;
            kardex.COSTEADO = "S";
            kardex.COSTO_PROM_INI = partida.Costo;
            kardex.COSTO_PROM_FIN = partida.Costo;      
            kardex.COSTO_PROM_GRAL = partida.Costo;  
            kardex.DESDE_INVE = "N";
            kardex.MOV_ENLAZADO = numeroMovimientoRelacionado; 
            
            return kardex;
        }
    }
}
