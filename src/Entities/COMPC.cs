/*
 * Holds one purchase header row as settable properties, with a constructor that gives the starting
 * value of each column, so a new instance can be saved without setting every field. Columns the
 * constructor skips take the language defaults, so the amount and discount floats, CVE_OBS, FOLIO
 * and CTLPOL start at 0. The header owns its lines in Articulos, and TIP_DOC_ANT with DOC_ANT
 * point back to the previous document in the chain.
 */
using System;
using System.Collections.Generic;

namespace Model.Entities
{
    /// <summary>
    /// Purchase header row (SAE table COMPC). The constructor gives every column the value a new
    /// purchase is saved with, so FactoryCompraServices only fills in the document's own data.
    /// </summary>
    public class COMPC
    {
        public COMPC()
        {
            // "c" types the row as a purchase, and COMPD uses the same letter in TIP_DOC_ANT to
            // point back to one.
            TIP_DOC = "c";
            CVE_DOC = "";
            CVE_CLPV = "";
            STATUS = "E";
            SU_REFER = "";
            // Each of the date columns reads DateTime.Now separately, so they can differ by a few
            // ticks; set them from one value when they must match.
            FECHA_DOC = DateTime.Now;
            FECHA_REC = DateTime.Now;
            FECHA_PAG = DateTime.Now;
            // Starts null, which only this date column's nullable type allows.
            FECHA_CANCELA = null;
            OBS_COND = "";
            NUM_ALMA = 1;
            ACT_CXP = "S";
            ACT_COI = "N";
            ENLAZADO = "O";
            TIP_DOC_E = "O";
            NUM_MONED = 1;
            TIPCAMB = 1;
            NUM_PAGOS = 1;
            FECHAELAB = DateTime.Now;
            SERIE = "";
            ESCFD = "N";
            CONTADO = "N";
            BLOQ = "N";
            // A purchase is received against an order ("o"); DOC_ANT holds that order's folio.
            TIP_DOC_ANT = "o";
            DOC_ANT = "";
            // Both forward links start null rather than empty, unlike DOC_ANT, so a new purchase
            // carries no following document.
            TIP_DOC_SIG = null;
            DOC_SIG = null;
            ESTATUS = "";
            NOMBRE_PROV = "";
            // Starts as an empty list, so lines can be added without a null check unless a caller
            // replaces the list.
            Articulos = new List<PAR_COMPC>();
        }

        public string TIP_DOC { get; set; }
        public string CVE_DOC { get; set; }
        public string CVE_CLPV { get; set; }
        public string STATUS { get; set; }
        public string SU_REFER { get; set; }
        public DateTime FECHA_DOC { get; set; }
        public DateTime FECHA_REC { get; set; }
        public DateTime FECHA_PAG { get; set; }
        public DateTime? FECHA_CANCELA { get; set; }
        public float CAN_TOT { get; set; }
        public float IMP_TOT1 { get; set; }
        public float IMP_TOT2 { get; set; }
        public float IMP_TOT3 { get; set; }
        public float IMP_TOT4 { get; set; }
        public float DES_TOT { get; set; }
        public float DES_FIN { get; set; }
        public float TOT_IND { get; set; }
        public string OBS_COND { get; set; }
        public int CVE_OBS { get; set; }
        public int NUM_ALMA { get; set; }
        public string ACT_CXP { get; set; }
        public string ACT_COI { get; set; }
        public string ENLAZADO { get; set; }
        public string TIP_DOC_E { get; set; }
        public int NUM_MONED { get; set; }
        public float TIPCAMB { get; set; }
        public int? NUM_PAGOS { get; set; }
        public DateTime FECHAELAB { get; set; }
        public string SERIE { get; set; }
        public int FOLIO { get; set; }
        public int CTLPOL { get; set; }
        public string ESCFD { get; set; }
        public string CONTADO { get; set; }
        public string BLOQ { get; set; }
        public float DES_FIN_PORC { get; set; }
        public float DES_TOT_PORC { get; set; }
        public float IMPORTE { get; set; }
        public string TIP_DOC_ANT { get; set; }
        public string DOC_ANT { get; set; }
        public string TIP_DOC_SIG { get; set; }
        public string DOC_SIG { get; set; }

        /// <summary>
        /// Read-only listing columns (status label and supplier name) and the loaded lines.
        /// </summary>
        public string ESTATUS { get; set; }
        public string NOMBRE_PROV { get; set; }
        public List<PAR_COMPC> Articulos { get; set; }
    }
}
