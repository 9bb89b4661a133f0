/*
 * Saves a sales quotation in one transaction. It reserves the next quotation folio and writes an
 * InfCli row for the customer, the header observation, a Bita row, each line with its own
 * observation, and the FACTC header. It then stores the control-table counters that were advanced
 * along the way. The writes share one success flag; the method commits when it stays true and
 * rolls back otherwise, then closes and reopens the connection. getInstance wires every repository
 * to one connection, which may be supplied by the caller.
 */
using System;
using Model.Abstract;
using Model.Concrete;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Helpers;
using Model.Shared;

namespace Model.Services
{
    public class CotizacionServices
    {
        #region Dependencies
        private ISqlConnectionDB sqlTransaction;
        private IFOLIOSFRepository folioRepository;
        private ITblControlFACTFRepository tblControlRepository;
        private IInfCliRepository infCliRepository;
        private  IOBS_DOCFRepository observacionRepository;
        private IBitaRepository bitaRepository;
        private IPAR_FACTCRepository parFactCRepository;
        private IFACTCRepository factCRepository;
        #endregion

        public CotizacionServices(
            ISqlConnectionDB sqlTransaction,
            IFOLIOSFRepository folioRepository,
            ITblControlFACTFRepository tablaControlRepository,
            IInfCliRepository infCliRepository,
            IOBS_DOCFRepository observacionRepository,
            IBitaRepository bitaRepository,
            IPAR_FACTCRepository parFactCRepository,
            IFACTCRepository factCRepository
        )
        {
            this.sqlTransaction = sqlTransaction;
            this.folioRepository = folioRepository;
            this.tblControlRepository = tablaControlRepository;
            this.infCliRepository = infCliRepository;
            this.observacionRepository = observacionRepository;
            this.bitaRepository = bitaRepository;
            this.parFactCRepository = parFactCRepository;
            this.factCRepository = factCRepository;
        }
        /// <summary>
        /// Cleared at the start of save and set to the full exception text, stack trace included,
        /// when a step throws.
        /// </summary>
        public string LOG_ERRORES;
        /// <summary>
        /// A null currentUser falls back to a user with Id 1. An empty line list throws before any
        /// folio is reserved, which gives a false result.
        /// </summary>
        public bool save(AltaCotizacionSae cotizacionSae,Usuario currentUser)
        {
            bool response = true;
            LOG_ERRORES = "";
            try
            {
                if(currentUser == null){
                    currentUser = new Usuario(){Id = 1,Name = "SISTEMAS"};
                }
                if (cotizacionSae.Partidas.Count <= 0)
                {
                    throw new Exception("No existen partidas.No se puede realizar esta acción.");
                }
                //Folio local
                FOLIOSF currentFolio = folioRepository.getUltimoFolio();
                // The folio is written with the local clock rather than a document date; its
                // result starts the success chain by plain assignment because nothing ran before
                // it.
                currentFolio.nextFolio();
                
                cotizacionSae.Folio = MyHelpers.setFormatClaveSae(currentFolio.ULT_DOC.ToString());
                response = folioRepository.updateFolio(currentFolio.ULT_DOC, DateTime.Now);
                
                //tblControl
                TblControlFACTF tblControlFactf = this.tblControlRepository.getTblControl();
                
                //Cliente(InForCli)
                ClienteSae cliente = cotizacionSae.ClienteSae;
                // UltimoDatoMostrador is advanced and used as the InfCli key; tblControlFactf is
                // the single object every counter is drawn from until the update at the end.
                tblControlFactf.UltimoDatoMostrador += 1;
                InfCli infCli = FactoryCotizacionService.getInfCli(cliente, tblControlFactf.UltimoDatoMostrador);
                response = response && infCliRepository.save(infCli);

                //Observacion Header
                int observacionClave = FactoryCommonFacturaService.saveObservacion(this.observacionRepository, cotizacionSae.Observacion,tblControlFactf);
                
                //Bitacora
                Bita bitacora = FactoryCotizacionService.getBita(cotizacionSae,
                    ++tblControlFactf.UltimaClaveBita,currentUser);
                response = response && bitaRepository.save(bitacora);
                foreach (AltaCotizacionSae_Partida p in cotizacionSae.Partidas)
                {
                    // Each line observation is saved through the same helper and the same
                    // tblControlFactf; its key goes into the line as a string.
                    int observacionClaveP =
                        FactoryCommonFacturaService.saveObservacion(this.observacionRepository, p.Observacion,tblControlFactf);
                    PAR_FACTC parFactC = FactoryCotizacionService.getPartFactC(cotizacionSae, p, observacionClaveP.ToString());
                    response = response && this.parFactCRepository.Save(parFactC);
                }

                // The header is built after the lines from the same tblControlFactf, so it
                // receives the counters as advanced by the line observations.
                FACTC factcCotizacion = FactoryCotizacionService.getFACTC(cotizacionSae, tblControlFactf, observacionClave);
                response = response && this.factCRepository.Save(factcCotizacion);

                //Actualizar tblControl
                response = response && this.tblControlRepository.update(tblControlFactf);
            }
            catch (Exception ex)
            {
                response = false;
                // Any exception, including the empty-lines check, yields a false result and a
                // rollback.
                LOG_ERRORES = ex.ToString();
                Console.WriteLine("Error: {0}", ex);
            }
            finally
            {
                //Save or delete all changes
                if (response)
                { 
                    this.sqlTransaction.commit();
                    this.sqlTransaction.close();
                    this.sqlTransaction.open();
                }
                else
                {
                    this.sqlTransaction.rollback();
                    this.sqlTransaction.close();
                    this.sqlTransaction.open();
                }
            }

            return response;
        }

        /// <summary>
        /// A passed-in transaction lets these repositories join a caller's connection, but save
        /// still commits or rolls back, closes and reopens that same connection itself.
        /// </summary>
        public static CotizacionServices getInstance(ISqlConnectionDB sharedTransaction = null)
        {
            if (sharedTransaction == null)
            {
                sharedTransaction = new TransactionSqlConnectionDB();
            }

            CotizacionServices cotizacionServices =
                new CotizacionServices(
                    sharedTransaction,
                    new SqlFOLIOSFRepository(TipoDocumentoFolioFactura.cotizacion, sharedTransaction),
                    new SqlTblControlFACTFRepository(sharedTransaction),
                    new SqlInfCliRepository(sharedTransaction),
                    new SqlOBS_DOCFRepository(sharedTransaction),
                    new SqlBitaRepository(sharedTransaction),
                    new SqlPAR_FACTCRepository(sharedTransaction),
                    new SqlFACTCRepository(sharedTransaction)        
                );
            return cotizacionServices;
        }
    }
}
