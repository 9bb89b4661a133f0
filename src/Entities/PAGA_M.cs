/*
 * Holds one header row and fills it from a purchase or a purchase return through two setters. Each
 * setter writes only part of the row, so the caller sets the rest. With no constructor, strings
 * start null, dates at DateTime.MinValue and nullable ints at null.
 */
using System;

namespace Model.Entities
{
    public class PAGA_M
    {
        /// <summary>
        /// These are static fields rather than constants, so all instances share them and code can
        /// reassign them at run time.
        /// </summary>
        public static int NUM_CPTO_COMPRA = 1;
        public static int NUM_CPTO_DEVOLUCION_COMPRA = 12;

        public String CVE_PROV { get; set; }
	    public String REFER  { get; set; }
	    public int NUM_CARGO  { get; set; }
	    public int NUM_CPTO  { get; set; }
	    public String CVE_FOLIO  { get; set; }
	    public int CVE_OBS  { get; set; }
	    public String NO_FACTURA  { get; set; }
	    public String DOCTO  { get; set; }
	    public float IMPORTE  { get; set; }
	    public DateTime FECHA_APLI  { get; set; }
	    public DateTime FECHA_VENC  { get; set; }
	    public String AFEC_COI  { get; set; }
	    public int NUM_MONED  { get; set; }
	    public float TCAMBIO  { get; set; }
	    public float IMPMON_EXT  { get; set; }
	    public DateTime FECHAELAB  { get; set; }
	    public int? CTLPOL  { get; set; }
	    public String TIPO_MOV  { get; set; }
	    public int? CVE_BITA  { get; set; }
	    public int SIGNO  { get; set; }
	    public int? CVE_AUT  { get; set; }
	    public int USUARIO  { get; set; }
	    public String ENTREGADA  { get; set; }
	    public DateTime? FECHA_ENTREGA  { get; set; }
	    public String REF_SIST  { get; set; }
	    public String STATUS  { get; set; }
	    public int Replicado { get; set; }
        public int Cancelado { get; set; }

        /// <summary>
        /// Uses the folio for both REFER and DOCTO and the amount for both IMPORTE and IMPMON_EXT.
        /// The apply and creation dates both come from FechaDoc. NUM_CPTO, SIGNO and TIPO_MOV keep
        /// their previous values.
        /// </summary>
        public void setDatosCompraSae(AltaCompraSae compraSae, DateTime fechaPag) {

            this.CVE_PROV = compraSae.ClaveProveedor;
            this.REFER = compraSae.Folio;
            this.NO_FACTURA = compraSae.ReferenciaProveedor;
            this.DOCTO = compraSae.Folio;
            this.IMPORTE = compraSae.Importe;
            this.IMPMON_EXT = compraSae.Importe;
            this.FECHA_APLI = compraSae.FechaDoc;
            this.FECHA_VENC = compraSae.FechaPag;
            this.FECHAELAB = compraSae.FechaDoc;
            
        }

        /// <summary>
        /// Sets NUM_CPTO to 12, the value of NUM_CPTO_DEVOLUCION_COMPRA, and SIGNO to -1. The due
        /// date is FechaDoc plus diasCredito days, so 30 gives a date 30 days later and 0 makes the
        /// two equal.
        /// </summary>
        public void setDatosDevolucionSae(AltaCompraDevolucionSae devolucionSae, int diasCredito)
        {
            this.CVE_PROV = devolucionSae.ClaveProveedor;
            this.REFER = devolucionSae.FolioDevolucion;
            this.NO_FACTURA = devolucionSae.ReferenciaProveedor;
            this.NUM_CPTO = 12;
            this.DOCTO = devolucionSae.FolioDevolucion;
            this.IMPORTE = devolucionSae.Importe;
            this.IMPMON_EXT = devolucionSae.Importe;
            this.FECHA_APLI = devolucionSae.FechaDoc;
            this.FECHA_VENC = devolucionSae.FechaDoc.AddDays(diasCredito);
            this.FECHAELAB = devolucionSae.FechaDoc;
            this.SIGNO = -1;
            this.TIPO_MOV = "A";
        }

    }
}
