/*
 * Carries every header column of a delivery note as a settable property: text codes, int keys,
 * four DateTime dates, and float totals and rates. It holds no logic, so callers set each value
 * before the write.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// Header of a delivery note as SqlRemisionRepository writes it to FACTR. CveDoc is the unpadded folio.
    /// </summary>
    public class RemisionHeader
    {
        /// <summary>
        /// No string property has an initializer, so any text column left unset stays null.
        /// </summary>
        public string TipoDoc { get; set; }
        public string CveDoc { get; set; }
        public string CvClpv { get; set; }
        public string Status { get; set; }
        public int DatMostr { get; set; }
        public string CveVend { get; set; }
        public string CvePedi { get; set; }
        /// <summary>
        /// FechaDoc, FechaEnt, FechaVen and FechaElab default to DateTime.MinValue when not
        /// assigned.
        /// </summary>
        public DateTime FechaDoc { get; set; }
        public DateTime FechaEnt { get; set; }
        public DateTime FechaVen { get; set; }
        public float CanTotal { get; set; }
        /// <summary>
        /// ImpTot1 to ImpTot4 are four separate tax totals, and nothing here adds them into
        /// Importe.
        /// </summary>
        public float ImpTot1 { get; set; }
        public float ImpTot2 { get; set; }
        public float ImpTot3 { get; set; }
        public float ImpTot4 { get; set; }
        public float DesTot { get; set; }
        public float DesFin { get; set; }
        public float ComTot { get; set; }
        public string Condicion { get; set; }
        public int CveObs { get; set; }
        public int NumAlma { get; set; }
        public string ActCxc { get; set; }
        public string ActCoi { get; set; }
        public string Enlazado { get; set; }
        public string TipDocE { get; set; }
        public int NumMoneda { get; set; }
        public float TipCamb { get; set; }
        public int NumPagos { get; set; }
        public DateTime FechaElab { get; set; }
        public float PrimerPago { get; set; }
        public string Rfc { get; set; }
        public int CtlPol { get; set; }
        public string Escfd { get; set; }
        public int Autoriza { get; set; }
        public string Serie { get; set; }
        public string AutoAnio { get; set; }
        public int DatEnvio { get; set; }
        public string Contado { get; set; }
        public int CveBita { get; set; }
        public string Bloq { get; set; }
        public string FormaEnvio { get; set; }
        /// <summary>
        /// The Porc properties are independent of DesFin, DesTot and ComTot, and no code here
        /// derives one from the other.
        /// </summary>
        public float DesFinPorc { get; set; }
        public float DesTotPorc { get; set; }
        public float Importe { get; set; }
        public float ComTotPorc { get; set; }
        public string MetodoPago { get; set; }
        public string NumCtaPago { get; set; }
    }
}
