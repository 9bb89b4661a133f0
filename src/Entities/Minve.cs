/*
 * Holds per-article report figures and derives totals, profits, margins and ratios from them on
 * every read. Nothing is cached, so set the stored inputs before reading the derived values. The
 * constructor leaves the Cto_ amounts, Vta_neta and Existencia at 0 and Descripcion null.
 */
using System;

namespace Model.Entities
{
    public class Minve
    {

        public Minve()
        {
            this.Clave = "";
            this.Cant = 0;
            this.Precio = 0;
            this.Costo = 0;
            this.Familia = "";
            this.Proveedor = "";
            this.Suc = "";
            this.Cant_ci = 0;
            this.Cant_falt = 0;
            this.Cant_md = 0;
            this.Ult_costo = 0;
            this.Costo_prom = 0;
            this.Linea = "";
          
        }
        public String Clave { get; set; }
        public float Cant { get; set; }
        public float Precio { get; set; }
        public float Costo { get; set; }
        public float Cto_vta { get; set; }
        public float Cto_md { get; set; }
        public float Cto_ci { get; set; }
        /// <summary>
        /// Sum of the four cost parts, e.g. Cto_vta 50, Cto_md 5, Cto_ci 3 and Cto_falt 2 give 60.
        /// </summary>
        public float Cto_total { get { return Cto_vta + Cto_md + Cto_ci + Cto_falt; } }
        public float Cto_falt { get; set; }
        public float Vta_neta { get; set; }
        public float Util_op { get { return Vta_neta - Cto_vta; } }
        /// <summary>
        /// A percentage, not a fraction: Vta_neta 100 and Cto_vta 50 give Util_op 50 and a margin
        /// of 50. Zero sales return 0 instead of the infinity or NaN a float division would give.
        /// </summary>
        public float Mg_op
        {
            get
            {
                if (this.Vta_neta == 0) return 0;
                return ((this.Util_op / this.Vta_neta) * 100);
            }
        }
        /// <summary>
        /// Returns 0 whenever Cto_total is 0, even if there were sales. Otherwise it is sales minus
        /// all cost, e.g. 100 - 60 = 40, which makes Mg_neto 40.
        /// </summary>
        public float Util_neta { 
            get {
                if (this.Cto_total == 0) return 0;
                return Vta_neta - Cto_total; 
            } 
        }
        public float Mg_neto
        {
            get
            {
                if (this.Vta_neta == 0) return 0;
                float mg = ((this.Util_neta / this.Vta_neta) * 100);
                return mg;
            }
        }
        public String Familia { get; set; }
        public String Proveedor { get; set; }
        public String Linea { get; set; }
        public String Suc { get; set; }
        public float Existencia { get; set; }
        /// <summary>
        /// Existencia divided by Cant, e.g. 20 / 10 = 2; if either is 0 the result is 0.
        /// </summary>
        public float Rotacion {
            get
            {
                float z = 0;
                try
                {
                    if (this.Existencia != 0 && this.Cant != 0)
                        z = this.Existencia / this.Cant;
                }
                catch (Exception ex) {
                    Console.WriteLine(string.Format("Ex: {0}", ex));
                }
                return z;
            }
        }
        public float Cant_ci { get; set; }
        public float Cant_falt { get; set; }
        public float Cant_md { get; set; }
        public float Ult_costo { get; set; }
        public float Costo_prom { get; set; }
        //Adicional cuando se use a en el reporte adicional de utilidad
        public String Descripcion { get; set; }
        /// <summary>
        /// A fraction, unlike the margins: Cto_md 5 on Vta_neta 100 gives 0.05, not 5.
        /// </summary>
        public float Merma {
            get
            {
                float meremaCalc = 0;
                if (Cto_md != 0 && Vta_neta != 0)
                {
                    meremaCalc = Cto_md / Vta_neta;
                }
                return meremaCalc;
            }
        }
        public float PorcentajeFaltante
        {
            get
            {
                float porcFaltanteCalc = 0;
                if (Cto_falt != 0 && Vta_neta != 0)
                {
                    porcFaltanteCalc = Cto_falt / Vta_neta;
                }
                return porcFaltanteCalc;
            }
        }
        /// <summary>
        /// Adds two fractions, e.g. 0.05 + 0.02 = 0.07; it is 0 when sales are 0.
        /// </summary>
        public float SumaMermaPorcentaje {
            get { return Merma + PorcentajeFaltante; }
        }

    }
}
