/*
 * Builds an InveCP price-change record by copying a ProductoCambioPrecio field by field and adding
 * the folio and user name.
 */
using Model.Entities;

namespace Model.Concrete
{
   public class FactoryInveCP
    {
        /// <summary>
        /// The arguments come as folio then user name, the reverse of
        /// FactoryInveAlta.createInstance. producto must be non-null, or a NullReferenceException
        /// is thrown.
        /// </summary>
        public static InveCP createInstance(int folioCP, string username, ProductoCambioPrecio producto)
        {
            InveCP invCP = new InveCP();
            invCP.CLV_CP = folioCP;
            invCP.loginname = username;
            invCP.clv_Art = producto.Clave;
            invCP.descr = producto.Descripcion;
            invCP.uni_emp = producto.UnidadEmpaque;
            invCP.prec_lista = producto.PrecioLista;

            invCP.desc1 = producto.Desc1;
            invCP.desc2 = producto.Desc2;
            invCP.desc3 = producto.Desc3;
            invCP.desc4 = producto.Desc4;
            // Costs, taxes, margins and prices are copied as supplied and none is recalculated, so
            // the record mirrors whatever the caller computed.
            invCP.cneto_simp = producto.CNetoSimp;

            invCP.iva = producto.Iva;
            invCP.ieps = producto.Ieps;
            invCP.cneto_cimp = producto.CNetoCImp;
            invCP.mgn_real = producto.MargenReal;
            invCP.mgn_teo = producto.MargenTeorico;

            invCP.diferencia = producto.Diferencia;
            invCP.precio1 = producto.Precio1;
            invCP.precio3 = producto.Precio3;
            invCP.nuevo_p1 = producto.NuevoPrecio1;
            invCP.nuevo_p3 = producto.NuevoPrecio3;

            invCP.lin_prod = producto.LineaProduccion;
            invCP.uni_med = producto.UnidadMedida;
            invCP.uni_alt = producto.unidadAlta;
            // The tax scheme key is stored as its ToString text, and proveedor2 takes the supplier
            // category key.
            invCP.cveesqimp = producto.ClaveEsquemaImpu.ToString();
            invCP.proveedor1 = producto.ClvProv;
            invCP.proveedor2 = producto.ClvCatProv;
            invCP.CVE_PRODSERV = producto.CVE_PRODSERV;
            invCP.Comprador = producto.Comprador;
            invCP.JefeDepartamento = producto.JefeDepartamento;

            return invCP;
        }
    }
}
