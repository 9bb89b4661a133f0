/*
 * Holds one CLIE customer row as settable properties: an identity and address block, contact and
 * classification columns, credit and sales figures, and a shipping address block whose columns end
 * in _ENVIO. Strings start empty through their initializers and the int and float columns start at
 * 0, so a newly built instance already has a value for every column except the two dates.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// Customer row of the SAE table CLIE, named by its columns. Text columns start empty; the
    /// dates ULT_PAGOF and FCH_ULTCOM stay DateTime.MinValue when unknown and are then saved as NULL.
    /// </summary>
    public class ClienteSae
    {
        public string CLAVE { get; set; } = "";
        public string STATUS { get; set; } = "";
        public string NOMBRE { get; set; } = "";
        public string RFC { get; set; } = "";
        public string CALLE { get; set; } = "";
        public string NUMINT { get; set; } = "";
        public string NUMEXT { get; set; } = "";
        /// <summary>
        /// Named CRUZAMIENTO and CRUZAMIENTO2 here, in the singular, where ClienteErp and this
        /// class's own shipping block use the plural CRUZAMIENTOS.
        /// </summary>
        public string CRUZAMIENTO { get; set; } = "";
        public string CRUZAMIENTO2 { get; set; } = "";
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
        public string IMPRIR { get; set; } = "";
        public string MAIL { get; set; } = "";
        public int NIVELSEC { get; set; }
        public string ENVIOSILEN { get; set; } = "";
        public string EMAILPRED { get; set; } = "";
        public string DIAREV { get; set; } = "";
        public string DIAPAGO { get; set; } = "";
        public string CON_CREDITO { get; set; } = "";
        public int DIASCRED { get; set; }
        /// <summary>
        /// Declared float here but int in ClienteErp, while DIASCRED is an int in both.
        /// </summary>
        public float LIMCRED { get; set; }
        public float SALDO { get; set; }
        public int LISTA_PREC { get; set; }
        /// <summary>
        /// CVE_BITA is a plain int here, starting at 0, where CUEN_DET declares its CVE_BITA
        /// nullable.
        /// </summary>
        public int CVE_BITA { get; set; }
        public string ULT_PAGOD { get; set; } = "";
        public float ULT_PAGOM { get; set; }
        /// <summary>
        /// Not nullable, so an unknown date is detected by comparing with DateTime.MinValue; a null
        /// check never applies.
        /// </summary>
        public DateTime ULT_PAGOF { get; set; }
        public float DESCUENTO { get; set; }
        public string ULT_VENTAD { get; set; } = "";
        public float ULT_COMPM { get; set; }
        /// <summary>
        /// Same rule as ULT_PAGOF: compare with DateTime.MinValue to detect an unset value.
        /// </summary>
        public DateTime FCH_ULTCOM { get; set; }
        public float VENTAS { get; set; }
        public string CVE_VEND { get; set; } = "";
        public int CVE_OBS { get; set; }
        public string TIPO_EMPRESA { get; set; } = "";
        public string MATRIZ { get; set; } = "";
        public string PROSPECTO { get; set; } = "";
        /// <summary>
        /// The shipping block repeats the main address columns and adds CVE_ZONA_ENVIO and
        /// REFERENCIA_ENVIO; each is a separate property, so nothing here copies the main address
        /// into it.
        /// </summary>
        public string CALLE_ENVIO { get; set; } = "";
        public string NUMINT_ENVIO { get; set; } = "";
        public string NUMEXT_ENVIO { get; set; } = "";
        public string CRUZAMIENTOS_ENVIO { get; set; } = "";
        public string CRUZAMIENTOS_ENVIO2 { get; set; } = "";
        public string COLONIA_ENVIO { get; set; } = "";
        public string LOCALIDAD_ENVIO { get; set; } = "";
        public string MUNICIPIO_ENVIO { get; set; } = "";
        public string ESTADO_ENVIO { get; set; } = "";
        public string PAIS_ENVIO { get; set; } = "";
        public string CODIGO_ENVIO { get; set; } = "";
        public string CVE_ZONA_ENVIO { get; set; } = "";
        public string REFERENCIA_ENVIO { get; set; } = "";
        public string CUENTA_CONTABLE { get; set; } = "";
        public string ADDENDAF { get; set; } = "";
        public string ADDENDAD { get; set; } = "";
        public string NAMESPACE { get; set; } = "";
        public string METODODEPAGO { get; set; } = "";
        public string NUMCTAPAGO { get; set; } = "";
    }
}
