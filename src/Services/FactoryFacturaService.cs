/*
 * Builds the record objects for issuing and cancelling an invoice. These are the bitacora entries,
 * the FACTF header, PAR_FACTF lines, kardex rows for the sale and its reversal, the receivables
 * movement CUEN_M, an OMINVE observation, and the DOCTOSIGF rows that link an invoice line to a
 * remision or quotation line. Every method is static and returns a new object filled from its
 * arguments, with counters, stock levels and dates coming from the caller. Line numbers tie the
 * pieces together: IndexPartida numbers the invoice line in PAR_FACTF and in both DOCTOSIGF rows,
 * and NumPartida numbers the linked document's line.
 */
using System;
using Model.Entities;

namespace Model.Services
{
    public class FactoryFacturaService
    {
        /// <summary>
        /// The text shows Subtotal formatted with "c2", the current culture's currency with two
        /// decimals. Under en-US, folio "123" with Subtotal 1000 gives "No. [123 ] $1,000.00"; the
        /// space before the bracket comes from the format string.
        /// </summary>
        public static Bita getBitaCancel(AltaFacturaSae factura, int claveBita,Usuario user)
        {
            var bitaRegistro = new Bita(claveBita, factura.Importe, user);
            var totalString = factura.Subtotal.ToString("c2");
            bitaRegistro.CveClie = factura.ClaveCliente;
            bitaRegistro.CveActividad = "    7";
            bitaRegistro.Observaciones = string.Format("No. [{0} ] {1}", factura.Folio, totalString);
            bitaRegistro.Status = "F";
            return bitaRegistro;
        }
        /// <summary>
        /// Fills only client and document, leaving every other field at its default. These are the
        /// same two values getCuenM writes for the invoice.
        /// </summary>
        public static CUEN_M getCuenMCancel(AltaFacturaSae factura)
        {
            var cuenMRegistroCancel = new CUEN_M();
            cuenMRegistroCancel.CVE_CLIE = factura.ClaveCliente;
            cuenMRegistroCancel.DOCTO = factura.Folio;

            return cuenMRegistroCancel;
        }
        /// <summary>
        /// The criteria match what getKardex writes for the line, with type "F" and concept 51, so
        /// the search selects the sale row by folio, product, quantity and price. The folio comes
        /// from the line's FolioFactura.
        /// </summary>
        public static ParametrosBusquedaKardex getParametrosBusqueda(AltaFacturaSae_Partida partida)
        {
            var parametrosBusqueda = new ParametrosBusquedaKardex();
            parametrosBusqueda.REFER = partida.FolioFactura;
            parametrosBusqueda.CVE_ART = partida.Producto;
            parametrosBusqueda.TIPO_DOC = "F";
            parametrosBusqueda.CVE_CPTO = 51;
            parametrosBusqueda.CANT = partida.Cantidad;
            parametrosBusqueda.PRECIO = partida.PrecioUnitario;
            

            return parametrosBusqueda;
        }
        /// <summary>
        /// Reversing kardex row for one invoice line. The warehouse comes from the line rather than
        /// the invoice, the sign is +1 where getKardex uses -1, and MOV_ENLAZADO takes the caller's
        /// linked movement.
        /// </summary>
        public static KardexSae7 getKardexCancelacion(AltaFacturaSae facturaSae, AltaFacturaSae_Partida partida, float existenciaActual, int ultimoFolioObservacionKardex, int ultimoMovimientoKardex, int ultimoFolioKardex, int movimientoEnlazado, DateTime dateOfServer)
        {
            var registroKardexCanceleacion = new KardexSae7();
            registroKardexCanceleacion.CVE_ART = partida.Producto;
            registroKardexCanceleacion.ALMACEN = partida.NumeroAlmacen;
            registroKardexCanceleacion.NUM_MOV = ultimoMovimientoKardex;
            registroKardexCanceleacion.CVE_CPTO = 4;// este campo solo es para devoluciones.
            registroKardexCanceleacion.FECHA_DOCU = facturaSae.Fecha;
            registroKardexCanceleacion.TIPO_DOC = "F";
            registroKardexCanceleacion.REFER = facturaSae.Folio;
            registroKardexCanceleacion.CLAVE_CLPV = facturaSae.ClienteSae.CLAVE;
            registroKardexCanceleacion.VEND = facturaSae.ClaveVendedor;
            registroKardexCanceleacion.CANT = partida.Cantidad;
            registroKardexCanceleacion.CANT_COST = 0;// SDK de sae
            registroKardexCanceleacion.PRECIO = partida.PrecioUnitario;
            registroKardexCanceleacion.COSTO = partida.Costo;

            registroKardexCanceleacion.AFEC_COI = null;
            registroKardexCanceleacion.CVE_OBS = 0;// Razon de la devolucion
            registroKardexCanceleacion.REG_SERIE = 0;
            registroKardexCanceleacion.UNI_VENTA = partida.Unidad;
            registroKardexCanceleacion.E_LTPD = 0;
            registroKardexCanceleacion.EXISTENCIA = existenciaActual;
            registroKardexCanceleacion.EXIST_G = existenciaActual;
            registroKardexCanceleacion.TIPO_PROD = partida.TipoProd;
            registroKardexCanceleacion.FACTOR_CON = 1.0f;
            registroKardexCanceleacion.FECHAELAB = dateOfServer;
            registroKardexCanceleacion.CTLPOL = null;// SDK  de sae
            // This replaces the 0 set above with the caller's observation key.
            registroKardexCanceleacion.CVE_OBS = ultimoFolioObservacionKardex;
            registroKardexCanceleacion.CVE_FOLIO = ultimoFolioKardex + "";
            registroKardexCanceleacion.SIGNO = 1;// este campo es el que mandaremos a restar para la cancelación
            registroKardexCanceleacion.COSTEADO = "S";
            registroKardexCanceleacion.COSTO_PROM_INI = partida.Costo;
            registroKardexCanceleacion.COSTO_PROM_FIN = partida.Costo;
            registroKardexCanceleacion.COSTO_PROM_GRAL = partida.Costo;
            registroKardexCanceleacion.DESDE_INVE = "N";
            registroKardexCanceleacion.MOV_ENLAZADO = movimientoEnlazado;


            return registroKardexCanceleacion;
        }
        /// <summary>
        /// Issue log entry with activity 2. Unlike getBitaCancel, the text shows Importe in
        /// currency format, so issue and cancel entries show different amounts whenever Subtotal
        /// and Importe differ.
        /// </summary>
        public static Bita getBita(AltaFacturaSae factura, int claveBita,Usuario user)
        {
            var bitaRegistro = new Bita(claveBita, factura.Importe, user);
            var totalString = factura.Importe.ToString("c2");
            bitaRegistro.CveClie = factura.ClaveCliente;
            bitaRegistro.CveActividad = "    2";  // Queda como fijo
            bitaRegistro.Observaciones = string.Format("No. [{0} ] {1}", factura.Folio, totalString);
            bitaRegistro.Status = "F";
            return bitaRegistro;

        }

        /// <summary>
        /// Builds a PAR_FACTF row numbered by the line's IndexPartida, the same number
        /// CreateInstanceTipoF stores as PARTIDA. Tax rates come from impu and totals from the
        /// line.
        /// </summary>
        public static PAR_FACTF getPartFactF(AltaFacturaSae factura, AltaFacturaSae_Partida partida, Inve inve,int claveObservacion, int ultimoMovimientoKardex, IMPU impu)
        {
            var registroPartida = new PAR_FACTF();
            registroPartida.CVE_DOC = factura.Folio;
            registroPartida.NUM_PAR = partida.IndexPartida;
            registroPartida.CVE_ART = partida.Producto;
            registroPartida.CANT = partida.Cantidad;
            registroPartida.PXS = partida.Cantidad;
            registroPartida.PREC = partida.PrecioUnitario;
            registroPartida.COST = partida.Costo;
            registroPartida.IMPU1 = impu.IMPUESTO1;
            registroPartida.IMPU2 = impu.IMPUESTO2;
            registroPartida.IMPU3 = impu.IMPUESTO3;
            registroPartida.IMPU4 = impu.IMPUESTO4;
            registroPartida.IMP1APLA = impu.IMP1APLICA;
            registroPartida.IMP2APLA = impu.IMP2APLICA;
            registroPartida.IMP3APLA = impu.IMP3APLICA;
            registroPartida.IMP4APLA = impu.IMP4APLICA;

            // IEPS goes in slot 1 and IVA in slot 4, the same slots getFACTF fills from the
            // invoice totals.
            registroPartida.TOTIMP1 = partida.TotalIeps;
            registroPartida.TOTIMP2 = 0;
            registroPartida.TOTIMP3 = 0;
            registroPartida.TOTIMP4 = partida.TotalIva;
            registroPartida.DESC1 = partida.Descuento;
            registroPartida.DESC2 = 0;
            registroPartida.DESC3 = 0;
            registroPartida.COMI = factura.Comision;
            registroPartida.APAR = 0;
            registroPartida.ACT_INV = "S";
            // The warehouse is read from each line, so lines of one invoice can carry different
            // warehouses while the header uses the invoice's NumeroAlmacen.
            registroPartida.NUM_ALM = partida.NumeroAlmacen;
            registroPartida.POLIT_APLI = "";// vacio
            registroPartida.TIP_CAM = 1;// Nos vamos copiar el comportamiento del sistema de sae
            registroPartida.UNI_VENTA = partida.Unidad;
            registroPartida.TIPO_PROD = partida.TipoProd;
            registroPartida.CVE_OBS = claveObservacion;
            registroPartida.REG_SERIE = 0;  // Está en la posicion DLL en la base de datos ;)
            registroPartida.E_LTPD = 0;
            registroPartida.TIPO_ELEM = "N";
            registroPartida.NUM_MOV = ultimoMovimientoKardex;
            registroPartida.TOT_PARTIDA = partida.TotalPartida;
            registroPartida.IMPRIMIR = "S";
            registroPartida.VERSION_SINC = DateTime.Today;
            registroPartida.MAN_IEPS = "N" ;// No se, no existe en el sistema de sae
            // The tax scheme is taken per line here, while the remision builder takes it from the
            // document.
            registroPartida.CVE_ESQ = partida.Esquema;

            return registroPartida;
        }

        /// <summary>
        /// Builds the FACTF header from the invoice totals plus the display-data and bitacora
        /// counters held in tblControl.
        /// </summary>
        public static FACTF getFACTF(AltaFacturaSae facturaSae, TblControlFACTF tblControl, int claveObservacion, DateTime dateServer)
        {
            var factura = new FACTF();
            factura.TIP_DOC = "F";
            factura.CVE_DOC = facturaSae.Folio;
            factura.CVE_CLPV = facturaSae.ClienteSae.CLAVE;
            factura.STATUS = "E";
            factura.DAT_MOSTR = tblControl.UltimoDatoMostrador.ToString();
            factura.CVE_VEND = facturaSae.Vend.CVE_VEND;
            factura.CVE_PEDI = facturaSae.SuPedido;
            factura.FECHA_DOC = facturaSae.Fecha;
            factura.FECHA_ENT = facturaSae.Entrega;
            factura.FECHA_VEN = facturaSae.Fecha;
            factura.CAN_TOT = facturaSae.Subtotal;
            factura.IMP_TOT1 = facturaSae.TotalIeps;
            factura.IMP_TOT2 = 0;
            factura.IMP_TOT3 = 0;
            factura.IMP_TOT4 = facturaSae.TotalIva;
            factura.DES_TOT = facturaSae.TotalDescuento;
            factura.DES_FIN = 0;
            factura.COM_TOT = facturaSae.TotalComision;
            factura.CONDICION = facturaSae.Condicion;
            factura.CVE_OBS = claveObservacion;
            factura.NUM_ALMA = facturaSae.NumeroAlmacen;
            factura.ACT_CXC = "S";
            factura.ACT_COI = "N";
            factura.ENLAZADO = "O";
            // TIP_DOC_E records the origin document: "R" for TipoFactura "Remision", "C" for
            // "Cotizacion", and empty for any other value. The comparison is case-sensitive, and a
            // null TipoFactura throws NullReferenceException.
            factura.TIP_DOC_E = "";
            if (facturaSae.TipoFactura.Equals("Remision"))
                factura.TIP_DOC_E = "R";
            
            if (facturaSae.TipoFactura.Equals("Cotizacion"))
                factura.TIP_DOC_E = "C";
            
            factura.NUM_MONED = 1;
            factura.TIPCAMB = 1.00f;// es un flotante
            factura.NUM_PAGOS = 1;
            factura.FECHAELAB = dateServer;
            factura.PRIMERPAGO = 0;
            factura.RFC = facturaSae.ClienteSae.RFC;
            factura.CTLPOL = 0;// variable SDK
            factura.ESCFD = "N";
            factura.AUTORIZA = 0;// no se como obtenerlo
            factura.SERIE = "";
            // " 456 " trimmed parses to 456; a non-numeric folio throws FormatException and no
            // header is returned.
            factura.FOLIO = int.Parse(facturaSae.Folio.Trim());
            factura.AUTOANIO = facturaSae.TipoVenta.Clave.ToString() ;
            factura.DAT_ENVIO = 0;
            factura.CONTADO = "N";
            factura.CVE_BITA = tblControl.UltimaClaveBita;// Numero obtenido de clave de bitacora .. 
            factura.BLOQ = "N";
            factura.FORMAENVIO = "I";
            factura.DES_FIN_PORC = 0.0f;
            factura.DES_TOT_PORC = facturaSae.Descuento;
            factura.IMPORTE = facturaSae.Importe;
            factura.COM_TOT_PORC = facturaSae.Comision;
            // Unlike the remision header, the payment method is "NA" and VERSION_SINC below is
            // left null.
            factura.METODODEPAGO = "NA";
            factura.NUMCTAPAGO = "";
            factura.VERSION_SINC = null;

            return factura;
        }
        /// <summary>
        /// Sale kardex row with sign -1 and concept 51. The client comes from ClaveCliente and the
        /// warehouse from the line, and the observation key is set once from
        /// claveObservacionKardex. The parameters run movement, folio, observation, an order that
        /// differs from the remision version.
        /// </summary>
        public static KardexSae7 getKardex(AltaFacturaSae factura, AltaFacturaSae_Partida partida, float existenciaActual, int ultimoMovimientoKardex, int ultimoFolioKardex, int claveObservacionKardex, DateTime dateServer)
        {
            var registroKardex = new KardexSae7();
            registroKardex.CVE_ART = partida.Producto;
            registroKardex.ALMACEN = partida.NumeroAlmacen;
            registroKardex.NUM_MOV = ultimoMovimientoKardex;
            registroKardex.CVE_CPTO = 51;
            registroKardex.FECHA_DOCU = factura.Fecha;
            registroKardex.TIPO_DOC = "F";
            registroKardex.REFER = factura.Folio;
            registroKardex.CLAVE_CLPV = factura.ClaveCliente;
            registroKardex.VEND = factura.ClaveVendedor;
            registroKardex.CANT = partida.Cantidad;
            registroKardex.CANT_COST = 0;
            registroKardex.PRECIO = partida.PrecioUnitario;
            registroKardex.COSTO = partida.Costo;
            
            registroKardex.AFEC_COI = null;
            registroKardex.CVE_OBS = claveObservacionKardex;
            registroKardex.REG_SERIE = 0;
            registroKardex.UNI_VENTA = partida.Unidad;
            registroKardex.E_LTPD = 0;
            registroKardex.EXISTENCIA = existenciaActual;
            registroKardex.EXIST_G = existenciaActual;
            registroKardex.TIPO_PROD = partida.TipoProd;
            registroKardex.FACTOR_CON = 1.0f;
            registroKardex.FECHAELAB = dateServer;
            registroKardex.CTLPOL = null;// SDK  de sae
            registroKardex.CVE_FOLIO = ultimoFolioKardex + "";
            registroKardex.SIGNO = -1;// -1
            registroKardex.COSTEADO = "S";
            registroKardex.COSTO_PROM_INI = partida.Costo;
            registroKardex.COSTO_PROM_FIN = partida.Costo;
            registroKardex.COSTO_PROM_GRAL = partida.Costo;
            registroKardex.DESDE_INVE = "N";
            registroKardex.MOV_ENLAZADO = 0;


            return registroKardex;
        }

        /// <summary>
        /// Pairs an observation's text with its key, stored as text, so 12 becomes "12".
        /// </summary>
        public static OMINVE getOminve(Observacion observacion, int ultimoFolioObservacionKardex)
        {
            var factRegistrarOminve = new OMINVE();
            factRegistrarOminve.STR_OBS = observacion.Content;
            factRegistrarOminve.CVE_OBS = ultimoFolioObservacionKardex+"";
            return factRegistrarOminve; 
        }
        /// <summary>
        /// Builds the receivables charge for the invoice: the full Importe as both amount and
        /// foreign-currency amount, sign +1, and a due date moved forward by diasCredito.
        /// </summary>
        public static CUEN_M getCuenM(AltaFacturaSae factura, int claveOservacion, int diasCredito, int idUsuario)
        {
            var cuenMRegistro = new CUEN_M();
            cuenMRegistro.CVE_CLIE = factura.ClaveCliente;
            cuenMRegistro.REFER = factura.Folio;
            cuenMRegistro.NUM_CPTO = 1;//1
            cuenMRegistro.NUM_CARGO = 1;
            cuenMRegistro.CVE_OBS = 0;
            cuenMRegistro.NO_FACTURA = factura.Folio;
            cuenMRegistro.DOCTO = factura.Folio;
            cuenMRegistro.IMPORTE = factura.Importe;
            cuenMRegistro.FECHA_APLI = factura.Fecha;
            // With 30 credit days the due date falls 30 days after the document date. A value of 0
            // makes it the same day, and a negative value moves it earlier.
            cuenMRegistro.FECHA_VENC = factura.Fecha.AddDays(diasCredito);

            cuenMRegistro.AFEC_COI = "A";
            cuenMRegistro.STRCVEVEND = factura.ClaveVendedor;
            cuenMRegistro.NUM_MONED = 1;
            cuenMRegistro.TCAMBIO = 1.00f; // flotante
            cuenMRegistro.IMPMON_EXT = factura.Importe;
            // FECHAELAB takes the local clock; no server date is passed to this builder.
            cuenMRegistro.FECHAELAB = DateTime.Now;
            cuenMRegistro.TIPO_MOV = "C";
            cuenMRegistro.SIGNO = 1;
            cuenMRegistro.USUARIO = idUsuario;
            cuenMRegistro.ENTREGADA = "N";
            cuenMRegistro.FECHA_ENTREGA = factura.Entrega;
            cuenMRegistro.STATUS = "A";

            return cuenMRegistro;
        }
        // Registrar DOCTOSIGF. Caso Tipo F
        public static DOCTOSIGF CreateInstanceTipoF(AltaFacturaSae_Partida partida, String tipoFactura)
        {
            // Link row seen from the invoice: ANT_SIG "A", with the invoice on the TIP_DOC/CVE_DOC
            // side and the linked document on the E side. Any tipoFactura other than exactly
            // "Remision" is written as "C", so "remision" in lower case also gives "C".
            var doctosigfInstance = new DOCTOSIGF();
            doctosigfInstance.TIP_DOC = "F";
            doctosigfInstance.CVE_DOC = partida.FolioFactura;
            doctosigfInstance.ANT_SIG = "A";
            doctosigfInstance.TIP_DOC_E = tipoFactura.Equals("Remision") ? "R": "C";
            doctosigfInstance.CVE_DOC_E = partida.FolioEnlazado;
            doctosigfInstance.PARTIDA = partida.IndexPartida;
            doctosigfInstance.PART_E = partida.NumPartida;
            doctosigfInstance.CANT_E = partida.Cantidad;

            return doctosigfInstance;
        }

        // Registrar DOCTOSIGF. Caso Tipo C
        public static DOCTOSIGF CreateInstanceTipoC(AltaFacturaSae_Partida partida,String tipoFactura)
        {
            // Mirror of CreateInstanceTipoF: the linked document becomes the main side with
            // ANT_SIG "S", the invoice moves to the E side, and the two line numbers swap. Both
            // rows thus describe the same pair of lines from opposite ends, with the same
            // quantity.
            var doctosigfInstance = new DOCTOSIGF();
            doctosigfInstance.TIP_DOC = tipoFactura.Equals("Remision")? "R" : "C";
            doctosigfInstance.CVE_DOC = partida.FolioEnlazado;
            doctosigfInstance.ANT_SIG = "S";
            doctosigfInstance.TIP_DOC_E = "F";
            doctosigfInstance.CVE_DOC_E = partida.FolioFactura;
            doctosigfInstance.PARTIDA = partida.NumPartida;
            doctosigfInstance.PART_E = partida.IndexPartida;
            doctosigfInstance.CANT_E = partida.Cantidad;

            return doctosigfInstance;
        }
    }
}
