/*
 * Reads five kinds of transfer documents (CompC, CompD, FactR, FactF, FactD) from XML repositories
 * that the service builds itself. Each document and its Minves kardex rows are saved through
 * injected repositories, which getInstance binds to one TransactionSqlConnectionDB. import runs
 * the five importers in a fixed order and ends the shared transaction once for the whole run, so a
 * run keeps either all of its documents or none. An importer adds the FTP name and folder of its
 * documents to archivosImportados only when its whole batch saved. import uses that list to delete
 * files after the commit, and clears it at the start of every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using Model.Shared;

namespace Model.Services
{
    /// <summary>
    /// Imports documents fetched from the remote XML repositories into the local database through
    /// one shared transaction, then, once committed, removes the imported files from FTP.
    /// </summary>
    public class RecepcionTransferenciaServices
    {
        /// <summary>
        /// This is the same object that every Sql repository from getInstance writes through. Only
        /// import calls commit, rollback, close and open on it.
        /// </summary>
        private ISqlConnectionDB sharedTransaction;

        private IXmlCompCRepository localCompraRepository;
        private IXmlCompDRepository localCompraDevolucionRepository;
        private IXmlFactRRepository localRemisionRepository;
        private IXmlFactFRepository localFacturaRepository;
        private IXmlFactDRepository localFacturaDevolucionRepository;
        private IKardexSae7Repository kardexRepository;

        /// <summary>
        /// These source readers are built here with new, so the constructor's caller can replace
        /// only the local repositories and the transaction.
        /// </summary>
        private XmlCompCRepository compCRepository;
        private XmlCompDRepository compDRepository;
        private XmlFactRRepository factRRepository;
        private XmlFactFRepository factFRepository;
        private XmlFactDRepository factDRepository;
        private FtpDocumentoRepository ftpRepository;
        /// <summary>
        /// Each entry pairs a file name with an FTP folder, in the order ftpRepository.Delete takes
        /// them.
        /// </summary>
        private List<Tuple<string, string>> archivosImportados = new List<Tuple<string, string>>();

        public RecepcionTransferenciaServices(IXmlCompCRepository localCompraRepository, IXmlCompDRepository localCompraDevolucionRepository, IXmlFactRRepository localRemisionRepository, IXmlFactFRepository localFacturaRepository, IXmlFactDRepository localFacturaDevolucionRepository, IKardexSae7Repository kardexRepository, ISqlConnectionDB sharedTransaction)
        {
            this.sharedTransaction = sharedTransaction;

            this.localCompraRepository = localCompraRepository;
            this.localCompraDevolucionRepository = localCompraDevolucionRepository;
            this.localRemisionRepository = localRemisionRepository;
            this.localFacturaRepository = localFacturaRepository;
            this.localFacturaDevolucionRepository = localFacturaDevolucionRepository;
            this.kardexRepository = kardexRepository;

            this.compCRepository = new XmlCompCRepository();
            this.compDRepository = new XmlCompDRepository();
            this.factRRepository = new XmlFactRRepository();
            this.factFRepository = new XmlFactFRepository();
            this.factDRepository = new XmlFactDRepository();
            this.ftpRepository = new FtpDocumentoRepository();
        }

        /// <summary>
        /// Returns true only if every save succeeded. The finally block always ends the
        /// transaction: commit on success, rollback otherwise, then close and reopen so the service
        /// can be used again. The imported files are deleted from FTP only after the commit, so a
        /// rollback leaves every file to be retried.
        /// </summary>
        public bool import()
        {
            bool isOk = true;
            string messageError = "";
            // Clearing here drops names left by a previous run, including a failed one, so only
            // this run's files are deleted.
            archivosImportados.Clear();

            try
            {
                // The && chain stops at the first false. If importarRemisiones returns false,
                // importarFacturas and importarFacturasDevoluciones are never called, and the
                // rollback also undoes what the first two importers saved.
                isOk = isOk && importarCompras();
                isOk = isOk && importarComprasDevoluciones();
                isOk = isOk && importarRemisiones();
                isOk = isOk && importarFacturas();
                isOk = isOk && importarFacturasDevoluciones();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: {0}", ex);
                // Any exception, whether from a fetch or a save, lands here and forces the
                // rollback branch below.
                messageError = ex.Message;
                isOk = false;
            }
            finally
            {
                if (isOk)
                {
                    sharedTransaction.commit();
                    // This is reached only after commit returned without throwing, so a file is
                    // removed only once its rows are stored.
                    archivosImportados.ForEach(f => ftpRepository.Delete(f.Item1, f.Item2));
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
            return isOk;
        }

        private bool importarCompras()
        {
            bool isOk = true;
            List<XmlCompC> list = getComprasFromRemote();

            foreach (XmlCompC xml in list)
            {
                // Once a save returns false, the loop still walks the remaining documents but &&
                // skips their saves. With three documents where the second fails, the third is
                // never saved and the method returns false.
                isOk = isOk && localCompraRepository.save(xml);
                // A document's kardex rows are saved right after it, and only if the document
                // itself saved.
                isOk = isOk && saveKardex(xml.Minves);
            }

            // Remote files are only listed here once every document saved; import deletes them
            // after the commit, so a failed run leaves all files on FTP to be retried.
            if (isOk)
            {
                foreach (XmlCompC xml in list)
                {
                    // The name is built from document fields, not read from FTP. NumeroSucursal
                    // "2" and FOLIO "15" give "2CompC15.xml" in folder "Transferencia/COMPC/".
                    archivosImportados.Add(Tuple.Create(String.Format("{0}{1}{2}{3}", xml.NumeroSucursal, "CompC", xml.Header.FOLIO, ".xml"), "Transferencia/COMPC/"));
                }
            }
            return isOk;
        }

        private bool importarComprasDevoluciones()
        {
            bool isOk = true;
            List<XmlCompD> list = getComprasDevolucionesFromRemote();

            foreach (XmlCompD xml in list)
            {
                // This is the same save-then-kardex chain as importarCompras; only the document
                // type, file prefix and folder differ.
                isOk = isOk && localCompraDevolucionRepository.save(xml);
                isOk = isOk && saveKardex(xml.Minves);
            }

            if (isOk)
            {
                foreach (XmlCompD xml in list)
                {
                    archivosImportados.Add(Tuple.Create(String.Format("{0}{1}{2}{3}", xml.NumeroSucursal, "CompD", xml.Header.FOLIO, ".xml"), "Transferencia/COMPD/"));
                }
            }
            return isOk;
        }

        private bool importarRemisiones()
        {
            bool isOk = true;
            List<XmlFactR> list = getRemisionesFromRemote();

            foreach (XmlFactR xml in list)
            {
                isOk = isOk && localRemisionRepository.save(xml);
                isOk = isOk && saveKardex(xml.Minves);
            }

            if (isOk)
            {
                foreach (XmlFactR xml in list)
                {
                    archivosImportados.Add(Tuple.Create(String.Format("{0}{1}{2}{3}", xml.NumeroSucursal, "FactR", xml.Header.FOLIO, ".xml"), "Transferencia/FACTR/"));
                }
            }
            return isOk;
        }

        private bool importarFacturas()
        {
            bool isOk = true;
            List<XmlFactF> list = getFacturasFromRemote();

            foreach (XmlFactF xml in list)
            {
                isOk = isOk && localFacturaRepository.save(xml);
                isOk = isOk && saveKardex(xml.Minves);
            }

            if (isOk)
            {
                foreach (XmlFactF xml in list)
                {
                    archivosImportados.Add(Tuple.Create(String.Format("{0}{1}{2}{3}", xml.NumeroSucursal, "FactF", xml.Header.FOLIO, ".xml"), "Transferencia/FACTF/"));
                }
            }
            return isOk;
        }

        private bool importarFacturasDevoluciones()
        {
            bool isOk = true;
            List<XmlFactD> list = getFacturasDevolucionesFromRemote();

            foreach (XmlFactD xml in list)
            {
                isOk = isOk && localFacturaDevolucionRepository.save(xml);
                isOk = isOk && saveKardex(xml.Minves);
            }

            if (isOk)
            {
                foreach (XmlFactD xml in list)
                {
                    archivosImportados.Add(Tuple.Create(String.Format("{0}{1}{2}{3}", xml.NumeroSucursal, "FactD", xml.Header.FOLIO, ".xml"), "Transferencia/FACTD/"));
                }
            }
            return isOk;
        }

        /// <summary>
        /// Saves kardex rows in list order and stops saving at the first false. An empty list
        /// returns true, and a null list throws in foreach, which import turns into a rollback.
        /// </summary>
        private bool saveKardex(List<KardexSae7> minves)
        {
            bool isOk = true;
            foreach (KardexSae7 item in minves)
            {
                isOk = isOk && kardexRepository.save(item);
            }
            return isOk;
        }

        private List<XmlCompC> getComprasFromRemote()
        {
            // ToList fixes the fetched documents, so the save loop and the file-name loop walk the
            // same items.
            List<XmlCompC> list = compCRepository.getAll().ToList();
            return list;
        }

        private List<XmlCompD> getComprasDevolucionesFromRemote()
        {
            List<XmlCompD> list = compDRepository.getAll().ToList();
            return list;
        }

        private List<XmlFactR> getRemisionesFromRemote()
        {
            List<XmlFactR> list = factRRepository.getAll().ToList();
            return list;
        }

        private List<XmlFactF> getFacturasFromRemote()
        {
            List<XmlFactF> list = factFRepository.getAll().ToList();
            // Only facturas are sorted, by CVE_DOC with default string ordering, so they are saved
            // in key order; "F10" sorts before "F9".
            list = list.OrderBy(f => f.Header.CVE_DOC).ToList();
            return list;
        }

        private List<XmlFactD> getFacturasDevolucionesFromRemote()
        {
            List<XmlFactD> list = factDRepository.getAll().ToList();
            return list;
        }

        /// <summary>
        /// One TransactionSqlConnectionDB is shared by all six Sql repositories and the service,
        /// which lets import commit or roll back every save at once.
        /// </summary>
        public static RecepcionTransferenciaServices getInstance()
        {
            TransactionSqlConnectionDB sharedTransaction = new TransactionSqlConnectionDB();
            RecepcionTransferenciaServices service = new RecepcionTransferenciaServices(
                                    new SqlXmlCompCRepository(sharedTransaction),
                                    new SqlXmlCompDRepository(sharedTransaction),
                                    new SqlXmlFactRRepository(sharedTransaction),
                                    new SqlXmlFactFRepository(sharedTransaction),
                                    new SqlXmlFactDRepository(sharedTransaction),
                                    new SqlMinveErpRepository(sharedTransaction),
                                    sharedTransaction
                                    );

            return service;
        }
    }
}
