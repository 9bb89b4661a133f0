/*
 * Holds one delivery note row in memory with the same members and types as FACTC; FECHA_CANCELA
 * and VERSION_SINC are its only nullable dates, so the rest read DateTime.MinValue when
 * unassigned.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// A row of the SAE delivery note table (FACTR). ESTATUS is not a column: the listings compute it.
    /// </summary>
    public class FACTR
    {
        public string TIP_DOC { get; set; }
        public string CVE_DOC { get; set; }
        public string CVE_CLPV { get; set; }
        public string STATUS { get; set; }
        /// <summary>
        /// An int here; FACTF keeps DAT_MOSTR as a string, so values pass between them only through
        /// a conversion.
        /// </summary>
        public int DAT_MOSTR { get; set; }
        public string CVE_VEND { get; set; }
        public string CVE_PEDI { get; set; }
        public DateTime FECHA_DOC { get; set; }
        public DateTime FECHA_ENT { get; set; }
        public DateTime FECHA_VEN { get; set; }
        public DateTime? FECHA_CANCELA { get; set; }
        /// <summary>
        /// Floats here: 16777217 is the first whole number a float cannot hold, so a quantity of
        /// that size is stored as 16777216.
        /// </summary>
        public float CAN_TOT { get; set; }
        public float IMP_TOT1 { get; set; }
        public float IMP_TOT2 { get; set; }
        public float IMP_TOT3 { get; set; }
        public float IMP_TOT4 { get; set; }
        public float DES_TOT { get; set; }
        public float DES_FIN { get; set; }
        public float COM_TOT { get; set; }
        public string CONDICION { get; set; }
        public int CVE_OBS { get; set; }
        public int NUM_ALMA { get; set; }
        public string ACT_CXC { get; set; }
        public string ACT_COI { get; set; }
        public string ENLAZADO { get; set; }
        public string TIP_DOC_E { get; set; }
        public int NUM_MONED { get; set; }
        public float TIPCAMB { get; set; }
        public int NUM_PAGOS { get; set; }
        public DateTime FECHAELAB { get; set; }
        public float PRIMERPAGO { get; set; }
        public string RFC { get; set; }
        public int CTLPOL { get; set; }
        public string ESCFD { get; set; }
        public int AUTORIZA { get; set; }
        public string SERIE { get; set; }
        /// <summary>
        /// An unassigned FOLIO reads 0, the int default, the same as a stored zero.
        /// </summary>
        public int FOLIO { get; set; }
        public string AUTOANIO { get; set; }
        public int DAT_ENVIO { get; set; }
        public string CONTADO { get; set; }
        public int CVE_BITA { get; set; }
        public string BLOQ { get; set; }
        public string FORMAENVIO { get; set; }
        public float DES_FIN_PORC { get; set; }
        public float DES_TOT_PORC { get; set; }
        public float IMPORTE { get; set; }
        public float COM_TOT_PORC { get; set; }
        public string METODODEPAGO { get; set; }
        public string NUMCTAPAGO { get; set; }
        public string TIP_DOC_ANT { get; set; }
        public string DOC_ANT { get; set; }
        public string TIP_DOC_SIG { get; set; }
        public string DOC_SIG { get; set; }
        public string UUID { get; set; }
        /// <summary>
        /// Null when unset, unlike FECHAELAB and the non-nullable FECHA_ dates above.
        /// </summary>
        public DateTime? VERSION_SINC { get; set; }
        public string FORMADEPAGOSAT { get; set; }
        public string USO_CFDI { get; set; }
        /// <summary>
        /// Separate from STATUS; assigning either leaves the other untouched.
        /// </summary>
        public string ESTATUS { get; set; }
    }
}
