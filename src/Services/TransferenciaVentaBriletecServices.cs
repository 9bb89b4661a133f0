/*
 * upload checks a VentaBriletec, writes it to a local XML file, sends it into its branch's FTP
 * folder and removes the local file. downloadAndSave reads every VentaBriletec from the FTP
 * repository and saves each one through the local Sql repository. That repository shares the
 * TransactionSqlConnectionDB from getInstance, which downloadAndSave commits or rolls back once
 * per call and then reopens. upload never touches the transaction.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Services
{
    /// <summary>
    /// Sends BriletecVentas to a branch over FTP and imports BriletecVentas received from FTP into the
    /// local database.
    /// </summary>
    public class TransferenciaVentaBriletecServices
    {
        private ISqlConnectionDB sharedTransaction;
        private IVentaBriletecRepository localRepository;
        private IVentaBriletecRepository remoteRepository;
        private XmlVentaBriletecRepository xmlRepository;
        private FtpDocumentoRepository ftpRepository;

        public String LOG_ERRORES = "";

        private String FOLDER_FTP = "Transferencia/VentaBriletec/";

        /// <summary>
        /// The constructor is private, so instances come from getInstance, which supplies the SQL
        /// and FTP repositories.
        /// </summary>
        private TransferenciaVentaBriletecServices(IVentaBriletecRepository localRepository, IVentaBriletecRepository remoteRepository, ISqlConnectionDB sharedTransaction)
        {
            this.xmlRepository = new XmlVentaBriletecRepository();
            this.ftpRepository = new FtpDocumentoRepository();
            this.remoteRepository = remoteRepository;
            this.localRepository = localRepository;
            this.sharedTransaction = sharedTransaction;
        }

        public bool upload(VentaBriletec venta)
        {
            bool isOk = true;
            LOG_ERRORES = "";
            try
            {
                // Both checks throw into the catch below, so the caller gets false and the message
                // reaches only the console.
                if (venta.Productos.Count() <= 0)
                {
                    throw new Exception("No existen productos para realizar esta acción.");
                }
                if (String.IsNullOrEmpty(venta.NumeroSucursal))
                {
                    throw new Exception("No selecciono una sucursal. Seleccione una sucursal e intente de nuevo");
                }

                String fileNameLocal = "";
                // NumeroSucursal "07" gives folder "Transferencia/VentaBriletec/07/".
                var folderFtp = String.Format("{0}{1}/", FOLDER_FTP, venta.NumeroSucursal);

                isOk = isOk && xmlRepository.save(venta, out fileNameLocal);
                isOk = isOk && ftpRepository.upload(fileNameLocal, folderFtp);

                // This runs even if the FTP upload failed; it is skipped only when an exception is
                // thrown first.
                xmlRepository.delete(fileNameLocal);
            }
            catch (Exception ex)
            {
                isOk = false;
                Console.WriteLine("Error: {0}", ex);
            }
            return isOk;
        }

        public int downloadAndSave()
        {
            int rowsUpdate = 0;

            try
            {
                IEnumerable<VentaBriletec> listVenta = this.download();
                foreach (var item in listVenta)
                {
                    // A false save skips only that item. The loop goes on, and the count tracks
                    // successes.
                    if (localRepository.save(item))
                    {
                        rowsUpdate++;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
                // Resetting to zero sends the finally block into rollback, which undoes rows saved
                // before the exception.
                rowsUpdate = 0;
            }
            finally
            {
                // Commits when at least one save succeeded: three items with one success commit
                // that one row. Zero successes roll back.
                if (rowsUpdate > 0)
                {
                    sharedTransaction.commit();
                    sharedTransaction.close();
                    sharedTransaction.open();
                }
                else
                {
                    sharedTransaction.rollback();
                    sharedTransaction.close();
                    sharedTransaction.open();
                }
            }

            return rowsUpdate;
        }

        public IEnumerable<VentaBriletec> download()
        {
            // This only reads from the remote repository; nothing is saved or committed.
            IEnumerable<VentaBriletec> listVenta = remoteRepository.getAll();
            return listVenta;
        }

        public static TransferenciaVentaBriletecServices getInstance()
        {
            TransactionSqlConnectionDB sharedTransaction = new TransactionSqlConnectionDB();
            // The FTP repository is created without the transaction; only the local Sql repository
            // writes through sharedTransaction.
            TransferenciaVentaBriletecServices transferenciaServices = new TransferenciaVentaBriletecServices(
                                                                new SqlVentaBriletecRepository(sharedTransaction),
                                                                new FtpVentaBriletecRepository(),
                                                                sharedTransaction);
            return transferenciaServices;
        }


    }
}
