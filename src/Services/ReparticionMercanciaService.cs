/*
 * Creates, cancels and tracks goods distributions. save checks that there are lines and a
 * supplier, numbers the distribution as "RM-" plus the last id plus one, stamps it with the server
 * date and stores it. Cancel works only on status "E". updatePXR lowers each product's pending
 * quantity for the transfer's destination warehouse, with a floor of zero. It then marks each
 * affected folio "P" while any quantity is still pending, or "T" when nothing is. Each public
 * method ends with commit or rollback followed by a close and a reopen of the shared connection.
 */
using Model.Abstract;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Services
{
    public class ReparticionMercanciaService
    {
        /// <summary>
        /// save stores only the exception message, while Cancel and updatePXR store the full text.
        /// Nothing clears it between calls.
        /// </summary>
        public String LOG_ERRORES;
        IDateServerRepository dateServerRepository;
        IAltaReparticionMercanciaRepository reparticionRepository;
        IAltaReparticionMercanciaProductoRepository reparticionProductoRepository;
        ISqlConnectionDB sharedTransaction;

        private ReparticionMercanciaService(IDateServerRepository dateServerRepository, IAltaReparticionMercanciaRepository reparticionRepository, IAltaReparticionMercanciaProductoRepository reparticionProductoRepository, ISqlConnectionDB sharedTransaction)
        {
            this.dateServerRepository = dateServerRepository;
            this.reparticionRepository = reparticionRepository;
            this.reparticionProductoRepository = reparticionProductoRepository;
            this.sharedTransaction = sharedTransaction;
        }

        public bool save(AltaReparticionMercancia reparticionMercancia)
        {
            bool isSave = true;
            try
            {
                // Read before validation. A null date only throws later, at .Value, and still
                // leads to a rollback.
                DateTime? fechaOperacion = dateServerRepository.getDate();
                if (reparticionMercancia.Partidas.Count == 0)
                {
                    throw new Exception("Error. No existen partidas para realizar la transaccion.");
                }
                if (String.IsNullOrEmpty(reparticionMercancia.Proveedor))
                {
                    throw new Exception("Error. Debe seleccionar un proveedor valido");
                }

                // For example, a last id of 41 gives the folio "RM-42".
                int correlativeLastId = reparticionRepository.getLastId();
                reparticionMercancia.Folio = String.Format("RM-{0}", ++correlativeLastId);
                reparticionMercancia.FechaElaboracion = fechaOperacion.Value;

                isSave = isSave && reparticionRepository.save(reparticionMercancia);
            }
            catch (Exception ex)
            {
                isSave = false;
                Console.WriteLine("Error: " + ex);
                LOG_ERRORES = ex.Message.ToString();
            }
            finally
            {
                if (isSave)
                {
                    sharedTransaction.commit();
                }
                else
                {
                    sharedTransaction.rollback();
                }

                sharedTransaction.close();
                sharedTransaction.open();
            }
            return isSave;
        }

        public bool Cancel(AltaReparticionMercancia reparticion)
        {
            bool isSave = true;
            try
            {
                DateTime? fecha = dateServerRepository.getDate();
                // Only status "E" can be cancelled. A null status throws, and the catch turns that
                // into a rollback.
                if (!reparticion.Estatus.Equals("E"))
                {
                    throw new Exception("Error: La reparticion se encuentra cancelada o enlazada a algun traspaso.");
                }

                reparticion.FechaCancelacion = fecha.Value;
                isSave = isSave && reparticionRepository.updateAsCancel(reparticion);
            }
            catch (Exception ex)
            {
                isSave = false;
                Console.WriteLine("Error: " + ex);
                LOG_ERRORES = ex.ToString();
            }
            finally
            {
                if (isSave)
                {
                    sharedTransaction.commit();
                }
                else
                {
                    sharedTransaction.rollback();
                }
                sharedTransaction.close();
                sharedTransaction.open();
            }
            return isSave;
        }

        public bool updatePXR(AltaTraspasoSae traspasoSae)
        {
            bool isSave = true;
            try
            {
                var partidas = traspasoSae.Partidas;
                foreach (var partida in partidas)
                {
                    // For example, 10 pending with 12 transferred gives -2, which is clamped to 0.
                    float currentPxr = reparticionProductoRepository.getCurrentPxR(traspasoSae.NumeroAlmacenDestino, partida.IdProductoReparticion);
                    float restaPxR = currentPxr - partida.Cantidad;
                    restaPxR = restaPxR < 0 ? 0 : restaPxR;
                    // Because of the short-circuit &&, once a line's update fails, the pending
                    // quantities of the later lines are not updated.
                    isSave = isSave && reparticionProductoRepository.updatePxr(traspasoSae.NumeroAlmacenDestino, partida.IdProductoReparticion, restaPxR);
                }
                // Collects the folios touched by these lines, so their status can be recomputed
                // from the totals just written.
                var ids = partidas.Select(p => p.IdProductoReparticion).ToList();
                IEnumerable<String> folios = reparticionRepository.getFoliosPorId(ids);
                foreach (String folio in folios)
                {
                    float PxRtotal = reparticionProductoRepository.getTotalPxRPorFolio(folio);
                    // Any quantity still pending keeps the folio partial ("P"); a total of zero
                    // marks it complete ("T"). The result of updateEstatus is not added to isSave.
                    String estatus = PxRtotal > 0 ? "P" : "T";
                    reparticionRepository.updateEstatus(folio, estatus);
                }
            }
            catch (Exception ex)
            {
                isSave = false;
                Console.WriteLine("Error: " + ex);
                LOG_ERRORES = ex.ToString();
            }
            finally
            {
                if (isSave)
                {
                    sharedTransaction.commit();
                }
                else
                {
                    sharedTransaction.rollback();
                }
                sharedTransaction.close();
                sharedTransaction.open();
            }
            return isSave;
        }

        public static ReparticionMercanciaService getInstance()
        {
            TransactionSqlConnectionDB sharedTransaction = new TransactionSqlConnectionDB();
            ReparticionMercanciaService service = new ReparticionMercanciaService(new SqlDateServerRepository(), new SqlAltaReparticionMercanciaRepository(sharedTransaction), new SqlAltaReparticionMercanciaProductoRepository(sharedTransaction), sharedTransaction);
            return service;
        }
    }
}
