/*
 * Maps purchase-order input onto the header (COMPO), line (PAR_COMPO), order-type and history
 * records, without touching the database. Fields the input does not carry get fixed values such as
 * zero, "N" or null.
 */
using Model.Entities;
using System;

namespace Model.Services
{
    public class FactoryOrdenCompraServices
    {
        /// <summary>
        /// FOLIO is parsed from the trimmed folio text, e.g. "  123" gives 123; a non-numeric folio
        /// throws FormatException. The payment date is the document date, and the elaboration date
        /// is the server date.
        /// </summary>
        public static COMPO getCompO(AltaOrdenCompraSae ordenSae, DateTime dateOfServer, int numeroAlmacen)
        {

            COMPO compo = new COMPO();


            compo.CVE_DOC = ordenSae.Folio;
            compo.CVE_CLPV = ordenSae.ClaveProveedor;
            compo.SU_REFER = ordenSae.ReferenciaProveedor;
            compo.FECHA_DOC = ordenSae.FechaDoc;
            compo.FECHA_REC = ordenSae.FechaRec;
            compo.FECHA_PAG = ordenSae.FechaDoc;
            compo.FECHAELAB = dateOfServer;
            compo.CAN_TOT = ordenSae.Subtotal;
            compo.IMP_TOT1 = ordenSae.TotalIeps;
            compo.IMP_TOT4 = ordenSae.TotalIva;
            compo.DES_TOT = ordenSae.TotalDescuento;
            compo.OBS_COND = ordenSae.EntregaA;
            compo.FOLIO = Convert.ToInt32(ordenSae.Folio.Trim());
            compo.DES_TOT_PORC = ordenSae.DescuentoSugerido;
            compo.IMPORTE = ordenSae.Importe;
            compo.NUM_ALMA = numeroAlmacen; 


            return compo;
        }

        /// <summary>
        /// A missing tax scheme throws. PXR starts equal to CANT, so the whole quantity is pending,
        /// e.g. 12 ordered gives CANT 12 and PXR 12. PREC is 0 when no prices are given, and only
        /// tax totals 1 and 4 carry amounts.
        /// </summary>
        public static PAR_COMPO getParCompo(AltaOrdenCompraSae_Partida partida, IMPU impu,Precios precios, int numeroAlmacen)
        {
            if(impu == null)
            {
                throw new Exception(String.Format("Error al consultar impuestos. No se encontro el esquema {0}", partida.Esquema.ToString()));
            }

            PAR_COMPO parCompo = new PAR_COMPO();

            parCompo.CVE_DOC = partida.FolioOrden;
            parCompo.NUM_PAR = partida.IndexPartida;
            parCompo.CVE_ART = partida.Producto;
            parCompo.CANT = partida.Cantidad;
            parCompo.PXR = partida.Cantidad;
            parCompo.PREC = precios?.PrecioPublico??0;
            parCompo.COST = partida.CostoPorUnidad;
            parCompo.IMPU1 = impu.IMPUESTO1;
            parCompo.IMPU2 = impu.IMPUESTO2;
            parCompo.IMPU3 = impu.IMPUESTO3;
            parCompo.IMPU4 = impu.IMPUESTO4;
            parCompo.IMP1APLA = impu.IMP1APLICA;
            parCompo.IMP2APLA = impu.IMP2APLICA;
            parCompo.IMP3APLA = impu.IMP3APLICA;
            parCompo.IMP4APLA = impu.IMP4APLICA;
            parCompo.TOTIMP1 = partida.TotalIeps;
            parCompo.TOTIMP2 = 0;
            parCompo.TOTIMP3 = 0;
            parCompo.TOTIMP4 = partida.TotalIva;
            parCompo.DESCU = partida.Descuento;
            parCompo.ACT_INV = "N";
            parCompo.TIP_CAM = 1;
            parCompo.UNI_VENTA = partida.UnidadMedida;
            parCompo.TIPO_ELEM = "N";
            parCompo.TIPO_PROD = partida.TipoProducto;
            parCompo.CVE_OBS = partida.ClaveObservacionKardex;
            parCompo.E_LTPD = 0;
            parCompo.REG_SERIE = 0;
            parCompo.FACTCONV = 1;
            parCompo.COST_DEV = partida.CostoDevolucion;
            parCompo.NUM_ALM = numeroAlmacen;
            parCompo.MINDIRECTO = 0;
            parCompo.NUM_MOV = partida.NumeroMovimientoKardex;
            parCompo.TOT_PARTIDA = partida.TotalPartida;
            parCompo.MAN_IEPS = "N";
            parCompo.APL_MAN_IMP = null;
            parCompo.CUOTA_IEPS = null;
            parCompo.APL_MAN_IEPS = null;
            parCompo.MTO_PORC = null;
            parCompo.MTO_CUOTA = null;
            parCompo.CVE_ESQ = partida.Esquema;

            return parCompo;
        }

        /// <summary>
        /// The user becomes "PRUEBAS" when usuario or its Name is null.
        /// </summary>
        public static TipoOrden getTipoOrden(AltaOrdenCompraSae ordenSae, Usuario usuario, DateTime dateOfServer) {

            TipoOrden tipoOrden = new TipoOrden();
            tipoOrden.OrdenSae = ordenSae.Folio;
            tipoOrden.Usuario = usuario?.Name??"PRUEBAS";
            tipoOrden.Tipo_Orden = ordenSae.TipoOrden;
            tipoOrden.ReferenciaPortal = ordenSae.ReferenciaPortal;
            tipoOrden.Tipo_Pedido = ordenSae.TipoPedido;
            tipoOrden.FechaOrden = dateOfServer;

            return tipoOrden;
        }

        /// <summary>
        /// Only the order key is filled in, enough to identify the row when an order is cancelled.
        /// </summary>
        public static TipoOrden getTipoOrdenCancel(AltaOrdenCompraSae ordenSae)
        {
            TipoOrden tipoOrden = new TipoOrden();
            tipoOrden.OrdenSae = ordenSae.Folio;
            return tipoOrden;
        }

        /// <summary>
        /// Reads usuario.Name directly, so usuario must not be null here.
        /// </summary>
        public static RegistroHistorial getRegistroHistorial(Usuario usuario, AltaOrdenCompraSae ordenSae)
        {
            RegistroHistorial registro = new RegistroHistorial
            {
                Usuario = usuario.Name,
                ClaveForanea = ordenSae.Folio,
                Folio = ordenSae.Folio,
                Tipo = RegistroHistorialTipo.OrdenCompra
            };

            return registro;
        }

    }
}
