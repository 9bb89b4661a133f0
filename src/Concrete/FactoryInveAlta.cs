/*
 * Builds an InveAlta record from a Producto, together with the caller's user name and folio. It
 * copies fields from the product's general data, its prices-and-control data and its additional
 * data. All three sections must be non-null, or a NullReferenceException is thrown.
 */
using Model.Entities;

namespace Model.Concrete
{
    public class FactoryInveAlta
    {
        public static InveAlta createInstance(string username,int folio, Producto prod)
        {
            // The type value is cast to char and formatted as that single character. For example,
            // a value of 80 gives TIPO_ELE 'P', not the digits '80'.
            string tipo = string.Format("{0}", (char)prod.DatosGenerales.Tipo);
            InveAlta invAlta = new InveAlta();

            invAlta.loginname = username;
            invAlta.CLV_ALTA = folio;
            invAlta.CLV_ART = prod.DatosGenerales.Clave;
            invAlta.DESCR = prod.DatosGenerales.Descripcion;
            invAlta.TIPO_ELE = tipo;
            invAlta.LIN_PROD = prod.DatosGenerales.Linea;
            invAlta.TIEM_SURT = prod.DatosGenerales.TiempoSurtido;
            invAlta.CTRL_ALM = prod.DatosGenerales.ControlAlmacen;
            invAlta.PESO = prod.DatosGenerales.Peso;
            invAlta.VOLUMEN = prod.DatosGenerales.Volumen;

            invAlta.UNI_ALT = prod.DatosGenerales.UnidadSalida;
            invAlta.UNI_MED = prod.DatosGenerales.UnidadEntrada;
            invAlta.FAC_CONV = prod.DatosGenerales.FactorEntreUnidades;
            invAlta.UNI_EMP = prod.DatosGenerales.UnidadDeEmpaque;
            invAlta.CVE_PRODSERV = prod.DatosGenerales.CodigoProdServ;

            invAlta.TIP_COSTEO = prod.PreciosYControl.Costeo;
            // PRECIO1 takes the Publico price, while PRECIO2 to PRECIO4 map one to one.
            invAlta.PRECIO1 = prod.PreciosYControl.Publico;
            invAlta.PRECIO2 = prod.PreciosYControl.Precio2;
            invAlta.PRECIO3 = prod.PreciosYControl.Precio3;
            invAlta.PRECIO4 = prod.PreciosYControl.Precio4;
            invAlta.EXIST = prod.PreciosYControl.Existencia;
            invAlta.STOCK_MIN = prod.PreciosYControl.StockMinimo;
            invAlta.STOCK_MAX = prod.PreciosYControl.StockMaximo;
            invAlta.APART = prod.PreciosYControl.Apartado;
            // The tax scheme is stored as its ToString text.
            invAlta.CVEESQIMP = prod.PreciosYControl.Esquema.ToString();
            invAlta.PROVEEDOR1 = prod.PreciosYControl.Proveedor1;
            // PROVEEDOR2 receives the Categoria value, not a second supplier.
            invAlta.PROVEEDOR2 = prod.PreciosYControl.Categoria;

            invAlta.comprador = prod.DatosAdicionales.Comprador;
            invAlta.jefeDepartamento = prod.DatosAdicionales.JefeDepartamento;
            return invAlta;
        }
    }
}
