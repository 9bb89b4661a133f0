/*
 * Static builders that turn a quotation capture (AltaCotizacionSae) and its line items into the
 * record objects written for a quotation: a client-info row, a Bita log entry, one PAR_FACTC per
 * line and the FACTC header. No method touches storage or shared state. Each one allocates a new
 * object from its arguments and returns it, so the caller decides the order of calls and how the
 * objects are saved. The caller also supplies the keys that tie the header, its lines and the log
 * entry together; the header copies both UltimoDatoMostrador and UltimaClaveBita from the same
 * control object.
 */
using System;
using Model.Entities;

namespace Model.Services
{
    public class FactoryCotizacionService
    {
        /// <summary>
        /// Copies the client's name, address and RFC into a new InfCli keyed by datosMostrador as
        /// text (42 becomes "42"). Fields the client record does not supply (Cruzamientos,
        /// Cruzamientos2, Curp, CveZona, Referdir) are set to empty strings rather than left null.
        /// </summary>
        public static InfCli getInfCli(ClienteSae cliente, int datosMostrador)
        {
            InfCli infCli = new InfCli();
            infCli.CVE_INFO = datosMostrador.ToString();
            infCli.Nombre = cliente.NOMBRE;
            infCli.Calle = cliente.CALLE;
            infCli.NumInt = cliente.NUMINT;
            infCli.NumExt = cliente.NUMEXT;
            infCli.Cruzamientos = "";
            infCli.Cruzamientos2 = "";
            infCli.Colonia = cliente.COLONIA;
            infCli.Pob = cliente.LOCALIDAD;
            infCli.Curp = "";
            infCli.CveZona = "";
            infCli.Referdir = "";
            infCli.Codigo = cliente.CODIGO;
            infCli.Estado = cliente.ESTADO;
            infCli.Pais = cliente.PAIS;
            infCli.Municipio = cliente.MUNICIPIO;
            infCli.Rfc = cliente.RFC;
            return infCli;
        }

        /// <summary>
        /// The caller supplies the log key, and the entry also carries the quotation amount and the
        /// user. The fixed activity code and the client key are then added, along with a text such
        /// as "No. [123] $ 150.5" built from folio and importe with default number formatting.
        /// </summary>
        public static Bita getBita(AltaCotizacionSae cotizacion, int claveBita, Usuario user)
        {
            Bita bita = new Bita(
                claveBita,
                cotizacion.Importe,
                user);

            bita.CveClie = cotizacion.ClaveCliente;
            bita.CveActividad = "    5";
            bita.Observaciones = String.Format("No. [{0}] $ {1}", cotizacion.Folio, cotizacion.Importe);

            return bita;
        }

        /// <summary>
        /// Maps one quotation line to a PAR_FACTC row under the quotation's folio. The pending
        /// quantity PXS starts equal to the ordered quantity. Tax slots 1 and 4 carry the line's
        /// IEPS and IVA, slots 2 and 3 are zeroed, and only slot 4 gets apply flag 1. Commission
        /// and warehouse come from the header, not the line.
        /// </summary>
        public static PAR_FACTC getPartFactC(AltaCotizacionSae cotizacion, AltaCotizacionSae_Partida partida, string claveObservacion)
        {
            PAR_FACTC par = new PAR_FACTC();

            par.CVE_DOC = cotizacion.Folio;
            par.NUM_PAR = partida.NumPartida;
            par.CVE_ART = partida.Producto;
            par.CANT = partida.Cantidad;
            par.PXS = partida.Cantidad;
            par.PREC = partida.PrecioUnitario;
            par.COST = partida.Costo;
            par.IMPU1 = partida.Ieps;
            par.IMPU2 = 0f;
            par.IMPU3 = 0f;
            par.IMPU4 = partida.Iva;
            par.IMP1APLA = 0;
            par.IMP2APLA = 0;
            par.IMP3APLA = 0;
            par.IMP4APLA = 1;
            par.TOTIMP1 = partida.TotalIeps;
            par.TOTIMP2 = 0f;
            par.TOTIMP3 = 0f;
            par.TOTIMP4 = partida.TotalIva;
            par.DESC1 = partida.Descuento;
            par.DESC2 = 0f;
            par.DESC3 = 0f;
            par.COMI = cotizacion.Comision;
            par.APAR = 0f;
            par.ACT_INV = "S";
            par.NUM_ALM = cotizacion.Almacen;
            par.POLIT_APLI = "";
            par.TIP_CAM = 1f;
            par.UNI_VENTA = partida.Unidad;
            par.TIPO_PROD = partida.TipoProd;
            par.CVE_OBS = claveObservacion;
            par.REG_SERIE = 0;
            par.E_LTPD = 0;
            par.TIPO_ELEM = "N";
            par.NUM_MOV = 0;
            par.TOT_PARTIDA = partida.TotalPartida;
            par.IMPRIMIR = "S";
            // Only the date part is kept (midnight today), while the header's FECHAELAB keeps the
            // full current time.
            par.VERSION_SINC = DateTime.Today;

            return par;
        }

        /// <summary>
        /// Builds the header of type "C". Folio, client, totals and dates come from the capture,
        /// and currency count and exchange rate are fixed at 1. The counters come from tblControl,
        /// so it must already hold the values reserved for this document.
        /// </summary>
        public static FACTC getFACTC(AltaCotizacionSae cotizacion, TblControlFACTF tblControl, int claveObservacion)
        {
            FACTC factc = new FACTC();

            factc.TIP_DOC = "C";
            factc.CVE_DOC = cotizacion.Folio;
            factc.CVE_CLPV = cotizacion.ClienteSae.CLAVE; /* CLAVE TAL CUAL VIENE DE TABLA CLIENTE */
            factc.STATUS = "E";
            factc.DAT_MOSTR = tblControl.UltimoDatoMostrador;
            factc.CVE_VEND = cotizacion.ClaveVendedor;
            factc.CVE_PEDI = cotizacion.SuPedido;
            factc.FECHA_DOC = cotizacion.Fecha; 
            factc.FECHA_ENT = cotizacion.Entrega;
            // The due date is the document date itself; no credit days are added.
            factc.FECHA_VEN = cotizacion.Fecha;
            factc.CAN_TOT = cotizacion.Subtotal;
            factc.IMP_TOT1 = cotizacion.TotalIeps;
            factc.IMP_TOT2 = 0f;
            factc.IMP_TOT3 = 0f;
            factc.IMP_TOT4 = cotizacion.TotalIva;
            factc.DES_TOT = cotizacion.TotalDescuento;
            factc.DES_FIN = 0f;
            factc.COM_TOT = cotizacion.TotalComision;
            factc.CONDICION = cotizacion.Condicion;
            factc.CVE_OBS = claveObservacion;
            factc.NUM_ALMA = cotizacion.Almacen;
            factc.ACT_CXC = "S";
            factc.ACT_COI = "N";
            factc.ENLAZADO = "O";
            factc.TIP_DOC_E = "O";
            factc.NUM_MONED = 1;
            factc.TIPCAMB = 1f;
            factc.NUM_PAGOS = 1;
            factc.FECHAELAB = DateTime.Now;
            factc.PRIMERPAGO = 0f;
            factc.RFC = cotizacion.ClienteSae.RFC;
            factc.CTLPOL = 0;
            factc.ESCFD = "N";
            factc.AUTORIZA = 0;
            factc.SERIE = "";
            // The folio is trimmed and parsed, so "  123" becomes 123. An empty or non-integer
            // folio makes Int32.Parse throw, and no header is returned.
            factc.FOLIO = Int32.Parse(cotizacion.Folio.Trim());
            factc.AUTOANIO = cotizacion.TipoVenta.ToString();
            factc.DAT_ENVIO = 0;
            factc.CONTADO = "N";
            // The same log key that getBita received should be in UltimaClaveBita so that the
            // header and its log entry match.
            factc.CVE_BITA = tblControl.UltimaClaveBita;
            factc.BLOQ = "N";
            factc.FORMAENVIO = "I";
            factc.DES_FIN_PORC = 0f;
            factc.DES_TOT_PORC = cotizacion.Descuento;
            factc.IMPORTE = cotizacion.Importe;
            factc.COM_TOT_PORC = cotizacion.Comision;
            factc.METODODEPAGO = "NA";
            factc.NUMCTAPAGO = "";
            factc.VERSION_SINC = DateTime.Today;
            return factc;
        }

       
    }
}
