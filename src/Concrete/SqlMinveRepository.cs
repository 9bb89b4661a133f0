/*
 * Builds a cost and sales report from inventory-movement tables, either per article or as a single
 * summary row for a product line. getBy runs grouped queries for sale cost and net sale, then for
 * three more cost kinds (Md, Ci, Falt). Each runs in two passes, and the second pass, which
 * selects concept codes 4 and 2, is subtracted from the first. The cost lists are merged into the
 * sales list by article key, sorted, given supplier, family, stock and line, and closed with a
 * total row. getGroupBy instead sends one SELECT of scalar subqueries, and readCostos folds its
 * four columns per measure into one value.
 */
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Concrete
{
    /// <summary>
    /// Holds no fields, so all state lives in the lists and Minve objects passed between the
    /// private steps of one call, and each query opens its own SqlConnectionDB.
    /// </summary>
    public class SqlMinveRepository : IMinveRepository
    {

        #region IMinveRepository

        /// <summary>
        /// Returns one Minve whose fields are totals for every article whose LIN_PROD contains
        /// clave. clave must be non-null because the query builder calls Trim on it.
        /// </summary>
        public Minve getGroupBy(ConfiguracionRVU config, DateTime from, DateTime to, string clave)
        {
            // Both bounds go through MyHelpers.addTimeSpan, and to gets an extra 23:59:59 span.
            // The adjusted values are what toFormatSAE writes into the inclusive FECHA_DOCU range
            // (>= and <=) of every subquery.
            from = MyHelpers.addTimeSpan(from,
                                        new TimeSpan(0, 0, 0));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(0, 0, 0));
            to = MyHelpers.addTimeSpan(to, new TimeSpan(23, 59, 59));
            // The Minve starts with default values, so it comes back unchanged if the query yields
            // no row.
            Minve minve = new Minve();

            string query = querySelectCostosGroup(config, clave, from, to);
            SqlConnectionDB conexion = new SqlConnectionDB();
            // The query is a single SELECT of scalar subqueries, so the callback is expected to
            // run once and fill the Minve in place.
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                // The Exist column is read first but replaced at once by the per-article sum from
                // setExistenciasDepto, which applies the client and concept filters that the Exist
                // subquery lacks.
                minve.Existencia = MyHelpers.parseToInt(dataReader, "Exist", 0);
                minve.Existencia = setExistenciasDepto(clave, from, to);
                // Each measure is combined from its four concept-code columns, as traced in
                // readCostos.
                readCostos(minve, dataReader);

            });

            return minve;
        }

        /// <summary>
        /// Sums one MIN(EXIST) value per article matched by queryExistenciasDepto. For example, two
        /// articles with minimums 10 and 4 give 14. With no rows the result stays 0.
        /// </summary>
        private float setExistenciasDepto(string clave,
                                  DateTime from, DateTime to)
        {
            string query = queryExistenciasDepto(clave, from, to);
            SqlConnectionDB conexion = new SqlConnectionDB();
            float existencias = 0;
            // The query groups by article, so each callback invocation carries one article's
            // minimum stock and adds it to the running float.
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                float exist = MyHelpers.parseToFloat(dataReader, "EXISTENCIA", 0);
                existencias += exist;

            });
            return existencias;
        }

        /// <summary>
        /// Produces the per-article report, sorted by Clave, with a total row appended last. The
        /// order of the steps matters: sales must be read first because the three merge steps
        /// update those rows by article key and only append articles the sales list lacks.
        /// </summary>
        public IEnumerable<Minve> getBy(
            ConfiguracionRVU config,
            DateTime from, DateTime to,
            FiltroRvu filtro)
        {
            //Se corrige for time strings
            from = MyHelpers.addTimeSpan(from,
                                       new TimeSpan(0, 0, 0));
            // to gets the same 23:59:59 treatment as in getGroupBy, so every query in the chain
            // shares the same inclusive date window.
            to = MyHelpers.addTimeSpan(to,
                                       new TimeSpan(0, 0, 0));

            to = MyHelpers.addTimeSpan(to,
                                       new TimeSpan(23, 59, 59));


            List<Minve> minves = new List<Minve>();

            // Fills minves with sale cost, net sale and quantity per article, already reduced by
            // the concept 4 and 2 movements.
            obtenerCtoVentaYVtaNeta(minves, config, from, to, filtro);
            // Md, Ci and Falt costs are merged in turn. A cost row for an existing article
            // overwrites that article's Descripcion and Linea, so the last merge with a match
            // decides them.
            fusionarCtoMd(minves, config, from, to, filtro);
            fusionarCtoCi(minves, config, from, to, filtro);
            fusionarCtoFalt(minves, config, from, to, filtro);

            // Sorting happens after all merges because merged-in articles are appended at the end
            // of the list. Equal keys keep their relative order because OrderBy is stable.
            minves = minves.OrderBy(m => m.Clave).ToList();
            
            // Runs two queries per article (supplier/family through the repository, then stock)
            // and possibly a third for the line, so the cost grows linearly with the number of
            // articles.
            foreach (Minve m in minves)
            {
                setProveedorFamilia(m, from, to);
                // Linea already holds at most two characters from earlier extraction. Passing a
                // two-character value through extraerLinea again gives an empty string (length
                // below 3), which sends such rows to getLinea below.
                m.Linea = extraerLinea(m.Linea);
                if (string.IsNullOrEmpty(m.Linea))
                {
                    m.Linea = getLinea(m.Clave);
                }
            }
            // getTotal sums the list before its row is added, so the total never counts itself.
            // Adding it after sorting keeps it last.
            minves.Add(getTotal(minves));


            return minves;
        }

        /// <summary>
        /// Looks up LIN_PROD for one article in the INVE table and returns the same two-character
        /// slice that extraerLinea takes. It returns an empty string when there is no row or the
        /// query fails.
        /// </summary>
        private string getLinea(string clave) {

            string linea = "";
            // Any exception is written to the console and swallowed, so a failed lookup yields an
            // empty line instead of aborting the whole report loop.
            try
            {
                string table_minve = FormatTableDatabase.getTableSae("INVE");
                // The article key is matched exactly, without LTRIM, unlike the filters in the
                // grouped queries. Single quotes in it are doubled by escaparSql.
                string query = String.Format(@"SELECT LIN_PROD FROM {0} WHERE CVE_ART='{1}'", table_minve, escaparSql(clave));
                SqlConnectionDB conexion = new SqlConnectionDB();
                conexion.query(query, (System.Data.IDataReader dataReader) =>
                {
                    linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
                    linea = extraerLinea(linea);

                });
            }
            catch (Exception ex){
                // The exception is only printed, and linea keeps whatever value it had when the
                // failure happened.
                Console.WriteLine(ex);
            }
            return linea;

        }
        #endregion

        #region privates observador

        /// <summary>
        /// Adds one Minve per article from the sales query, then subtracts the concept 4 and 2
        /// totals of the same client. For example, cto_vta 500 minus 120 gives 380, and the same
        /// subtraction applies to Vta_neta and Cant.
        /// </summary>
        private void obtenerCtoVentaYVtaNeta(List<Minve> minves,
                                             ConfiguracionRVU config,
                                            DateTime from,
                                            DateTime to,
                                            FiltroRvu filtro)
        {

            string query = querySelect(config, from,
                                            to, filtro);

            SqlConnectionDB conexion = new SqlConnectionDB();
            // readMinve builds each row in callback order, which follows the query's ORDER BY on
            // the article key.
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {

                Minve minve = readMinve(dataReader, from, to);
                minves.Add(minve);

            });


            //Segunda fase de vta_neta y cto_vta
            query = querySelectNegative(config, from,
                                         to, filtro);
            // The second result set is collected separately so that it can be matched against the
            // completed first list.
            List<Minve> minvesNagativos = new List<Minve>();
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {

                Minve minve = readMinve(dataReader, from, to);
                minvesNagativos.Add(minve);

            });

            // Articles that only appear among the concept 4/2 rows are dropped here. The cost
            // methods instead append such rows with a negated cost.
            foreach (Minve minve in minvesNagativos)
            {
                // Matching uses ordinal string equality, so keys that differ only in leading
                // spaces or case do not match, although the SQL join compares them
                // case-insensitively.
                Minve m = minves.Where(_m => _m.Clave == minve.Clave).FirstOrDefault();
                if (m != null)
                {
                    // The subtraction assumes the second query reports these movements with
                    // positive amounts. If they came back negative, the subtraction would increase
                    // the totals.
                    m.Cto_vta = m.Cto_vta - minve.Cto_vta;
                    m.Vta_neta = m.Vta_neta - minve.Vta_neta;
                    m.Cant = m.Cant - minve.Cant;

                }

            }

        }

        /// <summary>
        /// Overwrites the Proveedor and Familia values that readMinve set with the repository's
        /// ClaveProv and CatProv, then sets Existencia from a per-article stock query.
        /// </summary>
        private void setProveedorFamilia(Minve minve, DateTime from,
                                DateTime to)
        {
            // A new repository is created for every article. The result pf is dereferenced
            // directly, so getBy depends on the repository returning an object for each key.
            SqlProveedorFamiliaRepository repo = new SqlProveedorFamiliaRepository();
            ProveedorFamilia pf = repo.getBy(minve.Clave);
            minve.Proveedor = pf.ClaveProv;
            minve.Familia = pf.CatProv;
            // The stock query is limited to the same date range, so an article with no movement in
            // range returns no row and keeps its previous Existencia.
            string query = queryExistencia(minve.Clave, from, to);
            SqlConnectionDB conexion = new SqlConnectionDB();

            // When the query returns several rows, each one overwrites Existencia, so the value
            // from the last row is the one that remains.
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                minve.Existencia = MyHelpers.parseToFloat(dataReader, "EXISTENCIA", 0);

            });
        }

        /// <summary>
        /// Builds the closing row by summing every numeric field over the list. An empty list gives
        /// a row of zeros.
        /// </summary>
        private Minve getTotal(List<Minve> minves)
        {
            Minve minve = new Minve();
            // The placeholder key and fixed description mark this row as the department total for
            // whoever renders the list.
            minve.Clave = "????";
            minve.Descripcion = "Total departamento: ";
            minve.Cant = minves.Sum(m => m.Cant);
            minve.Cto_vta = minves.Sum(m => m.Cto_vta);
            minve.Cto_md = minves.Sum(m => m.Cto_md);
            minve.Cto_ci = minves.Sum(m => m.Cto_ci);
            minve.Cto_falt = minves.Sum(m => m.Cto_falt);
            minve.Vta_neta = minves.Sum(m => m.Vta_neta);
            minve.Familia = "";
            minve.Proveedor = "";
            // Existencia is summed like the money fields, so the total stock is the sum of each
            // article's last-read stock.
            minve.Existencia = minves.Sum(m => m.Existencia);
            return minve;
        }
        /// <summary>
        /// Merges Md costs into minves by article key. A matching row gets Descripcion, Linea and
        /// Cto_md from the cost row, and an unmatched cost row is appended as a new article with
        /// zero sale figures.
        /// </summary>
        private void fusionarCtoMd(List<Minve> minves,
                                   ConfiguracionRVU config,
                                   DateTime from, DateTime to,
                                   FiltroRvu filtro) {
            // getCtoMd has already netted the concept 4/2 Md rows, so the list holds final Md
            // costs per article.
            List<Minve> ctos = getCtoMd(config, from, to, filtro);
            foreach (Minve m in ctos)
            {
                // A linear search per cost row, so the merge is quadratic in the number of
                // articles. Only the first match is updated.
                Minve existe = minves.Where(_m => _m.Clave.Equals(m.Clave)).FirstOrDefault();
                if (existe != null)
                {
                    // Assigning Clave is a no-op because it equals the matched key, while
                    // Descripcion and Linea really are replaced.
                    existe.Clave = m.Clave;
                    existe.Descripcion = m.Descripcion;
                    existe.Linea = extraerLinea(m.Linea);
                    existe.Cto_md = m.Cto_md;
                    // getCtoMd sets Cant to 0 on every row, so this addition leaves the sales
                    // quantity unchanged. For example, 12 + 0 stays 12.
                    existe.Cant = existe.Cant + m.Cant;
                }
                else
                {
                    // The appended row keeps the Existencia read from the EXIST column, which the
                    // later setProveedorFamilia call may overwrite.
                    minves.Add(m);
                }
            }
        }

        /// <summary>
        /// Same merge as fusionarCtoMd, but for the Ci cost. It runs after the Md merge, so
        /// Descripcion and Linea from a Ci row replace those set by an Md row for the same article.
        /// </summary>
        private void fusionarCtoCi(List<Minve> minves,
                                    ConfiguracionRVU config,
                                    DateTime from, DateTime to,
                                    FiltroRvu filtro) {
            // The Ci list is already net of the concept 4/2 rows.
            List<Minve> ctos = getCtoCi(config, from, to, filtro);
            foreach (Minve m in ctos)
            {
                Minve existe = minves.Where(_m => _m.Clave.Equals(m.Clave)).FirstOrDefault();
                if (existe != null)
                {
                    existe.Clave = m.Clave;
                    existe.Descripcion = m.Descripcion;
                    existe.Linea = extraerLinea(m.Linea);
                    existe.Cto_ci = m.Cto_ci;
                    existe.Cant = existe.Cant + m.Cant;
                }
                else
                {
                    minves.Add(m);
                }
            }
        }

        /// <summary>
        /// Same merge for the Falt cost. It runs last, so its Descripcion and Linea win for any
        /// article it matches.
        /// </summary>
        private void fusionarCtoFalt(List<Minve> minves,
                                     ConfiguracionRVU config,
                                     DateTime from, DateTime to,
                                     FiltroRvu filtro) {
            List<Minve> ctos = getCtoFalt(config, from, to, filtro);
            foreach (Minve m in ctos)
            {
                Minve existe = minves.Where(_m => _m.Clave.Equals(m.Clave)).FirstOrDefault();
                if (existe != null)
                {
                    existe.Clave = m.Clave;
                    existe.Descripcion = m.Descripcion;
                    // Only Cto_falt is copied. The Md and Ci values set by the earlier merges stay
                    // on the row.
                    existe.Cto_falt = m.Cto_falt;
                    existe.Linea = extraerLinea(m.Linea);
                    existe.Cant = existe.Cant + m.Cant;
                }
                else
                {
                    minves.Add(m);
                }
            }
        }

        /// <summary>
        /// Reads Md cost per article from two queries, the configured concept plus 56, and concepts
        /// 2 and 4. It subtracts the second from the first and returns the net list, without sale
        /// figures.
        /// </summary>
        private List<Minve> getCtoMd(ConfiguracionRVU config, DateTime from,
                        DateTime to, FiltroRvu filtro)
        {

            // The query builders for both passes take the same filter, so both passes cover the
            // same set of articles.
            string query = querySelectCostoMd(config, from, to, filtro);

            SqlConnectionDB conexion = new SqlConnectionDB();
            List<Minve> minves = new List<Minve>();
            // Cant is forced to 0 even though the query selects CANT, so merging never changes the
            // quantity that came from the sales query.
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                Minve minve = new Minve();
                minve.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                minve.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                minve.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
                minve.Linea = extraerLinea(minve.Linea);
                minve.Cant = 0;
                minve.Existencia = MyHelpers.parseToFloat(dataReader,
                                                          "EXIST", 0);
                minve.Cto_md = MyHelpers.parseToFloat(dataReader, "cto_md", 0);
                minves.Add(minve);

            });

            //Negativo cto md

            query = querySelectCostoMdNegative(config, from, to, filtro);

            // A fresh connection object is created for the second query, unlike
            // obtenerCtoVentaYVtaNeta, which reuses its first one.
            conexion = new SqlConnectionDB();
            List<Minve> minvesNegativos = new List<Minve>();
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                Minve minve = new Minve();
                minve.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                minve.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                minve.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
                minve.Linea = extraerLinea(minve.Linea);
                minve.Cant = 0;
                minve.Existencia = MyHelpers.parseToFloat(dataReader,
                                                          "EXIST", 0);
                minve.Cto_md = MyHelpers.parseToFloat(dataReader, "cto_md", 0);
                minvesNegativos.Add(minve);

            });
            // Each concept 2/4 row either reduces the matching Md cost or is appended on its own
            // with a non-positive cost.
            foreach (Minve minve in minvesNegativos)
            {
                Minve m = minves.Where(_m => _m.Clave == minve.Clave).FirstOrDefault();
                if (m != null)
                {
                    // For example, an Md cost of 300 with 45 in the second pass leaves 255.
                    m.Cto_md = m.Cto_md - minve.Cto_md;

                }
                else {
                    // Console trace for an article that only has concept 2/4 Md movements.
                    Console.WriteLine("Caso no existe MD");
                    // A positive cost is negated, so 75 becomes -75. Values already at or below
                    // zero are kept as they are, which yields the same sign as a subtraction from
                    // zero.
                    if (minve.Cto_md > 0) {
                        minve.Cto_md = minve.Cto_md * -1;
                    }
                    minves.Add(minve);
                }



            }
            return minves;

        }

        /// <summary>
        /// Ci counterpart of getCtoMd: reads the configured concept plus 56, subtracts concepts 4
        /// and 2, and appends unmatched second-pass rows with a non-positive cost.
        /// </summary>
        private List<Minve> getCtoCi(ConfiguracionRVU config, DateTime from,
               DateTime to, FiltroRvu filtro)
        {

            // The Ci queries alias the stock column as EXIS, while the reader below asks for
            // EXIST, so Existencia here depends on how parseToFloat handles a missing column.
            string query = querySelectCostoCi(config, from, to, filtro);

            SqlConnectionDB conexion = new SqlConnectionDB();
            List<Minve> minves = new List<Minve>();
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                Minve minve = new Minve();
                minve.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                minve.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                minve.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
                minve.Linea = extraerLinea(minve.Linea);
                minve.Cant = 0;
                minve.Existencia = MyHelpers.parseToFloat(dataReader,
                                                          "EXIST", 0);
                minve.Cto_ci = MyHelpers.parseToFloat(dataReader, "cto_ci", 0);
                minves.Add(minve);

            });


            //Negativos cto ci
            query = querySelectCostoCiNegative(config, from, to, filtro);

            conexion = new SqlConnectionDB();
            List<Minve> minvesNegativos = new List<Minve>();
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                Minve minve = new Minve();
                minve.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                minve.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                minve.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
                minve.Linea = extraerLinea(minve.Linea);
                minve.Cant = 0;
                minve.Existencia = MyHelpers.parseToFloat(dataReader,
                                                          "EXIST", 0);
                minve.Cto_ci = MyHelpers.parseToFloat(dataReader, "cto_ci", 0);
                minvesNegativos.Add(minve);

            });
            // For example, Ci 90 minus 30 in the second pass gives 60. An article found only in
            // the second pass with 30 is added as -30.
            foreach (Minve minve in minvesNegativos)
            {
                Minve m = minves.Where(_m => _m.Clave == minve.Clave).FirstOrDefault();
                if (m != null)
                {
                    m.Cto_ci = m.Cto_ci - minve.Cto_ci;

                }
                else
                {
                    Console.WriteLine("Caso no existe CI");
                    // Only positive values are flipped, so the appended row never carries a
                    // positive Ci cost.
                    if (minve.Cto_ci > 0)
                    {
                        minve.Cto_ci = minve.Cto_ci * -1;
                    }
                    minves.Add(minve);
                }



            }
            return minves;

        }

        /// <summary>
        /// Falt counterpart of getCtoMd, with console output of the summed cost of each pass around
        /// the netting step.
        /// </summary>
        private List<Minve> getCtoFalt(ConfiguracionRVU config, DateTime from,
            DateTime to, FiltroRvu filtro)
        {

            // querySelectCostoFalt also prints its SQL to the console before returning.
            string query = querySelectCostoFalt(config, from, to, filtro);

            SqlConnectionDB conexion = new SqlConnectionDB();
            List<Minve> minves = new List<Minve>();
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                Minve minve = new Minve();
                minve.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                minve.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                minve.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
                minve.Linea = extraerLinea(minve.Linea);
                minve.Cant = 0;
                minve.Existencia = MyHelpers.parseToFloat(dataReader,
                                                          "EXIST", 0);
                minve.Cto_falt = MyHelpers.parseToFloat(dataReader,
                                                         "cto_falt", 0);
                minves.Add(minve);

            });
            // The positive-pass total is printed before netting, which lets the console output be
            // compared with the netted per-article values.
            Console.WriteLine("Costo Falt(+):");
            Console.WriteLine(minves.Sum(m => m.Cto_falt));
            Console.WriteLine("Costo Falt(+):");




            //cto falt negativos
            query = querySelectCostoFaltNegative(config, from, to, filtro);

            conexion = new SqlConnectionDB();
            List<Minve> minvesNegativos = new List<Minve>();
            conexion.query(query, (System.Data.IDataReader dataReader) =>
            {
                Minve minve = new Minve();
                minve.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
                minve.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
                minve.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
                minve.Linea = extraerLinea(minve.Linea);
                minve.Cant = 0;
                minve.Existencia = MyHelpers.parseToFloat(dataReader,
                                                          "EXIST", 0);
                minve.Cto_falt = MyHelpers.parseToFloat(dataReader,
                         "cto_falt", 0);
                minvesNegativos.Add(minve);

            });
            
            // Same console labels as the first pass, but this sum is over the concept 2/4 rows.
            Console.WriteLine("Costo Falt(+):");
            Console.WriteLine(minvesNegativos.Sum(m => m.Cto_falt));
            Console.WriteLine("Costo Falt(+):");

            // For example, Falt 40 minus 15 gives 25, and an unmatched 15 is appended as -15.
            foreach (Minve minve in minvesNegativos)
            {
                Minve m = minves.Where(_m => _m.Clave == minve.Clave).FirstOrDefault();
                if (m != null)
                {
                    m.Cto_falt = m.Cto_falt - minve.Cto_falt;

                }
                else {
                    Console.WriteLine("Caso no existe Falt");
                    // Negation applies only to positive amounts, as in the Md and Ci methods.
                    if (minve.Cto_falt > 0)
                    {
                        minve.Cto_falt = minve.Cto_falt * -1;
                    }
                    minves.Add(minve);
                }


            }
            return minves;

        }


        /// <summary>
        /// Maps one grouped sales row to a Minve. Stock is left at its default and is filled later
        /// by setProveedorFamilia.
        /// </summary>
        private Minve readMinve(System.Data.IDataReader dataReader,
                               DateTime from, DateTime to)
        {
            Minve minve = new Minve();
            minve.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
            minve.Descripcion = MyHelpers.parseToString(dataReader, "DESCR");
            minve.Cto_vta = MyHelpers.parseToFloat(dataReader, "cto_vta", 0);
            minve.Vta_neta = MyHelpers.parseToFloat(dataReader, "vta_neta", 0);
            minve.Cant = MyHelpers.parseToFloat(dataReader, "Cant", 0);
            // LIN_PROD is cut to two characters at once, which is why the later extraerLinea call
            // in getBy empties it.
            minve.Linea = MyHelpers.parseToString(dataReader, "LIN_PROD");
            minve.Linea = extraerLinea(minve.Linea);
            minve.Proveedor = MyHelpers.parseToString(dataReader, "PROVEEDOR1");
            minve.Familia = MyHelpers.parseToString(dataReader, "PROVEEDOR2");

            return minve;
        }

        /// <summary>
        /// Returns the two characters at positions 1 and 2. For example, "A12B" gives "12". Null,
        /// empty, or shorter than 3 characters (such as "AB") gives an empty string.
        /// </summary>
        private string extraerLinea(string linea)
        {
            string l = "";
            if (!string.IsNullOrEmpty(linea)) {
                if (linea.Length >= 3)
                {
                    // Position 0 is skipped, so for "X05" the result is "05".
                    l = linea.Substring(1, 2);
                }
            }

            return l;
        }

        /// <summary>
        /// Doubles every single quote so that a value can sit inside a quoted SQL literal. For
        /// example, AB'C becomes AB''C. Null passes through, and string.Format renders it as empty
        /// text.
        /// </summary>
        private string escaparSql(string valor)
        {
            if (valor == null)
            {
                return null;
            }
            return valor.Replace("'", "''");
        }

        /// <summary>
        /// Combines four columns per measure as first + second - third - fourth. For example,
        /// cto_vta 100, cto_vta2 20, cto_vta3 10 and cto_vta4 5 give 105.
        /// </summary>
        private void readCostos(Minve minve, System.Data.IDataReader dataReader)
        {
            float cto_vta = MyHelpers.parseToFloat(dataReader, "cto_vta", 0);
            float cto_vta2 = MyHelpers.parseToFloat(dataReader, "cto_vta2", 0);
            float cto_vta3 = MyHelpers.parseToFloat(dataReader, "cto_vta3", 0);
            float cto_vta4 = MyHelpers.parseToFloat(dataReader, "cto_vta4", 0);
            // The column pairs follow querySelectCostosGroup: the configured concept and 56 are
            // added, while 4 and 2 are subtracted.
            minve.Cto_vta = cto_vta + cto_vta2 - cto_vta3 - cto_vta4;


            float cto_md = MyHelpers.parseToFloat(dataReader, "cto_md", 0);
            float cto_md2 = MyHelpers.parseToFloat(dataReader, "cto_md2", 0);
            float cto_md3 = MyHelpers.parseToFloat(dataReader, "cto_md3", 0);
            float cto_md4 = MyHelpers.parseToFloat(dataReader, "cto_md4", 0);
            minve.Cto_md = cto_md + cto_md2 - cto_md3 - cto_md4;

            float cto_ci = MyHelpers.parseToFloat(dataReader, "cto_ci", 0);
            float cto_ci2 = MyHelpers.parseToFloat(dataReader, "cto_ci2", 0);
            float cto_ci3 = MyHelpers.parseToFloat(dataReader, "cto_ci3", 0);
            float cto_ci4 = MyHelpers.parseToFloat(dataReader, "cto_ci4", 0);
            minve.Cto_ci = cto_ci + cto_ci2 - cto_ci3 - cto_ci4;

            float cto_falt = MyHelpers.parseToFloat(dataReader, "cto_falt", 0);
            float cto_falt2 = MyHelpers.parseToFloat(dataReader, "cto_falt2", 0);
            float cto_falt3 = MyHelpers.parseToFloat(dataReader, "cto_falt3", 0);
            float cto_falt4 = MyHelpers.parseToFloat(dataReader, "cto_falt4", 0);
            minve.Cto_falt = cto_falt + cto_falt2 - cto_falt3 - cto_falt4;

            float vta_neta = MyHelpers.parseToFloat(dataReader, "vta_neta", 0);
            float vta_neta2 = MyHelpers.parseToFloat(dataReader, "vta_neta2", 0);
            float vta_neta3 = MyHelpers.parseToFloat(dataReader, "vta_neta3", 0);
            float vta_neta4 = MyHelpers.parseToFloat(dataReader, "vta_neta4", 0);
            minve.Vta_neta = vta_neta + vta_neta2 - vta_neta3 - vta_neta4;

            // The quantity columns are spelled Cant through Cant4, matching the aliases in
            // querySelectCostosGroup.
            float cant = MyHelpers.parseToFloat(dataReader, "Cant", 0);
            float cant2 = MyHelpers.parseToFloat(dataReader, "Cant2", 0);
            float cant3 = MyHelpers.parseToFloat(dataReader, "Cant3", 0);
            float cant4 = MyHelpers.parseToFloat(dataReader, "Cant4", 0);
            minve.Cant = cant + cant2 - cant3 - cant4;
        }


        #endregion

        #region Queries
        /// <summary>
        /// Builds the grouped sales query: quantity, sale cost (CANT * COSTO) and net sale (CANT *
        /// PRECIO) per article. It covers the configured sales concept and concept 56 for the
        /// configured client, within the date range and optional filters.
        /// </summary>
        private string querySelect(ConfiguracionRVU config, DateTime from,
                                    DateTime to, FiltroRvu filtro)
        {
            // MINVE and INVE names come from getTableSae, while INVEERP comes from getTableErp, so
            // the join can span two differently named table sets.
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";

            // Descriptions and line come through MAX because the query groups by article, and
            // every row of one article carries the same joined values.
            query += string.Format(@"SELECT {0}.CVE_ART,SUM(CANT) AS CANT,MIN(EXISTENCIA) AS EXIST,MAX({1}.DESCR) AS DESCR,SUM(CANT * COSTO) as cto_vta,SUM(CANT * PRECIO) as vta_neta,MAX(LIN_PROD) AS LIN_PROD FROM {2} ", table_minve, table_invee, table_minve);
            // Both keys are cast to MODERN_SPANISH_CI_AS so that the join compares them
            // case-insensitively even when the two tables use different collations.
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_invee, table_minve);

            // CostoVtaTM is inserted without quotes as a numeric concept code. CLAVE_CLPV is
            // compared after LTRIM, so leading spaces in stored keys do not prevent a match.
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' AND (CVE_CPTO = {2} OR CVE_CPTO = 56) AND LTRIM(CLAVE_CLPV) = '{3}' ",
                                   MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                   config.CostoVtaTM, config.CostoVtaClpv);

            // Each filter is added only when its Usa flag is set. Each adds an AND, so combined
            // filters narrow the result.
            if (filtro.UsaLineaProducto)
            {
                // LineaProducto is used as a LIKE pattern as given, so any % or _ it contains acts
                // as a wildcard, while an exact value matches only that trimmed line.
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }

            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }
            // Grouping and ordering by the article key give one row per article in key order,
            // which the matching in obtenerCtoVentaYVtaNeta expects.
            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);
            return query;
        }

        /// <summary>
        /// Same shape as querySelect, but it selects concepts 4 and 2 for the sales client. Its
        /// totals are subtracted from the first pass.
        /// </summary>
        private string querySelectNegative(ConfiguracionRVU config, DateTime from,
                                    DateTime to, FiltroRvu filtro)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";

            query += string.Format(@"SELECT {0}.CVE_ART,SUM(CANT) AS CANT,MIN(EXISTENCIA) AS EXIST,MAX({1}.DESCR) AS DESCR,SUM(CANT * COSTO) as cto_vta,SUM(CANT * PRECIO) as vta_neta,MAX(LIN_PROD) AS LIN_PROD FROM {2} ", table_minve, table_invee, table_minve);
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_invee, table_minve);

            // Only CostoVtaClpv is inserted here because the concept codes are fixed in the text.
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' AND (CVE_CPTO = 4 OR CVE_CPTO = 2) AND LTRIM(CLAVE_CLPV) = '{2}' ",
                                   MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                    config.CostoVtaClpv);

            if (filtro.UsaLineaProducto)
            {
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }

            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }
            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);
            return query;
        }

        /// <summary>
        /// Builds a single SELECT whose columns are scalar subqueries, four per measure, each
        /// summing movements whose LIN_PROD contains depto. readCostos combines the four columns
        /// into one figure.
        /// </summary>
        private string querySelectCostosGroup(ConfiguracionRVU config, 
                                              string depto,
                                      DateTime from, DateTime to)
        {
            // depto is escaped once here, and every subquery below then uses depto.Trim() inside
            // '%...%', so the line matches as a substring.
            depto = escaparSql(depto);
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableSae("INVE");

            string query = "";
            // The column list follows "SELECT" directly with a parenthesis. Every subquery except
            // the last ends with a comma, so any column added must keep that separator pattern.
            query += "SELECT";
            // The first column of each cost group uses the configured concept code, and the next
            // three use the fixed codes 56, 4 and 2 with the same configured client.
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = {6} AND LTRIM(CLAVE_CLPV) = '{7}' AND LIN_PROD LIKE '%{8}%') AS 'cto_vta',",
                                         table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          config.CostoVtaTM, config.CostoVtaClpv, depto.Trim());
            // Concept 56 movements for the sales client, added to cto_vta in readCostos.
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 56 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_vta2',",
                                          table_minve, table_invee, table_invee, table_minve,
                                           MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                           config.CostoVtaClpv, depto.Trim());
            // Concept 4 movements, subtracted in readCostos.
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 4 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_vta3',",
                                          table_minve, table_invee, table_invee, table_minve,
                                           MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                           config.CostoVtaClpv, depto.Trim());
            // Concept 2 movements, also subtracted.
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 2 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_vta4',",
                                         table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          config.CostoVtaClpv, depto.Trim());

            // Md group: CostoMdTM and CostoMdClpv take the place of the sales settings, and the
            // remaining three columns again use 56, 4 and 2.
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = {6} AND LTRIM(CLAVE_CLPV) = '{7}' AND LIN_PROD LIKE '%{8}%') AS 'cto_md',",
                                      table_minve, table_invee, table_invee, table_minve,
                                       MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                      config.CostoMdTM, config.CostoMdClpv, depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 56 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_md2',",
                                          table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          config.CostoMdClpv, depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 4 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_md3',",
                                          table_minve, table_invee, table_invee, table_minve,
                                           MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                           config.CostoMdClpv, depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 2 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_md4',",
                                        table_minve, table_invee, table_invee, table_minve,
                                        MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                        config.CostoMdClpv, depto.Trim());

            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = {6} AND LTRIM(CLAVE_CLPV) = '{7}' AND LIN_PROD LIKE '%{8}%') AS 'cto_ci',",
                                      table_minve, table_invee, table_invee, table_minve,
                                       MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                       config.CostoCiTM, config.CostoCiClpv, depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 56 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_ci2',",
                                          table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          config.CostoCiClpv, depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 4 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_ci3',",
                                          table_minve, table_invee, table_invee, table_minve,
                                           MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                           config.CostoCiClpv, depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 2 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_ci4',",
                                        table_minve, table_invee, table_invee, table_minve,
                                        MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                        config.CostoCiClpv, depto.Trim());


            // The Falt columns are built in a separate string so they can be printed to the
            // console before being appended to the main query.
            string query_falt = "";
            query_falt += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = {6} AND LTRIM(CLAVE_CLPV) = '{7}' AND LIN_PROD LIKE '%{8}%') AS 'cto_falt',",
                                      table_minve, table_invee, table_invee, table_minve,
                                       MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                       config.CostoFaltTM, config.CostoFaltClpv, depto.Trim());
            query_falt += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 56 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_falt2',",
                                          table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          config.CostoFaltClpv, depto.Trim());
            query_falt += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 4 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_falt3',",
                                          table_minve, table_invee, table_invee, table_minve,
                                           MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                           config.CostoFaltClpv, depto.Trim());
            query_falt += string.Format(@"(SELECT SUM(CANT * COSTO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 2 AND LTRIM(CLAVE_CLPV) = '{6}' AND LIN_PROD LIKE '%{7}%') AS 'cto_falt4',",
                                        table_minve, table_invee, table_invee, table_minve,
                                        MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                        config.CostoFaltClpv, depto.Trim());

            // Prints only the Falt part of the SQL, between start and end markers.
            Console.WriteLine("***COSTO FALT Conso START");
            Console.WriteLine(String.Format(@"{0}", query_falt));
            Console.WriteLine("***COSTO FALT Conso END");
            // Appends the Falt columns in the same position as the other cost groups, so the
            // trailing-comma pattern stays intact.
            query += String.Format(@"{0}", query_falt);
            // Net sale and quantity columns use concept 51 and a fixed client key in the text
            // instead of values from config, and PRECIO replaces COSTO.
            query += string.Format(@"(SELECT SUM(CANT * PRECIO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 51 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'vta_neta',",
                                     table_minve, table_invee, table_invee, table_minve,
                                      MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                      depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * PRECIO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 56 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'vta_neta2',",
                                          table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * PRECIO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 4 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'vta_neta3',",
                                          table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT * PRECIO) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 2 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'vta_neta4',",
                                      table_minve, table_invee, table_invee, table_minve,
                                      MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                      depto.Trim());


            // Quantities sum CANT alone, with the same concept pattern: 51, 56, 4 and 2.
            query += string.Format(@"(SELECT SUM(CANT) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 51 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'Cant',",
                                    table_minve, table_invee, table_invee, table_minve,
                                     MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                     depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 56 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'Cant2',",
                                          table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 4 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'Cant3',",
                                          table_minve, table_invee, table_invee, table_minve,
                                          MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                          depto.Trim());
            query += string.Format(@"(SELECT SUM(CANT) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND CVE_CPTO = 2 AND LTRIM(CLAVE_CLPV) = 'MOSTR' AND LIN_PROD LIKE '%{6}%') AS 'Cant4',",
                                      table_minve, table_invee, table_invee, table_minve,
                                      MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                      depto.Trim());


            // Last column, so it has no trailing comma. It sums EXIST with no client or concept
            // filter, and getGroupBy replaces its value.
            query += string.Format(@"(SELECT SUM(EXIST) from {0} LEFT JOIN {1} ON {2}.CVE_ART = {3}.CVE_ART WHERE FECHA_DOCU >= '{4}' AND FECHA_DOCU <= '{5}' AND LIN_PROD LIKE '%{6}%') AS 'Exist'",
                                  table_minve, table_invee, table_invee, table_minve,
                                    MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to),
                                    depto.Trim());

            // Every measure with no matching rows comes back as SQL NULL from SUM, and readCostos
            // reads each column with 0 passed as its default.
            return query;
        }
        /// <summary>
        /// Builds the first-pass Md query: per-article quantity, description, line, summed stock
        /// and Md cost, for the configured Md concept plus 56 and the Md client.
        /// </summary>
        private string querySelectCostoMd(ConfiguracionRVU config, DateTime from,
                                    DateTime to, FiltroRvu filtro)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";
            // EXIST is summed across the article's movement rows here, while querySelect takes
            // MIN(EXISTENCIA) instead.
            query += string.Format(@"SELECT {0}.CVE_ART,SUM(CANT) AS CANT,MAX(DESCR) AS DESCR,MAX(LIN_PROD) AS LIN_PROD,SUM(EXIST) AS EXIST,SUM(CANT * COSTO) AS cto_md from {1} ",
                                    table_minve, table_minve);
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_minve, table_invee);
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            // The filters below are appended right after the client literal, and each one starts
            // with a space to keep the SQL tokens apart.
            query += string.Format(@"AND (CVE_CPTO = {0} OR CVE_CPTO = 56) AND LTRIM(CLAVE_CLPV) = '{1}'", config.CostoMdTM, config.CostoMdClpv);

            if (filtro.UsaLineaProducto)
            {
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }
            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }


            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);

            return query;
        }

        /// <summary>
        /// Second-pass Md query, selecting concepts 2 and 4 for the Md client with the same
        /// filters. getCtoMd subtracts its cost from the first pass.
        /// </summary>
        private string querySelectCostoMdNegative(ConfiguracionRVU config, DateTime from,
                                   DateTime to, FiltroRvu filtro)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";
            query += string.Format(@"SELECT {0}.CVE_ART,SUM(CANT) AS CANT,MAX(DESCR) AS DESCR,MAX(LIN_PROD) AS LIN_PROD,SUM(EXIST) AS EXIST,SUM(CANT * COSTO) AS cto_md from {1} ",
                                    table_minve, table_minve);
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_minve, table_invee);
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            // Only the client comes from config, because both concept codes are fixed in the text.
            query += string.Format(@"AND (CVE_CPTO = 2 OR CVE_CPTO=4) AND LTRIM(CLAVE_CLPV) = '{0}'", config.CostoMdClpv);


            if (filtro.UsaLineaProducto)
            {
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }
            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }

            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);

            return query;
        }

        /// <summary>
        /// First-pass Ci query, with the configured Ci concept plus 56 and the Ci client. Its stock
        /// column is aliased EXIS.
        /// </summary>
        private string querySelectCostoCi(ConfiguracionRVU config, DateTime from,
                                          DateTime to, FiltroRvu filtro)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";
            // The column order differs from the Md query, which does not matter because rows are
            // read by column name.
            query += string.Format(@"SELECT {0}.CVE_ART,MAX(DESCR) AS DESCR,MAX(LIN_PROD) AS LIN_PROD,SUM(CANT) AS CANT,SUM(EXIST) AS EXIS,SUM(CANT * COSTO) AS cto_ci from {1} ",
                                  table_minve, table_minve);
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_minve, table_invee);
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            query += string.Format(@"AND (CVE_CPTO = {0} OR CVE_CPTO = 56) AND LTRIM(CLAVE_CLPV) = '{1}'", config.CostoCiTM, config.CostoCiClpv);
            

            if (filtro.UsaLineaProducto)
            {
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }
            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }

            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);

            return query;
        }

        /// <summary>
        /// Second-pass Ci query, selecting concepts 4 and 2 for the Ci client, for subtraction in
        /// getCtoCi.
        /// </summary>
        private string querySelectCostoCiNegative(ConfiguracionRVU config, DateTime from,
                                  DateTime to, FiltroRvu filtro)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";
            query += string.Format(@"SELECT {0}.CVE_ART,MAX(DESCR) AS DESCR,MAX(LIN_PROD) AS LIN_PROD,SUM(CANT) AS CANT,SUM(EXIST) AS EXIS,SUM(CANT * COSTO) AS cto_ci from {1} ",
                                  table_minve, table_minve);
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_minve, table_invee);
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            // The concept codes are fixed, and the client comes from CostoCiClpv.
            query += string.Format(@"AND (CVE_CPTO = 4 OR CVE_CPTO = 2) AND LTRIM(CLAVE_CLPV) = '{0}'", config.CostoCiClpv);
           

            if (filtro.UsaLineaProducto)
            {
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }
            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }

            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);

            return query;
        }

        /// <summary>
        /// First-pass Falt query, with the configured Falt concept plus 56 and the Falt client, and
        /// the same optional filters.
        /// </summary>
        private string querySelectCostoFalt(ConfiguracionRVU config, DateTime from,
                                            DateTime to, FiltroRvu filtro)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";

            query += string.Format(@"SELECT {0}.CVE_ART,MAX(DESCR) AS DESCR,MAX(LIN_PROD) AS LIN_PROD,SUM(CANT) AS CANT,SUM(EXIST) AS EXIST,SUM(CANT * COSTO) AS cto_falt from {1} ",
                                     table_minve, table_minve);
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_minve, table_invee);
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            // CostoFaltTM is inserted unquoted as a numeric code, and the client is compared after
            // LTRIM.
            query += string.Format(@"AND (CVE_CPTO = {0} OR CVE_CPTO = 56) AND LTRIM(CLAVE_CLPV) = '{1}'", config.CostoFaltTM, config.CostoFaltClpv);



            if (filtro.UsaLineaProducto)
            {
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }
            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }

            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);

            // The finished SQL is written to the console between markers before being returned.
            Console.WriteLine("***COSTO FALT START");
            Console.WriteLine(query);
            Console.WriteLine("***COSTO FALT END");
            return query;

        }

        /// <summary>
        /// Second-pass Falt query, selecting concepts 2 and 4 for the Falt client. getCtoFalt
        /// subtracts it from the first pass.
        /// </summary>
        private string querySelectCostoFaltNegative(ConfiguracionRVU config, DateTime from,
                                     DateTime to, FiltroRvu filtro)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableErp("INVEERP");

            string query = "";

            query += string.Format(@"SELECT {0}.CVE_ART,MAX(DESCR) AS DESCR,MAX(LIN_PROD) AS LIN_PROD,SUM(CANT) AS CANT,SUM(EXIST) AS EXIST,SUM(CANT * COSTO) AS cto_falt from {1} ",
                                     table_minve, table_minve);
            query += string.Format(@"LEFT JOIN {0} ON {1}.CVE_ART collate MODERN_SPANISH_CI_AS = {2}.CVE_ART collate MODERN_SPANISH_CI_AS ", table_invee, table_minve, table_invee);
            query += string.Format(@"WHERE FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            // Same fixed concept pair as the Md and Ci second passes, with CostoFaltClpv as the
            // client.
            query += string.Format(@"AND (CVE_CPTO = 2 OR CVE_CPTO = 4) AND LTRIM(CLAVE_CLPV) = '{0}'", config.CostoFaltClpv);


            if (filtro.UsaLineaProducto)
            {
                query += string.Format(@" AND LTRIM(LIN_PROD) LIKE '{0}'", escaparSql(filtro.LineaProducto));
            }
            if (filtro.UsaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROV) = '{0}'", escaparSql(filtro.Proveedor));
            }
            if (filtro.UsaCategoriaProveedor)
            {
                query += string.Format(@" AND LTRIM(CVE_PROVCAT) = '{0}'", escaparSql(filtro.CategoriaProveedor));
            }

            query += string.Format(@" GROUP BY {0}.CVE_ART order by {1}.CVE_ART", table_minve, table_minve);

            Console.WriteLine("***COSTO FALT START");
            Console.WriteLine(query);
            Console.WriteLine("***COSTO FALT END");
            return query;

        }

        /// <summary>
        /// Builds the stock lookup for one article: EXIST from the INVE table joined to its
        /// movements, limited to the date range.
        /// </summary>
        private string queryExistencia(string cve_art,
                                DateTime from, DateTime to)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableSae("INVE");
            string query = "";

            // EXIST is left unqualified, so it resolves to whichever joined table has a column of
            // that name.
            query += string.Format(@"SELECT EXIST AS EXISTENCIA FROM {0}", table_invee);
            query += string.Format(@" LEFT JOIN {0} ON {1}.CVE_ART = {2}.CVE_ART", table_minve, table_minve, table_invee);
            // The INVE key is compared after LTRIM against the escaped article key. Without GROUP
            // BY, one row comes back per matching movement.
            query += string.Format(@" WHERE LTRIM({0}.CVE_ART) = '{1}' ", table_invee, escaparSql(cve_art));
            // Filtering FECHA_DOCU in WHERE drops articles whose joined movement columns are NULL,
            // so an article with no movement in range yields no row.
            query += string.Format(@" AND FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            return query;
        }

        /// <summary>
        /// Builds a per-article minimum-stock query for every line containing depto, limited to the
        /// date range and to fixed client and concept codes. setExistenciasDepto sums the result.
        /// </summary>
        private string queryExistenciasDepto(string depto, DateTime from, DateTime to)
        {
            string table_minve = FormatTableDatabase.getTableSae("MINVE");
            string table_invee = FormatTableDatabase.getTableSae("INVE");

            string query = "";

            // MIN over each article's rows gives one stock figure per article after grouping.
            query += string.Format(@"SELECT MIN(EXIST) AS EXISTENCIA FROM {0}", table_invee);
            query += string.Format(@" LEFT JOIN {0} ON {1}.CVE_ART = {2}.CVE_ART", table_minve, table_minve, table_invee);
            // depto is trimmed before escaping and wrapped in % on both sides, so the line matches
            // as a substring.
            query += string.Format(@" WHERE LIN_PROD LIKE '%{0}%'", escaparSql(depto.Trim()));
            query += string.Format(@" AND FECHA_DOCU >= '{0}' AND FECHA_DOCU <= '{1}' ", MyHelpers.toFormatSAE(from), MyHelpers.toFormatSAE(to));
            // The client keys are fixed text values compared after LTRIM, and not taken from
            // config.
            query += " AND (LTRIM(CLAVE_CLPV) = '996' OR LTRIM(CLAVE_CLPV) = '997' OR LTRIM(CLAVE_CLPV) = '998' OR LTRIM(CLAVE_CLPV) = 'MOSTR')";
            query += " AND(LTRIM(CVE_CPTO) = '51' OR LTRIM(CVE_CPTO) = '56' OR LTRIM(CVE_CPTO) = '2' OR LTRIM(CVE_CPTO) = '4')";
            // Grouping by the INVE key gives setExistenciasDepto one row per article to add up.
            query += string.Format(@" GROUP BY {0}.CVE_ART ORDER BY {0}.CVE_ART", table_invee);


            return query;
        }
        #endregion
    }
}
