/*
 * On a branch installation, copies a purchase-return PAGA_M row to a remote repository and a cache
 * repository, and on cancellation removes it from both. Both methods read the configuration first
 * and do nothing when EsSucursal is false. The remote reference is the local folio prefixed with
 * "D" and AlmacenDefault, then passed through MyHelpers.setFormatClaveSae with length 20. cancel
 * rebuilds the same key, so it finds what save stored.
 */
using System;
using Model.Abstract;
using Model.Helpers;
using Model.Entities;
using Model.ConcreteSae7;
using Model.Concrete;

namespace Model.Services
{
    public class CompraDevolucionRemoteServices
    {
        private IPAGA_MRepository remotePagaMRepository;
        private IConfiguracionRepository configRepository;
        private IPAGA_MRepository cachePagaMRepository;

        public CompraDevolucionRemoteServices(IPAGA_MRepository remotePagaMRepository, IPAGA_MRepository cachePagaMRepository, IConfiguracionRepository configRepository)
        {
            this.remotePagaMRepository = remotePagaMRepository;
            this.cachePagaMRepository = cachePagaMRepository;          
            this.configRepository = configRepository;
        }

        public void save(PAGA_M pagaMInserted)
        {
           
            Configuracion configuracion = configRepository.getConfiguracion();
            int AlmacenDefault = configuracion.ConfiguracionMultialmacen.AlmacenDefault;
            bool EsSucursal = configuracion.ConfiguracionMultialmacen.EsSucursal;

            if(EsSucursal)
            {
                // Example: AlmacenDefault 3 and REFER " 125 " give "D3-125" before formatting. A
                // null REFER throws here, and then nothing is saved.
                pagaMInserted.REFER = string.Format("D{0}-{1}", AlmacenDefault, pagaMInserted.REFER.Trim());
                pagaMInserted.REFER = MyHelpers.setFormatClaveSae(pagaMInserted.REFER, 20);
                pagaMInserted.NUM_CARGO = configuracion.Sucursales.NumeroCargo;
                // The remote save runs first so its result can be stored as Replicado, 1 or 0, in
                // the cache row. The cache is written even when the remote save fails.
                pagaMInserted.Replicado = remotePagaMRepository.Save(pagaMInserted) ? 1 : 0;
                cachePagaMRepository.Save(pagaMInserted);

            }

        }

        public void cancel(AltaCompraDevolucionSae compraSae)
        {        
            Configuracion configuracion = configRepository.getConfiguracion();
            int AlmacenDefault = configuracion.ConfiguracionMultialmacen.AlmacenDefault;
            bool EsSucursal = configuracion.ConfiguracionMultialmacen.EsSucursal;

            if (EsSucursal)
            {
                string folioDevolucionLocal = string.Format("D{0}-{1}", AlmacenDefault, compraSae.FolioDevolucion.Trim());
                folioDevolucionLocal = MyHelpers.setFormatClaveSae(folioDevolucionLocal, 20);

                // Only returns found in the cache are cancelled; any other folio leaves both
                // repositories untouched.
                if (cachePagaMRepository.existDevolucionCompra(folioDevolucionLocal))
                {                  
                    bool isDeleted = remotePagaMRepository.deleteFromDevolucionCompra(folioDevolucionLocal);

                    if (isDeleted)
                    {
                        // When the remote delete fails, the cache row is marked as cancelled
                        // instead of being deleted, so the record is kept.
                        // The cache is deleted by its local document (DOCTO), not by the central reference.
                        cachePagaMRepository.deleteFromDevolucionCompra(compraSae.FolioDevolucion);
                    }else
                    {
                        cachePagaMRepository.updateAsCancel(folioDevolucionLocal);
                    }
                }

            }
        }

        /// <summary>
        /// Each call builds new SQL repositories, so separate instances share no repository
        /// objects.
        /// </summary>
        public static CompraDevolucionRemoteServices getInstance()
        {
            CompraDevolucionRemoteServices instance = new CompraDevolucionRemoteServices(
               new SqlRemotePAGA_MRepository(null), new SqlCachePAGA_MRepository(null), new SqlConfiguracionRepository());
            return instance;
        }
    }
}
