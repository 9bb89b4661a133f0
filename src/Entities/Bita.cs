/*
 * Builds a log record for a folio and its total, stamped with the current time and the given
 * user's id and name, while every other field gets a fixed value in the constructor.
 */
using System;


namespace Model.Entities
{
    public class Bita
    {
        public Bita(int fol, float tot4, Usuario usuario)
        {
            CveBita = fol;
            CveClie = "";
            CveCampania = "_DMS_";
            CveActividad = "    3";
            FechaHora = DateTime.Now;
            CveUsuario = usuario.Id;
            // Example: fol 15 and tot4 120.5 give "No. [15] $ 120.5", with the total in default
            // float formatting.
            Observaciones = string.Format("No. [{0}] $ {1}", fol, tot4);
            Status = "F";
            NomUsuario = usuario.Name;
        }

        public int CveBita { get; set; }
        public string CveClie { get; set; }
        public string CveCampania { get; set; }
        public string CveActividad { get; set; }
        public DateTime FechaHora { get; set; }
        public int CveUsuario { get; set; }
        public string Observaciones { get; set; }
        public string Status { get; set; }
        public string NomUsuario { get; set; }
    }
}
