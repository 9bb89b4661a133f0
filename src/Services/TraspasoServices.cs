/*
 * Records stock transfers between warehouses inside one shared SQL transaction. saveSalida takes
 * each line's quantity out of stock, saveEntrada receives a pending transfer into stock,
 * cancelSalida returns an exit's quantities, and getTraspasosBy lists transfers by destination
 * warehouse and dates. The three writers follow one path. They validate and bump the kardex folio
 * in the control table. For each line they adjust Inve stock, adjust per-warehouse stock through
 * ValidacionMultialmacen and write a kardex movement. Then they persist the counters and save or
 * mark the document in a local and a remote repository. Errors become a false result with the
 * message in LOG_ERRORES, and the connection is committed or rolled back, then closed and
 * reopened.
 */
using Model.Abstract;
using Model.ConcreteSae7;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Services
{
    public class TraspasoServices
    {
        /// <summary>
        /// This shared connection ends every public operation with a commit or rollback followed by
        /// close and open. The repositories built by getInstance write through it, so its outcome
        /// decides whether their writes stay.
        /// </summary>
        ISqlConnectionDB sqlTransaction;
        ITblControlFACTFRepository tblControlRepository;
        IInveRepository inveRepository;
        IKardexSae7Repository kardexRepository;
        /// <summary>
        /// The local and remote transfer repositories share one interface. The local one is asked
        /// for save, exist, updateAsCancel and getByDateRange; the remote one receives the same
        /// document through save, update and updateAsCancel.
        /// </summary>
        IAltaTraspasoSaeRepository traspasoLocalRepository;
        IAltaTraspasoSaeRepository traspasoRemotoRepository;
        IDateServerRepository dateServerRepository;
        IConfiguracionModuloTraspasosRepository configModuloRepository;
        IRegistroHistorialInveRepository historialInveRepository;
        IRegistroHistorialMinveRepository historialMinveRepository;

        /// <summary>
        /// Holds the message of the last exception caught by a save or cancel and is reset near the
        /// start of each. A false result caused by a repository returning false leaves it empty,
        /// and getTraspasosBy does not set it.
        /// </summary>
        public String LOG_ERRORES;

        public TraspasoServices(ISqlConnectionDB sqlTransaction,
            ITblControlFACTFRepository tblControlRepository,
            IInveRepository inveRepository,
            IKardexSae7Repository kardexRepository,
            IAltaTraspasoSaeRepository traspasoLocalRepository,
            IAltaTraspasoSaeRepository traspasoRemotoRepository,
            IDateServerRepository dateServerRepository,
            IConfiguracionModuloTraspasosRepository configModuloRepository,
            IRegistroHistorialInveRepository historialInveRepository,
            IRegistroHistorialMinveRepository historialMinveRepository)
        {
            this.sqlTransaction = sqlTransaction;
            this.tblControlRepository = tblControlRepository;
            this.inveRepository = inveRepository;
            this.kardexRepository = kardexRepository;
            this.traspasoLocalRepository = traspasoLocalRepository;
            this.traspasoRemotoRepository = traspasoRemotoRepository;
            this.dateServerRepository = dateServerRepository;
            this.configModuloRepository = configModuloRepository;
            this.historialInveRepository = historialInveRepository;
            this.historialMinveRepository = historialMinveRepository;
            LOG_ERRORES = "";
        }

        /// <summary>
        /// Takes a transfer's lines out of stock and records the transfer. With isAutoConclusive
        /// false, nothing is committed or rolled back here; the caller must pass the result to
        /// finalizeTransaction to conclude the shared transaction.
        /// </summary>
        public bool saveSalida(AltaTraspasoSae traspasoSae, bool isAutoConclusive = true)
        {
            DateTime? fecha = dateServerRepository.getDate();
            ValidacionMultialmacen validMultialmacen = ValidacionMultialmacen.getInstance(sqlTransaction);

            // This check runs before any write, so an empty document throws straight to the
            // caller.
            if (traspasoSae.Partidas.Count == 0)
            {
                throw new Exception("Error. No existen partidas para realizar la transaccion.");
            }

            // Every step below is chained with &&, so once a repository returns false the later
            // repository calls are not made, and the false result leads to a rollback.
            bool resultado = true;
            LOG_ERRORES = "";

            TblControlFACTF tblControl = tblControlRepository.getTblControl();
            // UltimoFolioKardex grows once per document, so all kardex rows of this transfer share
            // one folio, while UltimoMovimientoKardex grows once per line.
            tblControl.UltimoFolioKardex++;
            resultado = resultado && tblControlRepository.update(tblControl);


            var config = configModuloRepository.getFirst();
            if (config == null)
            {
                throw new Exception("Configure el folio para continuar.");
            }


            try
            {
                traspasoSae.FechaProcesado = fecha.Value;
                // The folio is read here; ConsecutivoFolio is advanced after the loop and saved
                // only if every earlier step returned true.
                traspasoSae.FolioDocumento = config.getFolio(false);


                // IndexPartida numbers the lines from 1 in document order.
                int index = 0;
                foreach (AltaTraspasoSae_Partida partida in traspasoSae.Partidas)
                {
                    //Se obton la existencia actual del producto a transferir
                    Inve inveProducto = inveRepository.existenciaBy(partida.Producto);
                    partida.TipoProducto = inveProducto.TIPO_ELE;
                    partida.IndexPartida = ++index;



                    //Guardamos la cantidad con la que cuenta el producto antes de ajustar el inventario
                    partida.Existencia = inveProducto.EXIST;


                    //Se realiza la resta del inventario
                    inveProducto.EXIST = inveProducto.EXIST - partida.Cantidad;

                    // Example: EXIST 5 and Cantidad 8 give -3, so this throws before anything is
                    // written for that line. The catch turns it into false with this text in
                    // LOG_ERRORES, and concluding with false rolls back what was written before.
                    if (inveProducto.EXIST < 0)
                    {
                        throw new Exception($"[{partida.Producto}-{partida.Descripcion}].El inventario no puede tener un valor negativo. Revise que la cantidad de los articulos no exceda el inventario.\n");
                    }

                    // The line's warehouse gives up the moved quantity.
                    validMultialmacen.updateMultialmacen_Salida(partida.Producto, partida.Cantidad, partida.NumeroAlmacen);

                    //Actualizamos la tabla inveSae
                    resultado = resultado && inveRepository.updateExistencia(inveProducto);


                    tblControl.UltimoMovimientoKardex++;
                    //Generar el kardex de la operacion
                    KardexSae7 kardex = FactoryTraspasoServices.getKardexSalida(traspasoSae, partida, inveProducto.EXIST, tblControl.UltimoMovimientoKardex, tblControl.UltimoFolioKardex);
                    // The kardex row takes the stock after subtraction and the counters just
                    // advanced. With UltimoMovimientoKardex at 100, a three-line transfer writes
                    // movements 101, 102 and 103 under the same folio.
                    resultado = resultado && kardexRepository.save(kardex);

                    // The history gets a snapshot of the product after its stock update, and the
                    // same kardex row is also written to the movement history.
                    RegistroHistorialInve inveHisto = FactoryFacturaRemisionService.getInveHistorial(inveProducto);
                    resultado = resultado && historialInveRepository.save(inveHisto);


                    resultado = resultado && historialMinveRepository.save(kardex);

                }

                // The counters are written again after the loop so the table ends at the last
                // movement number used.
                resultado = resultado && tblControlRepository.update(tblControl);
                System.Console.WriteLine("Tablas anteriores: " + resultado.ToString());

                // The document is saved locally with FechaProcesado, FolioDocumento, and each
                // line's index, type and previous stock filled in by the steps above.
                resultado = resultado && traspasoLocalRepository.save(traspasoSae);
                System.Console.WriteLine("Traspaso local:" + resultado.ToString());


                config.ConsecutivoFolio++;

                resultado = resultado && configModuloRepository.update(config);
                System.Console.WriteLine("Traspaso remoto:" + resultado.ToString());



                // The remote save comes last; if it returns false, the writes made through the
                // shared connection are rolled back when the call concludes.
                resultado = resultado && traspasoRemotoRepository.save(traspasoSae);
                System.Console.WriteLine("Traspaso remoto Pos:" + resultado.ToString());

            }
            catch (Exception e)
            {
                resultado = false;
                LOG_ERRORES = e.Message;
                System.Console.WriteLine("Error: {0}", e);
            }
            finally
            {
                // The transaction is concluded here only when asked; otherwise it stays open for
                // the caller.
                if (isAutoConclusive)
                        finalizeTransaction(resultado);


            }

            return resultado;
        }

        /// <summary>
        /// Conclusión de operación atómica.
        /// </summary>
        public void finalizeTransaction(bool isSave)
        {

            // Commit or rollback ends the shared transaction, and the close and open that follow
            // leave the same connection object open for this service's next operation.
            if (isSave)
            {
                sqlTransaction.commit();
                sqlTransaction.close();
                sqlTransaction.open();
            }
            else
            {
                sqlTransaction.rollback();
                sqlTransaction.close();
                sqlTransaction.open();
            }
        }

        /// <summary>
        /// Guardar traspaso de entrada
        /// </summary>
        public bool saveEntrada(AltaTraspasoSae traspasoSae)
        {
            DateTime? fecha = dateServerRepository.getDate();
            ValidacionMultialmacen validMultialmacen = ValidacionMultialmacen.getInstance(sqlTransaction);

            bool resultado = true;
            LOG_ERRORES = "";



            try
            {

                // This runs inside the try, so a failure reading or updating the counters is
                // caught, logged in LOG_ERRORES and rolled back like any later failure.
                TblControlFACTF tblControl = tblControlRepository.getTblControl();
                tblControl.UltimoFolioKardex++;
                resultado = resultado && tblControlRepository.update(tblControl);

                
                var config = configModuloRepository.getFirst();
                // FolioDocumento must be set before the exist check below, which looks the
                // document up by its UUID together with this folio.
                traspasoSae.FolioDocumento = config.getFolio(true);


                if (traspasoSae.Partidas.Count == 0)
                {
                    throw new Exception("No existen partidas para realizar la transaccion.");
                }

                // Only a document still in transit can be received; once it is received,
                // ProcesadoConExito is set and the remote record is updated.
                if(!traspasoSae.HasEstatusPending())
                {
                    throw new Exception("El documento ya no se encuentra en transito. No es posible realizar esta transaccion.");
                }

                // Guards against receiving the same document twice.
                if(traspasoLocalRepository.exist(traspasoSae.UUID, traspasoSae.FolioDocumento))
                {
                    throw new Exception("El documento ya ha sido procesado con anterioridad");
                }

                traspasoSae.FechaProcesado = fecha.Value;
                int index = 0;
                foreach (AltaTraspasoSae_Partida partida in traspasoSae.Partidas)
                {
                    Console.WriteLine(index + 1 + " de " + traspasoSae.Partidas.Count);
                    Console.WriteLine(partida.Producto);

                    //Se obton la existencia actual del producto a transferir
                    Inve inveProducto = inveRepository.existenciaBy(partida.Producto);

                    //Si el producto no existe en el inventario solo retorna false
                    if (inveProducto == null)
                    {
                        throw new Exception(string.Format("El producto [{0}] No existe en el inventario.", partida.Producto));
                    }

                    //Tipo del producto
                    partida.TipoProducto = inveProducto.TIPO_ELE;
                    partida.IndexPartida = ++index;


                    //Guardamos la cantidad con la que cuenta el producto antes de ajustar el inventario
                    partida.Existencia = inveProducto.EXIST;

                    //Se realiza la suma del inventario
                    inveProducto.EXIST = inveProducto.EXIST + partida.Cantidad;

                    
                    // Stock for the destination warehouse of the whole document, not the line's
                    // own warehouse; it takes in the moved quantity, as exit gives it up.
                    validMultialmacen.updateMultialmacen_Entrada(partida.Producto, partida.Cantidad, traspasoSae.NumeroAlmacenDestino);

                     
                    tblControl.UltimoMovimientoKardex++;
                    // The whole product is passed, with EXIST already including this line and the
                    // costs still at their previous values; the new average cost is read back from
                    // the kardex below.
                    KardexSae7 kardex = FactoryTraspasoServices.getKardexEntrada(traspasoSae, partida, inveProducto, tblControl.UltimoMovimientoKardex, tblControl.UltimoFolioKardex);

                    Console.WriteLine("Save kardex ant" + resultado.ToString());
                    resultado = resultado && kardexRepository.save(kardex);
                    Console.WriteLine("Save kardex pos" + resultado.ToString());
                     

                    //Actualizamos costos
                    inveProducto.COSTO_PROM = kardex.COSTO_PROM_FIN;
                    // The last cost becomes this line's unit cost, and the last purchase date
                    // becomes the server date, formatted by ToShortDateString in the current
                    // culture.
                    inveProducto.ULT_COSTO = partida.CostoPorUnidad;
                    inveProducto.FCH_ULTCOM = fecha.Value.ToShortDateString();

                    //Actualizamos la tabla inveSae
                    resultado = resultado && inveRepository.updateExistenciaTraspaso(inveProducto);


                    // The history snapshot is taken after both the costs and the stock are
                    // updated.
                    RegistroHistorialInve invePos = FactoryFacturaDevolucionService.getInveHistorial(inveProducto);
                    resultado = resultado && historialInveRepository.save(invePos);

                    resultado = resultado && historialMinveRepository.save(kardex);
                }

                resultado = resultado && tblControlRepository.update(tblControl);
                
                Console.WriteLine("Traspaso local ant: " + resultado.ToString());
                resultado = resultado && traspasoLocalRepository.save(traspasoSae);
                Console.WriteLine("Traspaso local pos: " + resultado.ToString());

               

                Console.WriteLine("Traspaso: " + traspasoSae);
                // This flag is set before the remote update so the remote record carries the
                // successful receipt.
                traspasoSae.ProcesadoConExito = true;
                Console.WriteLine("Traspaso remoto ant: " + resultado.ToString());
                resultado = resultado && traspasoRemotoRepository.update(traspasoSae);
                Console.WriteLine("Traspaso remoto pos: " + resultado.ToString());


                // As in saveSalida, the folio counter is saved only if every earlier step returned
                // true.
                config.ConsecutivoFolio++;
                resultado = resultado && configModuloRepository.update(config);
                Console.WriteLine("Configuracion del modulo: " + resultado.ToString());
            }
            catch (Exception e)
            {
                resultado = false;
                LOG_ERRORES = e.Message;
                Console.WriteLine("Error: {0}", e);
            }
            finally
            {
                Console.WriteLine(resultado);

                // This is the same conclusion as finalizeTransaction; receiving always concludes
                // the transaction itself.
                if(resultado)
                {
                    sqlTransaction.commit();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }else
                {
                    sqlTransaction.rollback();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }

            }

            return resultado;
        }

        public bool cancelSalida(AltaTraspasoSae traspasoSae)
        {
            bool resultado = true;

            LOG_ERRORES = "";

            try
            {

                // Received or already cancelled transfers are refused before any read or write,
                // and the catch rolls the open transaction back.
                if (traspasoSae.HasEstatusSuccess()) throw new Exception("No se puede cancelar un traspaso que ha sido recibido.");

                if (traspasoSae.HasEstatusCancel()) throw new Exception("No se puede cancelar un traspaso que ya ha sido cancelado.");

                DateTime? fecha = dateServerRepository.getDate();
                ValidacionMultialmacen validMultialmacen = ValidacionMultialmacen.getInstance(sqlTransaction);

                if (traspasoSae.Partidas.Count == 0)
                {
                    throw new Exception("Error. No existen partidas para realizar la transaccion.");
                }

                TblControlFACTF tblControl = tblControlRepository.getTblControl();
                traspasoSae.FechaProcesado = fecha.Value;

                // The cancellation gets its own kardex folio, separate from the exit's.
                tblControl.UltimoFolioKardex++;
                resultado = resultado && tblControlRepository.update(tblControl);


                int index = 0;
                foreach (AltaTraspasoSae_Partida partida in traspasoSae.Partidas)
                {

                    //Se obton la existencia actual del producto a transferir
                    Inve inveProducto = inveRepository.existenciaBy(partida.Producto);
                    //Tipo del producto
                    partida.TipoProducto = inveProducto.TIPO_ELE;
                    partida.IndexPartida = ++index;

                    //Guardamos la cantidad con la que cuenta el producto antes de ajustar el inventario
                    partida.Existencia = inveProducto.EXIST;

                    //Se realiza la suma del inventario
                    inveProducto.EXIST = inveProducto.EXIST + partida.Cantidad;

                    // Stock only grows here, so this fires only when the stored stock plus the
                    // quantity is still negative; for example, EXIST -10 with Cantidad 4 gives -6.
                    if (inveProducto.EXIST < 0)
                    {
                        throw new Exception("El inventario no puede tener un valor negativo. Revise la cantidad facturada y el inventario.\n");
                    }

                    // Gives the line's own warehouse, the one saveSalida subtracted from, the
                    // quantity back.
                    validMultialmacen.updateMultialmacen_Entrada(partida.Producto, partida.Cantidad, partida.NumeroAlmacen);

                    //Actualizamos la tabla inveSae
                    resultado = resultado && inveRepository.updateExistencia(inveProducto);


                    //Generar el kardex de la operacion
                    tblControl.UltimoMovimientoKardex++;
                    // Only the kardex is written per line here; a cancellation saves no history
                    // records and consumes no folio.
                    KardexSae7 kardex = FactoryTraspasoServices.getKardexCancelSalida(traspasoSae, partida, inveProducto.EXIST, tblControl.UltimoMovimientoKardex, tblControl.UltimoFolioKardex);
                    resultado = resultado && kardexRepository.save(kardex);

                }

                resultado = resultado && tblControlRepository.update(tblControl);
                
                // Cancel is set before both updateAsCancel calls so that each repository receives
                // it.
                traspasoSae.Cancel = true;
                resultado = resultado && traspasoLocalRepository.updateAsCancel(traspasoSae);
                resultado = resultado && traspasoRemotoRepository.updateAsCancel(traspasoSae);


            }
            catch (Exception e)
            {
                resultado = false;
                LOG_ERRORES = e.Message;
                Console.WriteLine("Error: {0}", e);
            }
            finally
            {
                if(resultado)
                {
                    // Estatus changes only on success, so a failed cancel leaves the document's
                    // status as it was.
                    traspasoSae.Estatus = AltaTraspasoSae.E_CANCEL;
                    sqlTransaction.commit();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }
                else
                {
                    sqlTransaction.rollback();
                    sqlTransaction.close();
                    sqlTransaction.open();

                }

            }


            return resultado;
        }

        public IEnumerable<AltaTraspasoSae> getTraspasosBy(int almacenDestino, DateTime from, DateTime to)
        {
            List<AltaTraspasoSae> resultado = null;


            bool success = true;

            try
            {
                from = MyHelpers.SetTimeStart(from);
                to = MyHelpers.SetTimeEnd(to);
                // ToList runs the query inside the try, so errors while reading are caught here,
                // and the transaction is concluded before the list is returned.
                resultado = traspasoLocalRepository.getByDateRange(almacenDestino, from, to).ToList();
            }catch(Exception e)
            {
                success = false;
                Console.WriteLine(string.Format("Error {0}", e));
            }finally
            {
                // Even a read concludes the shared transaction, committing on success and rolling
                // back on failure.
                if (success)
                {
                    sqlTransaction.commit();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }else
                {
                    sqlTransaction.rollback();
                    sqlTransaction.close();
                    sqlTransaction.open();
                }
            }




            // Returns null when the query failed, and otherwise the materialized list, which may
            // be empty.
            return resultado;
        }


        public static TraspasoServices getInstance()
        {
            // The repositories given sql share this one connection, so the commit or rollback at
            // the end of each call applies to all their writes together.
            TransactionSqlConnectionDB sql = new TransactionSqlConnectionDB();

            TraspasoServices ts = new TraspasoServices(sql,
                new SqlTblControlFACTFRepository(sql),
                new Model.Concrete.SqlInveRepository(sql),
                new SqlKardexSae7Repository(sql),
                new Model.Concrete.SqlAltaTraspasoSaeRepository(sql),
                new Model.Concrete.SqlAltaTraspasoNotificacionesSaeRepository(null),
                new SqlDateServerRepository(),
                new Model.Concrete.SqlConfiguracionModuloTraspasosRepository(sql),
                new Model.Concrete.SqlRegistroHistorialInveRepository(sql),
                new Model.Concrete.SqlRegistroHistorialMinveRepository(sql)
                );

            return ts;
        }







    }
}
