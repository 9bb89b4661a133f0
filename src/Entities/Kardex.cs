/*
 * Holds one inventory movement as a flat record and builds it from a PosVsSae line. The
 * constructor fills each string with an empty string and both dates with the current time. getFrom
 * then overwrites every field from the line and from counters the caller supplies, turning the
 * numeric counters into strings.
 */
using System;

namespace Model.Entities
{
    public class Kardex
    {

        public Kardex()
        {
            this.Clave = "";
            this.Almacen = "";
            this.NumeroMovimiento = "";
            this.Fecha = DateTime.Now;
            this.Folio = "";
            this.ClaveClpv = "";
            this.Vend = "";
            this.Cant = 0;
            this.PrecioUnitario = 0;
            this.CostoUnidad = 0;
            this.CV_OMINVE = "";
            this.UnidadMedida = "";
            this.Existencia = 0;
            this.FechaElaboracion = DateTime.Now;
            this.ClaveFolio = "";

        }

        public String Clave { get; set; }
        public String Almacen { get; set; }
        public String NumeroMovimiento { get; set; }
        public DateTime Fecha { get; set; }
        public String Folio { get; set; }
        public String ClaveClpv { get; set; }
        public String Vend { get; set; }
        public float Cant { get; set; }
        public float PrecioUnitario { get; set; }
        public float CostoUnidad { get; set; }
        public String CV_OMINVE { get; set; }
        public String UnidadMedida { get; set; }
        public float Existencia { get; set; }
        public DateTime FechaElaboracion { get; set; }
        public String ClaveFolio { get; set; }

        /// <summary>
        /// The caller owns the movement number, folio and folio counter, and nothing here
        /// increments them, so equal arguments give records with equal NumeroMovimiento, Folio and
        /// ClaveFolio. Almacen is 1 when omitted.
        /// </summary>
        public static Kardex getFrom(PosVsSae pos, int ultimoMovimientoKardex, int folio, int ultimoFolioKardex, int currentAlmacen = 1)
        {
            var v = new Kardex();
            v.Clave = pos.BarCode;
            v.Almacen = currentAlmacen.ToString();
            v.NumeroMovimiento = ultimoMovimientoKardex.ToString();
            v.Fecha = System.DateTime.Now;
            v.Folio = folio.ToString();
            v.ClaveClpv = "MOSTR";
            v.Vend = "1";
            v.Cant = pos.Unit;
            v.PrecioUnitario = pos.DiscountPrice;
            v.CostoUnidad = pos.costo_prom;
            v.CV_OMINVE = "0";
            v.UnidadMedida = pos.Inve != null && pos.Inve.UNI_MED != null ? pos.Inve.UNI_MED : "pz";
            // Stock left after the movement: with Inve.EXIST 10 and Unit 3 this gives 7. With no
            // Inve it starts from 0, so the same line gives -3.
            v.Existencia = (pos.Inve != null ? pos.Inve.EXIST : 0) - v.Cant;
            v.FechaElaboracion = System.DateTime.Now;
            v.ClaveFolio = "" + ultimoFolioKardex;

            return v;
        }


    }
}
