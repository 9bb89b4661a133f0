/*
 * getCompraBy ignores clave and returns a new XmlCompra whose Partidas list holds one default
 * XmlCompraPartida, so callers always get exactly one line.
 */
using Model.Abstract;
using Model.Entities;
using System.Collections.Generic;

namespace Model.Mock
{
    public class MockXmlCompraRepository : IXmlCompraRepository
    {
        public XmlCompra getCompraBy(string clave)
        {
            var compra = new XmlCompra();
            compra.Partidas = new List<XmlCompraPartida>();
            compra.Partidas.Add(new XmlCompraPartida());
            return compra;
        }
    }
}
