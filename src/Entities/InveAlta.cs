/*
 * Holds one new-article request as plain get/set properties; the constructor is its only logic.
 * Text fields start empty and dates start set, and numbers keep the language default of 0.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// A new-article request row of inve_altas. Every column goes to the insert as a parameter and
    /// a null value fails it, so text starts empty and both dates start at the creation time.
    /// </summary>
    public class InveAlta
    {
        public InveAlta()
        {
            // Chained assignment runs right to left, so every property listed gets the same empty
            // string. A new string property must be added to one of these chains, or it will start
            // null.
            loginname = CLV_ART = DESCR = TIPO_ELE = LIN_PROD = CTRL_ALM = UNI_ALT = UNI_MED = "";
            CVE_PRODSERV = TIP_COSTEO = CVEESQIMP = PROVEEDOR1 = PROVEEDOR2 = "";
            OBS_INV = BSECAPTIF = CAMPOSTRU1 = CAMPOSTRU2 = CAMPOSTRU3 = X_OBSER = "";
            comprador = jefeDepartamento = "";
            // DateTime.Now is read once, so both dates hold the same local time, not UTC.
            FCH_ULTCOM = FCH_ULTVTA = DateTime.Now;
        }

        /// <summary>
        /// Numeric properties are not set in the constructor and start at 0.
        /// </summary>
        public int CLV_ALTA { get; set; }
        public string loginname { get; set; }
        public string CLV_ART { get; set; }
        public string DESCR { get; set; }
        public string TIPO_ELE { get; set; }
        public string LIN_PROD { get; set; }
        public int TIEM_SURT { get; set; }
        public string CTRL_ALM { get; set; }
        public float PESO { get; set; }
        public float VOLUMEN { get; set; }
        public string UNI_ALT { get; set; }
        public string UNI_MED { get; set; }
        public float FAC_CONV { get; set; }
        public float UNI_EMP { get; set; }
        public string CVE_PRODSERV { get; set; }
        public string TIP_COSTEO { get; set; }
        public float PRECIO1 { get; set; }
        public float PRECIO2 { get; set; }
        public float PRECIO3 { get; set; }
        public float PRECIO4 { get; set; }
        public float PRECIO5 { get; set; }
        public float EXIST { get; set; }
        public float STOCK_MIN { get; set; }
        public float STOCK_MAX { get; set; }
        public float APART { get; set; }
        public string CVEESQIMP { get; set; }
        /// <summary>
        /// PreciosYControl.Categoria states that the registration record stores the supplier
        /// category key here, not a second supplier.
        /// </summary>
        public string PROVEEDOR1 { get; set; }
        public string PROVEEDOR2 { get; set; }
        public float IMPUESTO1 { get; set; }
        public float IMPUESTO2 { get; set; }
        /// <summary>
        /// Unlike Inve, where these dates are text, here they are DateTime values and can never be
        /// null.
        /// </summary>
        public DateTime FCH_ULTCOM { get; set; }
        public float COMP_X_REC { get; set; }
        public DateTime FCH_ULTVTA { get; set; }
        public float PEND_SURT { get; set; }
        public float COSTO_PROM { get; set; }
        public float ULT_COSTO { get; set; }
        public float VTAS_ANL_C { get; set; }
        public float VTAS_ANL_M { get; set; }
        public string OBS_INV { get; set; }
        public string BSECAPTIF { get; set; }
        public float DB8INVFIS { get; set; }
        public string CAMPOSTRU1 { get; set; }
        public string CAMPOSTRU2 { get; set; }
        public string CAMPOSTRU3 { get; set; }
        public int CAMPOINTU { get; set; }
        public float CAMPODBL4 { get; set; }
        public float CAMPODBL8 { get; set; }
        public float COMPSANLC { get; set; }
        public float COMPSANLM { get; set; }
        public string X_OBSER { get; set; }
        public string comprador { get; set; }
        public string jefeDepartamento { get; set; }
    }
}
