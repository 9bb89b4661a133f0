/*
 * Mirrors a movement row with numeric keys and carries no logic beyond its constructor. Unlike
 * Kardex, the warehouse, movement number and CVE_CPTO are ints, and CVE_OBS and CTLPOL are
 * nullable.
 */
using System;

namespace Model.Entities
{
    public class KardexSae7
    {

        /// <summary>
        /// Leaves no string null: each starts empty, each number at zero, and both dates at the
        /// current time. The dates are read separately, so they can differ by a few ticks. The two
        /// nullable columns start differently, CVE_OBS at 0 and CTLPOL at null, so a HasValue check
        /// succeeds on CVE_OBS and fails on CTLPOL.
        /// </summary>
        public KardexSae7()
        {
            this.CVE_ART = "";
            this.ALMACEN = 0;
            this.NUM_MOV = 0;
            this.CVE_CPTO = 0;
            this.FECHA_DOCU = DateTime.Now;
            this.TIPO_DOC = "";
            this.REFER = "";
            this.CLAVE_CLPV = "";
            this.VEND = "";
            this.CANT = 0;
            this.CANT_COST = 0;
            this.PRECIO = 0;
            this.COSTO = 0;
            this.AFEC_COI = "";
            this.CVE_OBS = 0;
            this.REG_SERIE = 0;
            this.UNI_VENTA = "";
            this.E_LTPD = 0;
            this.EXIST_G = 0;
            this.EXISTENCIA = 0;
            this.TIPO_PROD = "";
            this.FACTOR_CON = 0;
            this.FECHAELAB = DateTime.Now;
            this.CTLPOL = null;
            this.CVE_FOLIO = "";
            this.SIGNO = 0;
            this.COSTEADO = "";
            this.COSTO_PROM_INI = 0;
            this.COSTO_PROM_FIN = 0;
            this.COSTO_PROM_GRAL = 0;
            this.DESDE_INVE = "";
            this.MOV_ENLAZADO = 0;

        }

        /// <summary>
        /// The constructor never sets Id, so it stays 0 until assigned.
        /// </summary>
        public int Id { get; set; }
        public String CVE_ART { get; set; }
        public int ALMACEN { get; set; }
        public int NUM_MOV { get; set; }
        public int CVE_CPTO { get; set; }
        public DateTime FECHA_DOCU { get; set; }
        public String TIPO_DOC { get; set; }
        public String REFER { get; set; }
        public String CLAVE_CLPV { get; set; }
        public String VEND { get; set; }
        public float CANT { get; set; }
        public float CANT_COST { get; set; }
        public float PRECIO { get; set; }
        public float COSTO { get; set; }
        public String AFEC_COI { get; set; }
        public int? CVE_OBS { get; set; }
        public int REG_SERIE { get; set; }
        public String UNI_VENTA { get; set; }
        public int E_LTPD { get; set; }
        public float EXIST_G { get; set; }
        public float EXISTENCIA { get; set; }
        public String TIPO_PROD { get; set; }
        public float FACTOR_CON { get; set; }
        public DateTime FECHAELAB { get; set; }
        public int? CTLPOL { get; set; }
        public String CVE_FOLIO { get; set; }
        public int SIGNO { get; set; }
        public String COSTEADO { get; set; }
        public float COSTO_PROM_INI { get; set; }
        public float COSTO_PROM_FIN { get; set; }
        public float COSTO_PROM_GRAL { get; set; }
        public String DESDE_INVE { get; set; }
        public int MOV_ENLAZADO { get; set; }
    }
}
