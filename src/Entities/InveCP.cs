/*
 * Collects one inve_cp price-change row as settable properties that callers read and write one
 * field at a time. The constructor gives every string property an empty value and sets FEC_CP to
 * the local time. Float and int properties such as CLV_CP, the prices, the discounts and insertado
 * keep their default 0 until assigned.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// A price-change row of inve_cp. Every column goes to the insert as a parameter and a null
    /// value fails it, so text starts empty and FEC_CP starts at the creation time.
    /// </summary>
    public class InveCP
    {
        public InveCP()
        {
            // The chained assignment sets all seven properties to the same empty string. The next
            // two lines do the same for the remaining ten string properties.
            loginname = clv_Art = descr = lin_prod = uni_med = uni_alt = cveesqimp = "";
            proveedor1 = proveedor2 = CVE_PRODSERV = Comprador = JefeDepartamento = "";
            GENERICA = ESPECIFICA = MARCA = TAMAÑO = CATEGORIA = "";
            // DateTime.Now is local time, so a row whose FEC_CP is never changed carries the
            // moment the object was built, not a later one.
            FEC_CP = DateTime.Now;
        }

        public int CLV_CP { get; set; }
        public DateTime FEC_CP { get; set; }
        public string loginname { get; set; }
        public string clv_Art { get; set; }
        public string descr { get; set; }
        public float uni_emp { get; set; }
        public float prec_lista { get; set; }
        public float desc1 { get; set; }
        public float desc2 { get; set; }
        public float desc3 { get; set; }
        public float desc4 { get; set; }
        public float cneto_simp { get; set; }
        public float iva { get; set; }
        public float ieps { get; set; }
        public float cneto_cimp { get; set; }
        public float mgn_teo { get; set; }
        public float mgn_real { get; set; }
        public float diferencia { get; set; }
        public float precio1 { get; set; }
        public float precio3 { get; set; }
        public float nuevo_p1 { get; set; }
        public float nuevo_p3 { get; set; }
        public string proveedor1 { get; set; }
        public string proveedor2 { get; set; }
        public string lin_prod { get; set; }
        public string GENERICA { get; set; }
        public string ESPECIFICA { get; set; }
        public string MARCA { get; set; }
        public string TAMAÑO { get; set; }
        public string CATEGORIA { get; set; }
        /// <summary>
        /// insertado starts at 0, like every other numeric property of this class.
        /// </summary>
        public int insertado { get; set; }
        public string uni_med { get; set; }
        public string uni_alt { get; set; }
        public string cveesqimp { get; set; }
        public string CVE_PRODSERV { get; set; }
        public string Comprador { get; set; }
        public string JefeDepartamento { get; set; }
    }
}
