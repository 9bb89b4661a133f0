/*
 * Builds the record objects for issuing and cancelling a remision: the bitacora entries, the FACTR
 * header, one PAR_FACTR row per line, kardex rows for the sale and its reversal, the criteria for
 * finding a line's sale row, and an inventory history snapshot. Each method is static and returns
 * a new object filled from its arguments, apart from the console output some of them write.
 * Counters such as bitacora keys, observation keys, movement numbers and folios, along with stock
 * levels and the server date, all come from the caller. So the caller must obtain them before
 * building, and the class keeps no state between calls.
 */
using System;
using Model.Entities;
using Model.Helpers;

namespace Model.Services
{
    /// <summary>
    /// Every member is static and builds a fresh object, so the class holds no state and needs no
    /// instance.
    /// </summary>
    public class FactoryFacturaRemisionService
    {
        /// <summary>
        /// Builds the log entry for a new remision. The Bita constructor receives the key, Importe
        /// and user, and the lines after it add the client, activity and text. For folio "123" and
        /// Importe 1500.5 the text reads "No. [123] $ 1500.5" under a culture that uses a point as
        /// decimal separator.
        /// </summary>
        public static Bita getBita(AltaFacturaRemisionSae remisionSae, int claveBita, Usuario currentUser)
        {
            var bitaRegistro = new Bita(claveBita, remisionSae.Importe, currentUser);
            bitaRegistro.CveClie = remisionSae.ClienteSae.CLAVE;
            // The activity code is kept space-padded exactly as written. getBitaCancel uses the
            // same layout with 7, so the two entries differ here and in which amount the text
            // shows.
            bitaRegistro.CveActividad = "    3";
            bitaRegistro.Observaciones = string.Format("No. [{0}] $ {1}", remisionSae.Folio, remisionSae.Importe);
            bitaRegistro.Status = "F";
            return bitaRegistro;

        }
        /// <summary>
        /// Builds the stock-out kardex row for one line of the remision. Stock level, observation
        /// key, movement number, folio and server date are all passed in, so this method does no
        /// lookup. Two calls with the same counters produce rows with the same keys.
        /// </summary>
        public static KardexSae7 getKardex(AltaFacturaRemisionSae remisionSae, AltaFacturaRemisionSae_Partida partida, float existenciaActual, int ultimoFolioObservacionKardex, int ultimoMovimientoKardex, int ultimoFolioKardex, DateTime dateServer, int numeroAlmacen)
        {
            var registroKardex = new KardexSae7();
            registroKardex.CVE_ART = partida.Producto;
            registroKardex.ALMACEN = numeroAlmacen;
            registroKardex.NUM_MOV = ultimoMovimientoKardex;
            // Concept 51 together with TIPO_DOC "R" are the values getParametrosBusqueda searches
            // for, so changing either here stops that search from finding rows written afterwards.
            registroKardex.CVE_CPTO = 51;
            registroKardex.FECHA_DOCU = remisionSae.Fecha;
            registroKardex.TIPO_DOC = "R";
            registroKardex.REFER = remisionSae.Folio;
            registroKardex.CLAVE_CLPV = remisionSae.ClienteSae.CLAVE;
            registroKardex.VEND = remisionSae.ClaveVendedor;
            registroKardex.CANT = partida.Cantidad;
            registroKardex.CANT_COST = 0;
            registroKardex.PRECIO = partida.PrecioUnitario;
            registroKardex.COSTO = partida.Costo;

            registroKardex.AFEC_COI = null;
            registroKardex.CVE_OBS = 0;
            registroKardex.REG_SERIE = 0;
            registroKardex.UNI_VENTA = partida.Unidad;
            registroKardex.E_LTPD = 0;
            // Both stock columns take existenciaActual as given; this method does not subtract
            // CANT from it.
            registroKardex.EXISTENCIA = existenciaActual;
            registroKardex.EXIST_G = existenciaActual;
            registroKardex.TIPO_PROD = partida.TipoProd;
            registroKardex.FACTOR_CON = 1.0f;
            registroKardex.FECHAELAB = dateServer;
            registroKardex.CTLPOL = null;// SDK  de sae
            // This replaces the 0 written to CVE_OBS above, so the row ends up with the caller's
            // observation key.
            registroKardex.CVE_OBS = ultimoFolioObservacionKardex;
            // Concatenating with an empty string turns the folio number into text, e.g. 57 becomes
            // "57".
            registroKardex.CVE_FOLIO = ultimoFolioKardex + "";
            // The -1 here and the +1 in getKardexCancelacion give a sale row and its cancellation
            // opposite signs.
            registroKardex.SIGNO = -1;// -1
            registroKardex.COSTEADO = "S";
            // All three average-cost columns repeat the line cost; no average is computed here.
            registroKardex.COSTO_PROM_INI = partida.Costo;
            registroKardex.COSTO_PROM_FIN = partida.Costo;
            registroKardex.COSTO_PROM_GRAL = partida.Costo;
            registroKardex.DESDE_INVE = "N";
            registroKardex.MOV_ENLAZADO = 0;


            return registroKardex;
        }
        /// <summary>
        /// Builds the PAR_FACTR row for one line. Tax rates and their apply flags are copied slot
        /// by slot from impu, and amounts come from the partida.
        /// </summary>
        public static PAR_FACTR getPartFactR(AltaFacturaRemisionSae remisionSae, AltaFacturaRemisionSae_Partida partida, Inve inve,  IMPU impu, int claveObservacion, int ultimoMovimientoKardex, int numeroAlmacen)
        {
            var registroPartida = new PAR_FACTR();
            registroPartida.CVE_DOC = remisionSae.Folio;
            registroPartida.NUM_PAR = partida.NumPartida;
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

            // Slot 1 holds the line's IEPS total and slot 4 its IVA, with slots 2 and 3 at zero.
            // getFACTR uses the same slot layout for the header totals.
            registroPartida.TOTIMP1 = partida.TotalIeps;
            registroPartida.TOTIMP2 = 0;
            registroPartida.TOTIMP3 = 0;
            registroPartida.TOTIMP4 = partida.TotalIva;
            registroPartida.DESC1 = partida.Descuento;
            registroPartida.DESC2 = 0;
            registroPartida.DESC3 = 0;
            // Commission comes from the remision as a whole, so every line of one remision gets
            // the same value.
            registroPartida.COMI = remisionSae.Comision;
            registroPartida.APAR = 0;
            registroPartida.ACT_INV = "S";
            registroPartida.NUM_ALM = numeroAlmacen;
            registroPartida.POLIT_APLI = "";// vacio
            registroPartida.TIP_CAM = 1;// Nos vamos copiar el comportamiento del sistema de sae
            registroPartida.UNI_VENTA = partida.Unidad;
            registroPartida.TIPO_PROD = partida.TipoProd;
            // NUM_MOV takes the kardex movement number passed in, which ties this line to the
            // kardex row built with that same number.
            registroPartida.NUM_MOV = ultimoMovimientoKardex;
            registroPartida.CVE_OBS = claveObservacion;
            registroPartida.REG_SERIE = 0;  // Está en la posicion DLL en la base de datos ;)
            registroPartida.E_LTPD = 0;
            registroPartida.TIPO_ELEM = "N";
            registroPartida.NUM_MOV = ultimoMovimientoKardex;
            registroPartida.TOT_PARTIDA = partida.TotalPartida;
            registroPartida.IMPRIMIR = "S";
            registroPartida.VERSION_SINC = DateTime.Today;
            registroPartida.MAN_IEPS = "N" ;// No se, no existe en el sistema de sae
            registroPartida.CVE_ESQ = remisionSae.Esquema;
            

            return registroPartida;
        }
        /// <summary>
        /// Builds the FACTR header from the remision totals plus the last counter values held in
        /// tblControl. DAT_MOSTR and CVE_BITA are read from that object, so it has to carry current
        /// values before this call.
        /// </summary>
        public static FACTR getFACTR(AltaFacturaRemisionSae remisionSae, TblControlFACTF tblControl, int claveObservacionHeader, DateTime dateServer)
        {
            var header = new FACTR();
            header.TIP_DOC = "R";
            header.CVE_DOC = remisionSae.Folio;
            header.CVE_CLPV = remisionSae.ClienteSae.CLAVE;
            header.STATUS = "E";
            header.DAT_MOSTR = tblControl.UltimoDatoMostrador;
            header.CVE_VEND = remisionSae.ClaveVendedor;// revisar ya que va ser de la sesion
            header.CVE_PEDI = remisionSae.SuPedido ;
            header.FECHA_DOC = remisionSae.Fecha;
            header.FECHA_ENT = remisionSae.Entrega;
            // The due date equals the document date; no credit days are added in this header.
            header.FECHA_VEN = remisionSae.Fecha;
            // Subtotal, IEPS, IVA, discount and commission totals are copied from the remision,
            // not summed from the lines. They therefore have to agree with the PAR_FACTR rows
            // already.
            header.CAN_TOT = remisionSae.Subtotal;
            header.IMP_TOT1 = remisionSae.TotalIeps;
            header.IMP_TOT2 = 0;
            header.IMP_TOT3 = 0;
            header.IMP_TOT4 = remisionSae.TotalIva;
            header.DES_TOT = remisionSae.TotalDescuento;
            header.DES_FIN = 0;
            header.COM_TOT = remisionSae.TotalComision;
            header.CONDICION = remisionSae.Condicion;
            header.CVE_OBS = claveObservacionHeader;
            header.NUM_ALMA = remisionSae.NumeroAlmacen ;
            header.ACT_CXC = "S";
            header.ACT_COI = "N";
            header.ENLAZADO = "O";
            header.TIP_DOC_E = "O";
            header.NUM_MONED = 1;
            header.TIPCAMB = 1.00f;// es un flotante
            header.NUM_PAGOS = 1;
            header.FECHAELAB = dateServer;
            header.PRIMERPAGO = 0;
            header.RFC = remisionSae.ClienteSae.RFC;
            header.CTLPOL = 0;// variable SDK
            header.ESCFD = "N";
            header.AUTORIZA = 0;// no se como obtenerlo
            header.SERIE = "";
            // FOLIO is the trimmed folio parsed as an integer, e.g. "  123" gives 123. int.Parse
            // throws FormatException for a non-numeric folio and OverflowException beyond int
            // range, and either one stops the header from being built.
            header.FOLIO = int.Parse(remisionSae.Folio.Trim());
            // AUTOANIO stores the sale type's key as text.
            header.AUTOANIO = remisionSae.TipoVenta.Clave.ToString() ;
            header.DAT_ENVIO = 0;
            header.CONTADO = "N";
            header.CVE_BITA = tblControl.UltimaClaveBita;// Numero obtenido de clave de bitacora .. 
            header.BLOQ = "N";
            header.FORMAENVIO = "I";
            header.DES_FIN_PORC = 0;
            header.DES_TOT_PORC = remisionSae.Descuento;
            header.IMPORTE = remisionSae.Importe;
            header.COM_TOT_PORC = remisionSae.Comision;
            header.METODODEPAGO = "";
            header.NUMCTAPAGO = "";
            // VERSION_SINC gets today's local date at midnight, not the server date passed in.
            header.VERSION_SINC = DateTime.Today;
            return header;
        }
        /// <summary>
        /// Cancellation log entry with the same constructor and client as getBita. The text shows
        /// Subtotal instead of Importe: with Subtotal 1000 and Importe 1160 it reads "No. [123] $
        /// 1000", while the amount given to Bita stays 1160.
        /// </summary>
        public static Bita getBitaCancel(AltaFacturaRemisionSae remisionSae, int claveBita, Usuario currentUser)
        {
            var bitaRegistro = new Bita(claveBita, remisionSae.Importe, currentUser);
            bitaRegistro.CveClie = remisionSae.ClienteSae.CLAVE;
            bitaRegistro.CveActividad = "    7";
            bitaRegistro.Observaciones = string.Format("No. [{0}] $ {1}", remisionSae.Folio,remisionSae.Subtotal);
            bitaRegistro.Status = "F";
            return bitaRegistro;
        }
        /// <summary>
        /// Builds the reversing kardex row for one cancelled line. It carries concept 4, sign +1
        /// and the caller's movimientoEnlazado, and otherwise copies the same line data as
        /// getKardex.
        /// </summary>
        public static KardexSae7 getKardexCancelacion(AltaFacturaRemisionSae remisionSae, AltaFacturaRemisionSae_Partida partida, float existenciaActual, int ultimoFolioObservacionKardex, int ultimoMovimientoKardex, int ultimoFolioKardex,int movimientoEnlazado, DateTime dateOfServer, int numeroAlmacen)
        {
            var registroKardex = new KardexSae7();
            registroKardex.CVE_ART = partida.Producto;
            registroKardex.ALMACEN = numeroAlmacen;
            registroKardex.NUM_MOV = ultimoMovimientoKardex;
            registroKardex.CVE_CPTO = 4;//4
            registroKardex.FECHA_DOCU = remisionSae.Fecha;
            registroKardex.TIPO_DOC = "R";
            registroKardex.REFER = remisionSae.Folio;
            registroKardex.CLAVE_CLPV = remisionSae.ClienteSae.CLAVE;
            registroKardex.VEND = remisionSae.ClaveVendedor;
            registroKardex.CANT = partida.Cantidad;
            registroKardex.CANT_COST = 0;
            registroKardex.PRECIO = partida.PrecioUnitario;
            registroKardex.COSTO = partida.Costo;

            registroKardex.AFEC_COI = null;
            registroKardex.CVE_OBS = 0;
            registroKardex.REG_SERIE = 0;
            registroKardex.UNI_VENTA = partida.Unidad;
            registroKardex.E_LTPD = 0;
            registroKardex.EXISTENCIA = existenciaActual;
            registroKardex.EXIST_G = existenciaActual;
            registroKardex.TIPO_PROD = partida.TipoProd;
            registroKardex.FACTOR_CON = 1.0f;
            registroKardex.FECHAELAB = dateOfServer;
            registroKardex.CTLPOL = null;// SDK  de sae
            // As in getKardex, this overrides the 0 set above with the caller's observation key.
            registroKardex.CVE_OBS = ultimoFolioObservacionKardex;
            registroKardex.CVE_FOLIO = ultimoFolioKardex + "";
            registroKardex.SIGNO = 1;
            registroKardex.COSTEADO = "S";
            registroKardex.COSTO_PROM_INI = partida.Costo;
            registroKardex.COSTO_PROM_FIN = partida.Costo;
            registroKardex.COSTO_PROM_GRAL = partida.Costo;
            registroKardex.DESDE_INVE = "N";
            // MOV_ENLAZADO takes the linked movement number supplied by the caller; getKardex
            // leaves it at 0.
            registroKardex.MOV_ENLAZADO = movimientoEnlazado;


            return registroKardex;
        }
        /// <summary>
        /// Builds search criteria whose reference, quantity, product, concept 51, type "R" and
        /// price match what getKardex writes for the same line. A line whose price or quantity
        /// changed after it was written therefore no longer matches.
        /// </summary>
        public static ParametrosBusquedaKardex getParametrosBusqueda(string folio, AltaFacturaRemisionSae_Partida partida)
        {
            var parametrosBusqueda = new ParametrosBusquedaKardex();
            parametrosBusqueda.REFER = folio;
            parametrosBusqueda.CANT = partida.Cantidad;
            parametrosBusqueda.CVE_ART = partida.Producto;
            parametrosBusqueda.CVE_CPTO = 51;
            parametrosBusqueda.TIPO_DOC = "R";
            parametrosBusqueda.PRECIO = partida.PrecioUnitario;
            // The criteria are written to the console; nothing in these builders reads that output
            // back.
            Console.WriteLine("Refer" + parametrosBusqueda.REFER);
            Console.WriteLine("Cant" +parametrosBusqueda.CANT);
            Console.WriteLine("Cve_art" + parametrosBusqueda.CVE_ART);
            Console.WriteLine("Precio" + parametrosBusqueda.PRECIO);
            return parametrosBusqueda;
        }

        /// <summary>
        /// Copies an Inve record into a history snapshot, turning its last-purchase and last-sale
        /// date strings into DateTime values.
        /// </summary>
        public static RegistroHistorialInve getInveHistorial(Inve inve)
        {
            var registroInveHistorail = new RegistroHistorialInve();
            DateTime fechaCompra = DateTime.Now, fechaVenta = DateTime.Now;
            // TryParse always overwrites the DateTime.Now initial values. On text it cannot parse
            // it stores DateTime.MinValue.
            DateTime.TryParse(inve.FCH_ULTCOM, out fechaCompra);
            DateTime.TryParse(inve.FCH_ULTVTA, out fechaVenta);
            Console.WriteLine("VENTA: " + fechaVenta.ToString());
            Console.WriteLine("COMPRA: " + fechaCompra.ToString());
            // When the purchase date is MinValue, the sale date is set to now and the purchase
            // date stays MinValue. For example, an empty FCH_ULTCOM with a valid FCH_ULTVTA yields
            // MinValue and the current time.
            if (fechaCompra.Equals(DateTime.MinValue))
            {
                fechaVenta = DateTime.Now;
            }
            registroInveHistorail.CVE_ART = inve.CVE_ART;
            registroInveHistorail.EXIST = inve.EXIST;
            registroInveHistorail.FCH_ULTCOM = fechaCompra;
            registroInveHistorail.FCH_ULTVTA = fechaVenta;
            registroInveHistorail.COSTO_PROM = inve.COSTO_PROM;
            registroInveHistorail.ULT_COSTO = inve.ULT_COSTO;

            return registroInveHistorail;
        }
        //trae referencia de kardex para hacer la insercion
        public static KardexSae7 getKardexVA(Kardex kardex)
        {
            // Turns a stored Kardex, whose warehouse and movement number are text, into a
            // KardexSae7 row. It uses concept 4, type "R" and sign +1, the same fixed values as
            // getKardexCancelacion.
            var registroKardex = new KardexSae7();
            int num_alm = 23;
            int numMov = 0;
            // REFER takes the folio passed through MyHelpers.setFormatClaveSae with the argument
            // 20, rather than the raw folio the other builders use.
            String clave_folio = MyHelpers.setFormatClaveSae(kardex.Folio, 20);
            // TryParse leaves 0 in num_alm or numMov when the text is not a whole number, so a bad
            // value yields warehouse or movement 0 instead of an exception.
            int.TryParse(kardex.Almacen, out num_alm);
            int.TryParse(kardex.NumeroMovimiento, out numMov);
            // The numbered "Ks7" lines go to the console between steps and show how far the
            // mapping got.
            Console.WriteLine("Ks7 1");
            registroKardex.CVE_ART = kardex.Clave;
            registroKardex.ALMACEN = num_alm;
            Console.WriteLine("Ks7 2");
            registroKardex.NUM_MOV = numMov;
            registroKardex.CVE_CPTO = 4;
            registroKardex.FECHA_DOCU = kardex.Fecha;
            registroKardex.TIPO_DOC = "R";
            registroKardex.REFER = clave_folio;
            Console.WriteLine("Ks7 3");
            registroKardex.CLAVE_CLPV = kardex.ClaveClpv;
            Console.WriteLine("Ks7 4");
            registroKardex.VEND = kardex.Vend;
            Console.WriteLine("Ks7 5");
            registroKardex.CANT = kardex.Cant;
            registroKardex.CANT_COST = 0;
            registroKardex.PRECIO = kardex.PrecioUnitario;
            registroKardex.COSTO = kardex.CostoUnidad;

            registroKardex.AFEC_COI = null;
            registroKardex.CVE_OBS = 0;
            registroKardex.REG_SERIE = 0;
            registroKardex.UNI_VENTA = kardex.UnidadMedida;
            registroKardex.E_LTPD = 0;
            registroKardex.EXISTENCIA = kardex.Existencia;
            registroKardex.EXIST_G = kardex.Existencia;
            // Product type is fixed to "P" here instead of being read from the source row.
            registroKardex.TIPO_PROD = "P";
            registroKardex.FACTOR_CON = 1.0f;
            registroKardex.FECHAELAB = kardex.FechaElaboracion;
            Console.WriteLine("Ks7 6");
            registroKardex.CTLPOL = null;// SDK  de sae
            // The observation key is set to 0, and CVE_FOLIO is copied from the source row as is;
            // the other kardex builders take both from caller counters.
            registroKardex.CVE_OBS = 0;
            registroKardex.CVE_FOLIO = kardex.ClaveFolio;
            registroKardex.SIGNO = 1;
            registroKardex.COSTEADO = "S";
            Console.WriteLine("Ks7 7");
            registroKardex.COSTO_PROM_INI = kardex.CostoUnidad;
            registroKardex.COSTO_PROM_FIN = kardex.CostoUnidad;
            registroKardex.COSTO_PROM_GRAL = kardex.CostoUnidad;
            registroKardex.DESDE_INVE = "N";
            registroKardex.MOV_ENLAZADO = 0;


            return registroKardex;
        }
        
    }
   
}
