/*
 * Holds one product row for the INVE to INVEERP backup as settable properties named after the
 * columns; CVE_PROV and CVE_PROVCAT keep the column spelling. Strings have no initializer and stay
 * null until set, numbers start at 0, and the four DateTime properties start at MinValue.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// One INVE row as the backup copies it into INVEERP. DateTime.MinValue marks a missing date.
    /// </summary>
    public class RespaldoProducto
    {
        public string CveArt { get; set; }
        public string Descr { get; set; }
        public string LinProd { get; set; }
        public string ConSerie { get; set; }
        public string UniMed { get; set; }
        public float UniEmp { get; set; }
        public string CtrlAlm { get; set; }
        public int TiemSurt { get; set; }
        public float StockMin { get; set; }
        public float StockMax { get; set; }
        public string TipCosteo { get; set; }
        public int NumMon { get; set; }
        public DateTime FchUltCom { get; set; }
        public float ComXRec { get; set; }
        public DateTime FchUltVta { get; set; }
        public float PendSurtir { get; set; }
        public float Exist { get; set; }
        public float CostoProm { get; set; }
        public float UltCosto { get; set; }
        public int CveObs { get; set; }
        public string TipoEle { get; set; }
        public string UniAlt { get; set; }
        public float FacConv { get; set; }
        public float Apart { get; set; }
        public string ConLote { get; set; }
        public string ConPedimento { get; set; }
        public float Peso { get; set; }
        public float Volumen { get; set; }
        /// <summary>
        /// CveEsqImpu is an int, while PreciosYControl.Esquema holds the same scheme number as a
        /// float.
        /// </summary>
        public int CveEsqImpu { get; set; }
        public int CveBita { get; set; }
        public float VtasAnlC { get; set; }
        public float VtasAnlM { get; set; }
        public float CompAnlC { get; set; }
        public float CompAnlM { get; set; }
        public string Prefijo { get; set; }
        public string Talla { get; set; }
        public string Color { get; set; }
        public string CuentCont { get; set; }
        public string CveImagen { get; set; }
        public string BlkCstExt { get; set; }
        public string Status { get; set; }
        public string ManIeps { get; set; }
        /// <summary>
        /// AplManImp is an int, unlike Inve.APL_MAN_IMP, which is a string, so moving values
        /// between the two types needs a conversion.
        /// </summary>
        public int AplManImp { get; set; }
        /// <summary>
        /// CuotaIeps is a float, whereas Inve.CUOTA_IEPS is text.
        /// </summary>
        public float CuotaIeps { get; set; }
        public string AplManIeps { get; set; }
        public string Uuid { get; set; }
        /// <summary>
        /// VersionSinc cannot be null, unlike MULT.VERSION_SINC.
        /// </summary>
        public DateTime VersionSinc { get; set; }
        public DateTime VersionSincFechaImg { get; set; }
        public string CveProdServ { get; set; }
        public string CveUnidad { get; set; }
        public string CVE_PROV { get; set; }
        public string CVE_PROVCAT { get; set; }
    }
}
