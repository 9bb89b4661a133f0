/*
 * Builds a daily-entries file for this branch. It reads the purchases in a date range and merges
 * their lines into one list, keyed by article, summing the quantities. It saves that list as XML
 * to a local path, uploads the file to a per-branch FTP folder, and then deletes the local file.
 * The branch name comes from the configured current branch.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Services
{
    public class TransferenciaEntradasServices
    {
        IConfiguracionRepository configRepository;
        ICOMPCRepository compCRepository;
        XmlDiaEntradaRepository xmlRepository;
        FtpDocumentoRepository ftpRepository;
        /// <summary>
        /// Base FTP folder; the branch subfolder is appended to it in upload.
        /// </summary>
        private String FOLDER_FTP = "Transferencia/Entradas/";

        public TransferenciaEntradasServices(ICOMPCRepository compCRepository, IConfiguracionRepository configRepository)
        {
            this.compCRepository = compCRepository;
            this.configRepository = configRepository;
            this.xmlRepository = new XmlDiaEntradaRepository();
            this.ftpRepository = new FtpDocumentoRepository();
        }

        public bool upload(DateTime dateStart, DateTime dateEnd)
        {
            bool result = true;
            DiaEntrada model = new DiaEntrada();
            IEnumerable<COMPC> compras = compCRepository.getBy(dateStart, dateEnd);
            addComprasToMasterList(compras, model.Productos);
            String xmlPath = "";
            // Each branch uploads into its own subfolder, the one FtpDiaEntradaRepository reads.
            model.NumeroSucursal = getNumeroSucursal();
            String folderFtp = String.Format("{0}{1}/", FOLDER_FTP, model.NumeroSucursal);
            // save fills xmlPath. If it fails, the upload is skipped, but the delete below still
            // runs with whatever path was set.
            result = result && xmlRepository.save(model, out xmlPath);
            result = result && ftpRepository.upload(xmlPath, folderFtp);
            xmlRepository.delete(xmlPath);
            return result;
        }

        private void addComprasToMasterList(IEnumerable<COMPC> compras, List<DiaEntrada_Producto> productos)
        {
            foreach (COMPC compra in compras)
            {
                List<PAR_COMPC> par_compc = compra.Articulos;
                addPartidasCompraToMasterList(par_compc, productos);
            }
        }

        private void addPartidasCompraToMasterList(List<PAR_COMPC> partidasCompra, List<DiaEntrada_Producto> masterList)
        {
            foreach (PAR_COMPC partida in partidasCompra)
            {
                // Lines are merged by CVE_ART. For example, two purchases with 3 and 5 of the same
                // article give one entry with CANT 8.
                bool exist = (masterList.Where(p => p.CVE_ART == partida.CVE_ART).Count() > 0);
                if (exist)
                {
                    DiaEntrada_Producto model = masterList.Where(p => p.CVE_ART == partida.CVE_ART).FirstOrDefault();
                    model.CANT += partida.CANT;
                }
                else
                {
                    // Only the first line of each article creates an entry, which takes the
                    // current branch from the configuration.
                    String numeroSucursal = getNumeroSucursal();
                    DiaEntrada_Producto producto = AdaptersModuloTransferencia.createProducto(partida, numeroSucursal);
                    masterList.Add(producto);
                }
            }
        }

        private String getNumeroSucursal()
        {
            String numeroSucursal = "";
            Configuracion config = configRepository.getConfiguracion();
            numeroSucursal = config.Sucursales.SucursalActual;
            return numeroSucursal;
        }

        public static TransferenciaEntradasServices getInstance()
        {
            // The purchase repository is given no shared transaction, because this service only
            // reads purchases.
            TransferenciaEntradasServices instance = new TransferenciaEntradasServices(new SqlCOMPCRepository(null), new SqlConfiguracionRepository());
            return instance;
        }
    }
}
