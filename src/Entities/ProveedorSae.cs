/*
 * Maps one PROV supplier row as settable properties. ProveedorErp inherits it unchanged, so both
 * catalogues share this exact property set. Property initializers run for every instance, so a new
 * supplier has empty text in every text column and 0 in every int and float column. ULT_PAGOF,
 * ULT_COMPF and VERSION_SINC start at DateTime.MinValue.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// Supplier row of the SAE table PROV, named by its columns. Text columns start empty; the
    /// dates stay DateTime.MinValue when unknown and are then saved as NULL.
    /// </summary>
    public class ProveedorSae
    {
        public string CLAVE { get; set; } = "";
        public string STATUS { get; set; } = "";
        public string NOMBRE { get; set; } = "";
        public string RFC { get; set; } = "";
        public string CALLE { get; set; } = "";
        public string NUMINT { get; set; } = "";
        public string NUMEXT { get; set; } = "";
        public string CRUZAMIENTOS { get; set; } = "";
        public string CRUZAMIENTOS2 { get; set; } = "";
        public string COLONIA { get; set; } = "";
        public string CODIGO { get; set; } = "";
        public string LOCALIDAD { get; set; } = "";
        public string MUNICIPIO { get; set; } = "";
        public string ESTADO { get; set; } = "";
        public string PAIS { get; set; } = "";
        public string NACIONALIDAD { get; set; } = "";
        public string REFERDIR { get; set; } = "";
        public string TELEFONO { get; set; } = "";
        public string CLASIFIC { get; set; } = "";
        public string FAX { get; set; } = "";
        public string PAG_WEB { get; set; } = "";
        public string CURP { get; set; } = "";
        public string CVE_ZONA { get; set; } = "";
        public string CON_CREDITO { get; set; } = "";
        /// <summary>
        /// DIASCRED is an int, matching Proveedor.DiasCred, while LIMCRED and SALDO are floats that
        /// default to 0.
        /// </summary>
        public int DIASCRED { get; set; }
        public float LIMCRED { get; set; }
        public float SALDO { get; set; }
        public string ULT_PAGOD { get; set; } = "";
        public float ULT_PAGOM { get; set; }
        /// <summary>
        /// ULT_PAGOF sits between the text ULT_PAGOD and the float ULT_PAGOM. The same text, float
        /// and date pattern repeats for the ULT_COMP columns.
        /// </summary>
        public DateTime ULT_PAGOF { get; set; }
        public string ULT_COMPD { get; set; } = "";
        public float ULT_COMPM { get; set; }
        public DateTime ULT_COMPF { get; set; }
        public float VENTAS { get; set; }
        public float DESCUENTO { get; set; }
        /// <summary>
        /// TIP_TERCERO, TIP_OPERA and CVE_OBS are int columns that start at 0 until assigned.
        /// </summary>
        public int TIP_TERCERO { get; set; }
        public int TIP_OPERA { get; set; }
        public int CVE_OBS { get; set; }
        public string CUENTA_CONTABLE { get; set; } = "";
        public string FORMA_PAGO { get; set; } = "";
        public string BENEFICIARIO { get; set; } = "";
        public string TITULAR_CUENTA { get; set; } = "";
        public string BANCO { get; set; } = "";
        public string SUCURSAL_BANCO { get; set; } = "";
        public string CUENTA_BANCO { get; set; } = "";
        public string CLABE { get; set; } = "";
        public string DESC_OTROS { get; set; } = "";
        public string IMPRIR { get; set; } = "";
        public string MAIL { get; set; } = "";
        public int NIVELSEC { get; set; }
        public string ENVIOSILEN { get; set; } = "";
        public string EMAILPRED { get; set; } = "";
        public int CVE_BITA { get; set; }
        public int LISTA_PREC { get; set; }
        public string UUID { get; set; } = "";
        /// <summary>
        /// VERSION_SINC is a plain DateTime here, whereas MULT.VERSION_SINC is nullable, so only
        /// MULT can hold a true null.
        /// </summary>
        public DateTime VERSION_SINC { get; set; }
    }
}
