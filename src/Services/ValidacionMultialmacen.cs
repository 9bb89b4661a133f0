/*
 * Adjusts the stock of one article in one warehouse, the EXIST of the MULT row keyed by CVE_ART
 * and CVE_ALM, for incoming and outgoing movements. This happens only when the multi-warehouse
 * option is on in configuration. An existing local row is updated through multRepository on the
 * caller's transaction. The resulting row is then passed to the remote MultiInve repository.
 * Failures surface only as exceptions or console messages.
 */
using Model.Abstract;
using Model.ConcreteSae7;
using Model.Concrete;
using Model.Entities;
using Model.Shared;
using System;

namespace Model.Services
{
    public class ValidacionMultialmacen
    {
        IMULTRepository multRepository;
        IMultiInveRepository localMultiInveRepository;
        IMultiInveRepository remoteMultiInveRepository;
        IConfiguracionRepository configuracionRepository;

        /// <summary>
        /// Read once in the constructor, where a null ConfiguracionMultialmacen counts as off. This
        /// instance does not see later configuration changes.
        /// </summary>
        bool isMultialmacenActivado;

        private ValidacionMultialmacen(IMULTRepository multRepository, IMultiInveRepository localMultiInveRepository, IMultiInveRepository remoteMultiInveRepository, IConfiguracionRepository configuracionRepository)
        {
            this.multRepository = multRepository;
            this.localMultiInveRepository = localMultiInveRepository;
            this.remoteMultiInveRepository = remoteMultiInveRepository;
            this.configuracionRepository = configuracionRepository;
            this.isMultialmacenActivado = configuracionRepository.getConfiguracion().ConfiguracionMultialmacen?.IsMultialmacenActivado ?? false;
        }

        /// <summary>
        /// cantidad is added to EXIST. When disabled, this does nothing and returns true. isOk is
        /// never set to false.
        /// </summary>
        public bool updateMultialmacen_Entrada(String cveArticulo, float cantidad, int numeroAlmacen)
        {
            bool isOk = true;
            if (this.isMultialmacenActivado)
            {
                MULT mult = this.retrieveMult(cveArticulo, numeroAlmacen);
                if (mult == null)
                {
                    Console.WriteLine(String.Format("No existe el articulo [{0}] en el almacen [{1}]", cveArticulo, numeroAlmacen));
                    // The new MULT starts at cantidad and is not written through multRepository;
                    // only the remote update below receives it.
                    mult = new MULT
                    {
                        CVE_ART = cveArticulo,
                        CVE_ALM = numeroAlmacen,
                        EXIST = cantidad
                    };
                }
                else
                {
                    mult.EXIST = mult.EXIST + cantidad;
                    multRepository.update(mult);
                }

                // Runs for new and existing rows alike and sends the row with its updated EXIST.
                remoteMultiInveRepository.updateExist(mult);
            }

            return isOk;
        }

        /// <summary>
        /// Same as the Entrada version, but cantidad is taken off EXIST, plus a negative-stock check
        /// on existing rows. The check only writes to the console and never blocks the update.
        /// </summary>
        public bool updateMultialmacen_Salida(String cveArticulo, float cantidad, int numeroAlmacen)
        {
            bool isOk = true;
            if (this.isMultialmacenActivado)
            {
                MULT mult = this.retrieveMult(cveArticulo, numeroAlmacen);
                if (mult == null)
                {
                    Console.WriteLine(String.Format("No existe el articulo [{0}] en el almacen [{1}]", cveArticulo, numeroAlmacen));
                    // With no local row, stock starts negative: cantidad 4 gives EXIST -4, and
                    // validarSalida is not called for it.
                    mult = new MULT
                    {
                        CVE_ART = cveArticulo,
                        CVE_ALM = numeroAlmacen,
                        EXIST = -cantidad
                    };
                }
                else
                {
                    // EXIST 10 minus cantidad 12 gives -2. The local row is updated first, and
                    // validarSalida then only prints.
                    mult.EXIST = mult.EXIST - cantidad;
                    multRepository.update(mult);
                    this.validarSalida(mult.EXIST, cveArticulo);
                }

                remoteMultiInveRepository.updateExist(mult);
            }

            return isOk;
        }

        /// <summary>
        /// Prints its own message on a miss, and the callers print a second one before building the
        /// new row.
        /// </summary>
        private MULT retrieveMult(String cveArticulo, int numeroAlmacen)
        {
            MULT multi = multRepository.getBy(cveArticulo, numeroAlmacen);
            if (multi == null)
            {
                Console.WriteLine(String.Format("El articulo '{0}' no existe en la tabla Mult. Revise que tenga dado de alta este articulo en su almacen {1}", cveArticulo, numeroAlmacen));
            }

            return multi;
        }

        private void validarSalida(float existencia, String cveArticulo)
        {
            // The check is strictly below zero, so an EXIST of exactly 0 prints nothing.
            if (existencia < 0)
            {
                Console.WriteLine("La existencia no puede ser cero");
            }
        }

        /// <summary>
        /// The local MULT and MultiInve repositories use the caller's transaction, so committing
        /// these updates is the caller's job. The remote repository gets null instead, and the
        /// constructor reads the configuration here.
        /// </summary>
        public static ValidacionMultialmacen getInstance(ISqlConnectionDB sharedTransaction)
        {
            IConfiguracionRepository configuracionRepository = new SqlConfiguracionRepository();

            ValidacionMultialmacen validacionMultAlmacen;
            validacionMultAlmacen = new ValidacionMultialmacen(
                            new SqlMULTRepository(sharedTransaction),
                            new SqlMultiInveRepository(sharedTransaction),
                            new SqlRemoteMultiInveRepository(null), configuracionRepository);

            return validacionMultAlmacen;
        }
    }
}
