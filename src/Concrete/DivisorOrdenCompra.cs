/*
 * Splits a purchase order by tax. Items whose Iva is above zero go into one clone of the order,
 * and the remaining items go into another clone. Each clone's item list is replaced by its group.
 */
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Concrete
{
    public class DivisorOrdenCompra
    {
        /// <summary>
        /// An output order is assigned only when its group is non-empty; otherwise the caller's
        /// value is left as it was. For example, items with Iva 16, 0 and 16 give two items with
        /// tax and one without.
        /// </summary>
        public void split(AltaOrdenCompraSae ordenOriginal, ref AltaOrdenCompraSae ordenConIva, ref AltaOrdenCompraSae ordenSinIva)
        {
            var partidasConIva = ordenOriginal.Partidas.Where(p => containsIva(p)).ToList();
            var partidasSinIva = ordenOriginal.Partidas.Where(p => !containsIva(p)).ToList();

            if (partidasConIva.Count() > 0)
            {
                ordenConIva = ordenOriginal.clone();
                addPartidas(ordenConIva, partidasConIva);
            }

            if (partidasSinIva.Count() > 0)
            {
                ordenSinIva = ordenOriginal.clone();
                addPartidas(ordenSinIva, partidasSinIva);
            }
        }

        private void addPartidas(AltaOrdenCompraSae orden, List<IDocumentoBaseCompra_Partida> partidas)
        {
            orden.Partidas.Clear();

            foreach (IDocumentoBaseCompra_Partida partida in partidas)
            {
                orden.Partidas.Add(partida);
            }
        }

        private bool containsIva(IDocumentoBaseCompra_Partida partida)
        {
            // Every item must be an AltaOrdenCompraSae_Partida, or the cast throws
            // InvalidCastException. An Iva of zero or below counts as no tax.
            return ((AltaOrdenCompraSae_Partida)partida).Iva > 0 ? true : false;
        }



    }
}
