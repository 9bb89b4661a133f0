/*
 * Validates a BoletinUnico, gives it a folio and stores it through a local and a remote
 * repository, then finishes the shared transaction. The result of both saves decides whether the
 * shared connection commits or rolls back. In either case the connection is closed and reopened,
 * so the next call starts with a fresh transaction. Errors are caught rather than thrown: save
 * returns false and leaves the message in LOG_ERRORES. getInstance hands the local repository the
 * same TransactionSqlConnectionDB that is committed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Entities;
using Model.Abstract;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Shared;

namespace Model.Services
{
    public class BupServices
    {
        /// <summary>
        /// Holds the message of the last failed save and is cleared at the start of every save, so
        /// it is empty after a success.
        /// </summary>
        public string LOG_ERRORES = "";

        public string FOLDER_BUP = "BUP/";

        private IDateServerRepository dateServerRepository;
        private IBoletinUnicoRepository localRepository;
        private IBoletinUnicoRepository remoteRepository;
        private ISqlConnectionDB sharedTransaction;

        public BupServices(IBoletinUnicoRepository repository, IBoletinUnicoRepository remoteRepository, 
                IDateServerRepository dateServerRepository, ISqlConnectionDB sharedTransaction)
        {
            this.localRepository = repository;
            this.remoteRepository = remoteRepository;
            this.dateServerRepository = dateServerRepository;
            this.sharedTransaction = sharedTransaction;
        }

        public IEnumerable<BoletinUnico> getBoletinesCreados()
        {
            IEnumerable<BoletinUnico> boletinesUnicos = localRepository.getAll();
            return boletinesUnicos;
        }

        public bool save(BoletinUnico boletin)
        {          
            bool isSaved = true;
            LOG_ERRORES = "";

            try
            {                
                // Rejects a bulletin with none of the three AplicaSucursal flags set, before any
                // repository or database call is made.
                if (!boletin.AplicaSucursal16 && !boletin.AplicaSucursal23  && !boletin.AplicaSucursal26)
                {
                    throw new Exception("Debe seleccionar alguna sucursal de destino.");
                }

                if (boletin.Productos.Count <= 0)
                {
                    throw new Exception("No existen productos para realizar esta acción.");
                }

                // A null date makes the .Value reads below throw InvalidOperationException, which
                // the catch turns into a rollback and a false result.
                DateTime? dateServidor =  dateServerRepository.getDate();
                // The folio is "BUP" followed by getLastId(): for example, 41 gives "BUP41".
                boletin.Folio = string.Format("BUP{0}", localRepository.getLastId());

                // && short-circuits, so the remote save runs only after the local save has
                // succeeded.
                isSaved = isSaved && localRepository.save(boletin, dateServidor.Value);
                isSaved = isSaved && remoteRepository.save(boletin, dateServidor.Value);
                    
            }catch(Exception ex)
            {
                isSaved = false;
                LOG_ERRORES = ex.Message;
                Console.WriteLine(string.Format("Ex: {0}", ex));
            }
            finally
            {
                // close() then open() are needed because the transaction is finished after commit
                // or rollback. open only builds a new connection and transaction once close has
                // nulled the old connection.
                if(isSaved)
                {
                    sharedTransaction.commit();
                    sharedTransaction.close();
                    sharedTransaction.open();
                }else
                {
                    sharedTransaction.rollback();
                    sharedTransaction.close();
                    sharedTransaction.open();
                }
            }

            return isSaved;          
        }

        public static BupServices getInstance()
        {         
            TransactionSqlConnectionDB sqlConnection = new TransactionSqlConnectionDB();
            BupServices instance = new BupServices(new SqlBoletinUnicoRepository(sqlConnection), 
                new SqlBoletinUnicoRemotoRepository(null), new SqlDateServerRepository(), sqlConnection);
            return instance;
        }
    }
}
