using System;


namespace Model.Entities
{
    /// <summary>
    /// Esta clase no es entidad en Sae ni en B1 es solo para hacer funcionar la clase
    /// ReportesGenericos
    /// </summary>
    public class CodigoPrecio
    {
        /// <summary>
        /// The defaults mean that a new instance has an empty CVE_ART instead of null, and a PRECIO
        /// of 0.
        /// </summary>
        public CodigoPrecio()
        {
            CVE_ART = "";
            PRECIO = 0;
        }

        public String CVE_ART
        {
            set;
            get;
        }

        public float PRECIO
        {
            set;
            get;
        }
    }
}
