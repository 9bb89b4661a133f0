/*
 * Imports bulletins for this branch into the local database. getFromRemote lists the remote
 * bulletins for the branch number, which is the default warehouse from the multi-warehouse
 * configuration. save rejects a bulletin whose UUID already exists locally or that has no
 * products. It then stores the bulletin locally and marks the remote copy as processed.
 * getInstance gives the shared transaction only to the local repository, and save commits or rolls
 * it back in finally.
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
    public class RecepcionBupServices
    {
        ISqlConnectionDB sharedTransaction;
        IBoletinUnicoRepository remoteRepository;
        IBoletinUnicoRepository localRepository;
        IDateServerRepository dateServerRepository;
        IConfiguracionRepository configRepository;
        /// <summary>
        /// Cleared at the start of save and filled with the full exception text. Callers read it
        /// through getLogErrores.
        /// </summary>
        String LOG_ERRORES;

        private RecepcionBupServices(ISqlConnectionDB sharedTransaction, IBoletinUnicoRepository localRepository, IBoletinUnicoRepository remoteRepository, IDateServerRepository dateServerRepository, IConfiguracionRepository configRepository)
        {
            this.remoteRepository = remoteRepository;
            this.sharedTransaction = sharedTransaction;
            this.localRepository = localRepository;
            this.dateServerRepository = dateServerRepository;
            this.configRepository = configRepository;
        }

        /// <summary>
        /// Checks only the local store.
        /// </summary>
        public bool exist(String UUID)
        {
            return localRepository.exist(UUID);
        }

        public IEnumerable<BoletinUnico> getFromRemote()
        {
            int sucursal = getNumeroSucursal();
            IEnumerable<BoletinUnico> boletines = remoteRepository.getBySucursal(sucursal);
            return boletines;
        }

        private int getNumeroSucursal()
        {
            int numeroSucursal = 0;
            Configuracion config = configRepository.getConfiguracion();
            numeroSucursal = config.ConfiguracionMultialmacen.AlmacenDefault;
            return numeroSucursal;
        }

        /// <summary>
        /// Returns true only when the local save and the remote update both succeed. The
        /// transaction is ended in every case, including rejected duplicates.
        /// </summary>
        public bool save(BoletinUnico boletin)
        {
            bool isSave = true;
            LOG_ERRORES = "";

            try
            {
                // Duplicates and empty bulletins throw before any write, so the rollback in
                // finally has nothing to undo.
                if (exist(boletin.UUID))
                {
                    throw new Exception("El boletin que intenta guardar ya existe.");
                }
                if (boletin.Productos.Count <= 0)
                {
                    throw new Exception("No existen productos para realizar esta acción.");
                }

                // A null server date makes date.Value throw, which leads to a rollback.
                DateTime? date = dateServerRepository.getDate();
                int numeroSucursal = getNumeroSucursal();                

                // The local save puts the new local Id into boletin.Id; the central bulletin is
                // marked by its own Id, and only after the local save succeeds.
                int idCentral = boletin.Id;
                isSave = isSave && localRepository.save(boletin, date.Value);
                boletin.Id = idCentral;
                // Runs only if the local save succeeded, because of the short-circuit &&.
                isSave = isSave && remoteRepository.updateAsProcesado(boletin, numeroSucursal);
            }
            catch (Exception ex)
            {
                isSave = false;
                this.LOG_ERRORES = ex.ToString();
                Console.WriteLine(String.Format("Ex: {0}", ex));
            }
            finally
            {
                if (isSave)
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

            return isSave;
        }

        public String getLogErrores()
        {
            return this.LOG_ERRORES;
        }

        public static RecepcionBupServices getInstance()
        {
            TransactionSqlConnectionDB sharedTransaction = new TransactionSqlConnectionDB();
            RecepcionBupServices service = new RecepcionBupServices(sharedTransaction,
                new SqlBoletinUnicoRepository(sharedTransaction), new SqlBoletinUnicoRemotoRepository(null),
                new SqlDateServerRepository(),
                new SqlConfiguracionRepository());
            return service;
        }
    }
}
