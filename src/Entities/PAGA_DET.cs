/*
 * Holds one detail row of string keys, amounts, dates and optional numeric columns, and adds no
 * behaviour beyond defaults.
 */
using System;

namespace Model.Entities
{
    public class PAGA_DET
    {

        /// <summary>
        /// Sets each string to empty, each number to 0 and all three dates to the current time, so
        /// a new row has no nulls. CTLPOL, CVE_BITA and CVE_AUT are nullable yet start at 0, so
        /// they hold a value until set to null. PAGA_M has no constructor and leaves the same three
        /// at null.
        /// </summary>
        public PAGA_DET()
        {
            this.CVE_PROV = "";
            this.REFER = "";
            this.NUM_CPTO = 0;
            this.NUM_CARGO = 0;
            this.ID_MOV = 0;
            this.CVE_FOLIO = "";
            this.CVE_OBS = 0;
            this.NO_FACTURA = "";
            this.DOCTO = "";
            this.IMPORTE = 0;
            this.FECHA_APLI = DateTime.Now;
            this.FECHA_VENC = DateTime.Now;
      
            this.AFEC_COI = "";
            this.NUM_MONED = 0;
            this.TCAMBIO = 0;
            this.IMPMON_EXT = 0;
            this.FECHAELAB = DateTime.Now;
            this.CTLPOL = 0;
            this.CVE_BITA = 0;
            this.TIPO_MOV = "";
            this.SIGNO = 0;
            this.CVE_AUT = 0;
            this.USUARIO = 0;
            this.REF_SIST = "";
            this.NO_PARTIDA = 0;
            this.REFBANCO_ORIGEN = "";
            this.REFBANCO_DEST = "";
            this.NUMCTAPAGO_ORIGEN = "";
            this.NUMCTAPAGO_DESTINO = "";
            this.NUMCHEQUE = "";
            this.BENEFICIARIO = "";
            
        }
        
        public String CVE_PROV { get; set; }
	    public String REFER { get; set; }
	    public int NUM_CPTO { get; set; }
	    public int NUM_CARGO { get; set; }
	    public int ID_MOV { get; set; }
	    public String CVE_FOLIO { get; set; }
	    public int CVE_OBS { get; set; }
	    public String NO_FACTURA { get; set; }
	    public String DOCTO { get; set; }
	    /// <summary>
	    /// IMPORTE, TCAMBIO and IMPMON_EXT all start at 0, and nothing here derives one from
	    /// another.
	    /// </summary>
	    public float IMPORTE { get; set; }
        public DateTime FECHA_APLI { get; set; }
        public DateTime FECHA_VENC { get; set; }
	    public String AFEC_COI { get; set; }
	    public int NUM_MONED { get; set; }
	    public float TCAMBIO { get; set; }
	    public float IMPMON_EXT { get; set; }
        public DateTime FECHAELAB { get; set; }
	    public int? CTLPOL { get; set; }
	    public int? CVE_BITA { get; set; }
	    public String TIPO_MOV { get; set; }
	    public int SIGNO { get; set; }
	    public int? CVE_AUT { get; set; }
	    public int USUARIO { get; set; }
	    public String REF_SIST { get; set; }
	    public int NO_PARTIDA { get; set; }
	    public String REFBANCO_ORIGEN { get; set; }
	    public String REFBANCO_DEST { get; set; }
	    public String NUMCTAPAGO_ORIGEN { get; set; }
	    public String NUMCTAPAGO_DESTINO { get; set; }
	    public String NUMCHEQUE { get; set; }
	    public String BENEFICIARIO { get; set; }

    }
}
