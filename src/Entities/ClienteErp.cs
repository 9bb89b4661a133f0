/*
 * Holds one customer record of the ERP catalogue as settable properties. Initializers give each
 * text column an empty string and fecha_alta the moment of construction, and the numeric columns
 * start at 0. The columns form a main identity and address block, two billing blocks suffixed
 * _fact1 and _fact2 with the same column set, then classification, credit and head-office columns.
 */
using System;

namespace Model.Entities
{
    /// <summary>
    /// Customer of the ERP catalogue (CATALOGO_CLIENTES), named by its columns. Text columns start
    /// empty so an insert sends no nulls.
    /// </summary>
    public class ClienteErp
    {
        /// <summary>
        /// TIPO_EMPRESA of a head office; such a customer is saved as its own MATRIZ.
        /// </summary>
        public const string TIPO_MATRIZ = "M";

        public string CLAVE { get; set; } = "";
        public string STATUS { get; set; } = "";
        public string NOMBRE { get; set; } = "";
        public string apellido_p { get; set; } = "";
        public string apellido_m { get; set; } = "";
        public string razon_social { get; set; } = "";
        public string contacto { get; set; } = "";
        public string RFC { get; set; } = "";
        public string CURP { get; set; } = "";
        public string TIPO_PERSONA { get; set; } = "";
        public string CALLE { get; set; } = "";
        public string NUMINT { get; set; } = "";
        public string NUMEXT { get; set; } = "";
        /// <summary>
        /// CRUZAMIENTOS and CRUZAMIENTOS2 are plural here, while ClienteSae names its columns
        /// CRUZAMIENTO and CRUZAMIENTO2.
        /// </summary>
        public string CRUZAMIENTOS { get; set; } = "";
        public string CRUZAMIENTOS2 { get; set; } = "";
        public string COLONIA { get; set; } = "";
        public string LOCALIDAD { get; set; } = "";
        public string MUNICIPIO { get; set; } = "";
        public string ESTADO { get; set; } = "";
        public string PAIS { get; set; } = "";
        public string CODIGO { get; set; } = "";
        /// <summary>
        /// There are four separate phone columns here, where ClienteSae has the single TELEFONO.
        /// </summary>
        public string telefono_cel { get; set; } = "";
        public string telefono_casa { get; set; } = "";
        public string telefono_trabajo { get; set; } = "";
        public string telefono_contacto { get; set; } = "";
        public string EMAILPRED { get; set; } = "";
        public string MAIL { get; set; } = "";
        /// <summary>
        /// First billing block; each of its columns is repeated in the _fact2 block below, which
        /// starts empty the same way.
        /// </summary>
        public string tipo_persona_fact1 { get; set; } = "";
        public string clave_fact1 { get; set; } = "";
        public string rfc_fact1 { get; set; } = "";
        public string nombre_fact1 { get; set; } = "";
        public string apellido_p_fact1 { get; set; } = "";
        public string apellido_m_fact1 { get; set; } = "";
        public string razon_social_fact1 { get; set; } = "";
        public string calle_fact1 { get; set; } = "";
        public string numint_fact1 { get; set; } = "";
        public string numext_fact1 { get; set; } = "";
        public string colonia_fact1 { get; set; } = "";
        public string localidad_fact1 { get; set; } = "";
        public string municipio_fact1 { get; set; } = "";
        public string pais_fact1 { get; set; } = "";
        public string estado_fact1 { get; set; } = "";
        public string codigo_fact1 { get; set; } = "";
        public string mail_fact1 { get; set; } = "";
        public string tipo_persona_fact2 { get; set; } = "";
        public string clave_fact2 { get; set; } = "";
        public string rfc_fact2 { get; set; } = "";
        public string nombre_fact2 { get; set; } = "";
        public string apellido_p_fact2 { get; set; } = "";
        public string apellido_m_fact2 { get; set; } = "";
        public string razon_social_fact2 { get; set; } = "";
        public string calle_fact2 { get; set; } = "";
        public string numint_fact2 { get; set; } = "";
        public string numext_fact2 { get; set; } = "";
        public string colonia_fact2 { get; set; } = "";
        public string localidad_fact2 { get; set; } = "";
        public string municipio_fact2 { get; set; } = "";
        public string pais_fact2 { get; set; } = "";
        public string estado_fact2 { get; set; } = "";
        public string codigo_fact2 { get; set; } = "";
        public string mail_fact2 { get; set; } = "";
        public string CVE_ZONA { get; set; } = "";
        public string CLASIFIC { get; set; } = "";
        public string NACIONALIDAD { get; set; } = "";
        public string CUENTA_CONTABLE { get; set; } = "";
        /// <summary>
        /// Set to DateTime.Now when the object is built, so an instance created long before it is
        /// saved keeps that earlier time.
        /// </summary>
        public DateTime fecha_alta { get; set; } = DateTime.Now;
        public string origen_fuente { get; set; } = "";
        public string ife { get; set; } = "";
        public string sexo { get; set; } = "";
        public string tipo_actividad { get; set; } = "";
        public string IMPRIR { get; set; } = "";
        /// <summary>
        /// NIVELSEC, CVE_OBS, LIMCRED and DIASCRED are ints and SALDO, ULT_PAGOM, ULT_COMPM and
        /// VENTAS are floats, all starting at 0 since they have no initializer.
        /// </summary>
        public int NIVELSEC { get; set; }
        public string ENVIOSILEN { get; set; } = "";
        public float SALDO { get; set; }
        public float ULT_PAGOM { get; set; }
        public float ULT_COMPM { get; set; }
        public float VENTAS { get; set; }
        public int CVE_OBS { get; set; }
        /// <summary>
        /// Starts empty, so a new customer is not a head office until this is set to TIPO_MATRIZ.
        /// </summary>
        public string TIPO_EMPRESA { get; set; } = "";
        /// <summary>
        /// For a head office this holds the customer's own CLAVE; it starts empty, and nothing in
        /// this class copies CLAVE into it.
        /// </summary>
        public string MATRIZ { get; set; } = "";
        public string PROSPECTO { get; set; } = "";
        public string credito_autorizado { get; set; } = "";
        public string CON_CREDITO { get; set; } = "";
        /// <summary>
        /// LIMCRED is an int here, but ClienteSae declares LIMCRED as a float, so the same column
        /// has different numeric types in the two classes.
        /// </summary>
        public int LIMCRED { get; set; }
        public int DIASCRED { get; set; }
        public string FACTURA_DEFAULT { get; set; } = "";
        public string TIPO_CLIENTE { get; set; } = "";
    }
}
