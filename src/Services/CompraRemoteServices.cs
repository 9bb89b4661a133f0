/*
 * On a branch installation, sends a purchase PAGA_M row to a remote repository and records it in a
 * cache repository, and on cancellation removes it from both. Configuration is read on every call,
 * and when EsSucursal is false neither method changes anything. The remote reference is "C",
 * AlmacenDefault, a dash and the trimmed folio, formatted to 20 by MyHelpers.setFormatClaveSae.
 */
using System;
using Model.Abstract;
using Model.Helpers;
using Model.Entities;
using Model.ConcreteSae7;
using Model.Concrete;

namespace Model.Services
{
    public class CompraRemoteServices
    {
        private IPAGA_MRepository remotePagaMRepository;
        private IConfiguracionRepository configRepository;
        private IPAGA_MRepository cachePagaMRepository;

        public CompraRemoteServices(IPAGA_MRepository remotePagaMRepository, IPAGA_MRepository cachePagaMRepository, IConfiguracionRepository configRepository)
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
                // Example: AlmacenDefault 1 and REFER "A7" give "C1-A7" before formatting. The
                // caller's object is changed in place, so it carries the new REFER afterwards.
                pagaMInserted.REFER = string.Format("C{0}-{1}", AlmacenDefault, pagaMInserted.REFER.Trim());
                pagaMInserted.REFER = MyHelpers.setFormatClaveSae(pagaMInserted.REFER, 20);
                pagaMInserted.NUM_CARGO = configuracion.Sucursales.NumeroCargo;
                // Replicado records whether the remote insert succeeded, and it is set before the
                // cache save so the cache row keeps that flag.
                pagaMInserted.Replicado = remotePagaMRepository.Save(pagaMInserted) ? 1 : 0;
                cachePagaMRepository.Save(pagaMInserted);
            }
        }

        public void cancel(AltaCompraSae compraSae)
        {
            Configuracion configuracion = configRepository.getConfiguracion();
            int AlmacenDefault = configuracion.ConfiguracionMultialmacen.AlmacenDefault;
            bool EsSucursal = configuracion.ConfiguracionMultialmacen.EsSucursal;

            if (EsSucursal)
            {
                string folioCompraLocal = string.Format("C{0}-{1}", AlmacenDefault, compraSae.Folio.Trim());
                folioCompraLocal = MyHelpers.setFormatClaveSae(folioCompraLocal, 20);
                // The key is built exactly as save built REFER, so it matches the cache rows that
                // save wrote.
                if(cachePagaMRepository.existCompra(folioCompraLocal))
                {                  
                    // If the remote delete fails, the cache row is kept and marked cancelled
                    // through updateAsCancel instead of being deleted.
                    bool isDeleted = remotePagaMRepository.deleteFromCompra(folioCompraLocal);
                    if(isDeleted)
                    {
                        // The cache is deleted by its local document (DOCTO), not by the central reference.
                        cachePagaMRepository.deleteFromCompra(compraSae.Folio);
                    }else
                    {
                        cachePagaMRepository.updateAsCancel(folioCompraLocal);
                    }
                }

            }
        }

        public static CompraRemoteServices getInstance()
        {
            CompraRemoteServices instance = new CompraRemoteServices(
               new SqlRemotePAGA_MRepository(null), new SqlCachePAGA_MRepository(null), new SqlConfiguracionRepository());
            return instance;
        }
    }
}
