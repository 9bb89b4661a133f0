/*
 * In-memory IProductoRepository whose per-instance list starts with four sample products built by
 * createProduct. Save appends to that list and getProductos returns it, so additions show up in
 * later reads from the same instance.
 */
using System;
using System.Collections.Generic;
using Model.Abstract;
using Model.Entities;

namespace Model.Mock
{
    public class MockProductoRepository : IProductoRepository
    {
        private List<Producto> productos;
        public MockProductoRepository()
        {
            productos = new List<Producto>();
            productos.Add(createProduct("XSD"));
           productos.Add(createProduct("CML"));
           productos.Add(createProduct("ITA"));
           productos.Add(createProduct("XML"));
        }

        /// <summary>
        /// Fills every section so that none is null; the suffix makes Clave, Descripcion and Linea
        /// differ, e.g. "XSD" gives Clave "1234567XSD", while Folio stays "000001" for all of them.
        /// </summary>
        private Producto createProduct(string complemento = "")
        {
            var produccto = new Producto();

            produccto.DatosAdicionales = new DatosAdicionales();
            produccto.DatosGenerales = new DatosGenerales();
            produccto.DatosGenerales.Folio = "000001";
            produccto.DatosGenerales.Clave = "1234567" + complemento;
            produccto.DatosGenerales.Descripcion = "Any Description"+complemento;
            produccto.DatosGenerales.Linea = "Line A"+complemento;
            produccto.PreciosYControl = new PreciosYControl();
            produccto.RegistroYAcumulados = new RegistroYAcumulados();

            return produccto;
        }

        public IEnumerable<Producto> getProductos()
        {
            return productos;
        }


        public bool Save(Producto producto)
        {
            productos.Add(producto);
            return true;
        }


        /// <summary>
        /// Reports false for any key, including keys added by Save.
        /// </summary>
        public bool Exist(string clave)
        {
            return false;
        }


        public Producto getBy(string clave)
        {
            throw new NotImplementedException();
        }
    }
}
