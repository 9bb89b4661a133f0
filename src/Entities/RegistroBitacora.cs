/*
 * Log-entry data holder whose constructor sets strings to empty, integer keys to zero and
 * FECHAHORA to the local time of construction.
 */
using System;

namespace Model.Entities
{
    public class RegistroBitacora
    {
		public RegistroBitacora() 
		{
			CVE_BITA = 0;
			CVE_CLIE = "";
			CVE_CAMPANIA = "";
			CVE_ACTIVIDAD = "";
			FECHAHORA = DateTime.Now;
			CVE_USUARIO = 0;
			OBSERVACIONES = "";
			STATUS = "";
			NOM_USUARIO = "";
			ClavePrincipal = "";
		}

        public int CVE_BITA { get; set; }
        public string CVE_CLIE { get; set; }
        public string CVE_CAMPANIA { get; set; }
        public string CVE_ACTIVIDAD { get; set; }
        public DateTime FECHAHORA { get; set; }
        public int CVE_USUARIO { get; set; }
        public string OBSERVACIONES { get; set; }
        public string STATUS { get; set; }
        public string NOM_USUARIO { get; set; }
        /// <summary>
        /// A public field, unlike the other members, which are auto-properties.
        /// </summary>
        public string ClavePrincipal;
    }
}
