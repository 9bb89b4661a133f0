/*
 * Builds one DiaSalida summary of outgoing products for a date range. The line items of remisiones
 * and facturas (PAR_FACTR, PAR_FACTF) are merged into one list with a single entry per CVE_ART,
 * whose CANT holds their sum. upload then writes the summary to a local XML file, uploads it into
 * a per-branch FTP folder and deletes the local file. The branch number comes from the
 * configuration repository, which is read again on each getNumeroSucursal call. No transaction is
 * committed or rolled back here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.ConcreteSae7;

namespace Model.Services
{
    public class TransferenciaSalidasServices
    {
        private IFACTRRepository factRRepository;
        private IPAR_FACTRRepository par_FactRRepository;
        private IFACTFRepository factFRepository;
        private IPAR_FACTFRepository par_FactFRepository;
        private IConfiguracionRepository configRepository;
        private XmlDiaSalidaRepository xmlRepository;
        private FtpDocumentoRepository ftpRepository;

        /// <summary>
        /// upload appends the branch number, so branch "04" gives "Transferencia/Salidas/04/".
        /// </summary>
        private String FOLDER_FTP = "Transferencia/Salidas/";

        public TransferenciaSalidasServices(IFACTRRepository factRRepository, IPAR_FACTRRepository par_FactRRepository, IFACTFRepository factFRepository, IPAR_FACTFRepository par_FactFRepository, IConfiguracionRepository configRepository)
        {
            this.factRRepository = factRRepository;
            this.par_FactRRepository = par_FactRRepository;
            this.factFRepository = factFRepository;
            this.par_FactFRepository = par_FactFRepository;
            this.configRepository = configRepository;
            this.xmlRepository = new XmlDiaSalidaRepository();
            this.ftpRepository = new FtpDocumentoRepository();
        }

        public bool upload(DateTime dateStart, DateTime dateEnd)
        {
            bool isOk = true;
            DiaSalida diaSalida = new DiaSalida();

            //docs
            IEnumerable<FACTR> remisiones = factRRepository.getBy(dateStart, dateEnd);
            IEnumerable<FACTF> facturas = factFRepository.getBy(dateStart, dateEnd);

            // Remisiones are merged before facturas into the same list. An article found in both
            // ends up as one entry, created from its remision line.
            this.addRemisionesToMasterList(remisiones, diaSalida.Productos);
            this.addFacturasToMasterList(facturas, diaSalida.Productos);

            String fileNameLocal = "";
            diaSalida.NumeroSucursal = this.getNumeroSucursal();
            var folderFtp = String.Format("{0}{1}/", FOLDER_FTP, diaSalida.NumeroSucursal);

            // If the XML save fails, && skips the upload, and the result is false either way.
            isOk = isOk && xmlRepository.save(diaSalida, out fileNameLocal);
            isOk = isOk && ftpRepository.upload(fileNameLocal, folderFtp);

            // This runs whether or not save and upload succeeded; only an exception skips it.
            xmlRepository.delete(fileNameLocal);

            return isOk;
        }

        private void addRemisionesToMasterList(IEnumerable<FACTR> remisiones, List<DiaSalida_Producto> productos)
        {
            foreach (FACTR remision in remisiones)
            {
                List<PAR_FACTR> partidasRemision = par_FactRRepository.getBy(remision.CVE_DOC).ToList();
                this.addPartidasRemisionToMasterList(partidasRemision, productos);
            }
        }

        private void addFacturasToMasterList(IEnumerable<FACTF> facturas, List<DiaSalida_Producto> productos)
        {
            foreach (FACTF factura in facturas)
            {
                List<PAR_FACTF> partidasFactura = par_FactFRepository.getBy(factura.CVE_DOC).ToList();
                this.addPartidasFacturaToMasterList(partidasFactura, productos);
            }
        }

        private void addPartidasRemisionToMasterList(List<PAR_FACTR> partidasRemision, List<DiaSalida_Producto> masterList)
        {
            foreach (PAR_FACTR partida in partidasRemision)
            {
                // A linear search of the master list runs for each line. A matching entry gets
                // this line's CANT added: an entry with 2 and a line with 3 become one entry with
                // 5.
                var existsArticulo = masterList.Where(p => p.CVE_ART == partida.CVE_ART).Count() > 0;
                if (existsArticulo)
                {
                    var existeArticulo = masterList.Where(p => p.CVE_ART == partida.CVE_ART).FirstOrDefault();
                    existeArticulo.CANT += partida.CANT;
                }
                else
                {
                    // The configuration is read again for every new article, not once per upload.
                    var numeroSucursal = this.getNumeroSucursal();
                    DiaSalida_Producto producto = AdaptersModuloTransferencia.createProducto(partida, numeroSucursal);
                    masterList.Add(producto);
                }
            }
        }

        private void addPartidasFacturaToMasterList(List<PAR_FACTF> partidasFactura, List<DiaSalida_Producto> masterList)
        {
            foreach (PAR_FACTF partida in partidasFactura)
            {
                // This is the same merge as for remisiones, into the same list, so a factura line
                // adds to an article first seen in a remision.
                var existsArticulo = masterList.Where(p => p.CVE_ART == partida.CVE_ART).Count() > 0;
                if (existsArticulo)
                {
                    var existeArticulo = masterList.Where(p => p.CVE_ART == partida.CVE_ART).FirstOrDefault();
                    existeArticulo.CANT += partida.CANT;
                }
                else
                {
                    var numeroSucursal = this.getNumeroSucursal();
                    DiaSalida_Producto producto = AdaptersModuloTransferencia.createProducto(partida, numeroSucursal);
                    masterList.Add(producto);
                }
            }
        }

        private String getNumeroSucursal()
        {
            String numeroSucursal = "";
            // A null configuration or Sucursales throws NullReferenceException here, and upload
            // does not catch it.
            Configuracion config = this.configRepository.getConfiguracion();
            numeroSucursal = config.Sucursales.SucursalActual;
            return numeroSucursal;
        }

        public static TransferenciaSalidasServices getInstance()
        {
            // The Sql repositories get null as their connection argument, where the other services
            // pass a shared transaction.
            TransferenciaSalidasServices transferenciaSalidasServices = new TransferenciaSalidasServices(
                new SqlFACTRRepository(null),
                new SqlPAR_FACTRRepository(null),
                new SqlFACTFRepository(null),
                new SqlPAR_FACTFRepository(null),
                new SqlConfiguracionRepository()
            );
            return transferenciaSalidasServices;
        }
    }
}
