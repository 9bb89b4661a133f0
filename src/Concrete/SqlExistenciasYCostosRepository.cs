/*
 * Builds an inventory and cost report from the INVE table, grouped by department and by area.
 * getByDepto fetches the articles whose LIN_PROD contains a department code. For each row it reads
 * stock and costs, then looks up the public price and the Iva and Ieps values through the price
 * and schema repositories. getDeptos walks every department from SqlDepartamentoRepository,
 * grouped by Area, and turns each department's articles into one summary row. It then adds a total
 * row per area and a final row built from those area totals. Each article row costs two further
 * repository lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Model.Entities;
using Model.Shared;
using Model.Helpers;
using Model.Abstract;

namespace Model.Concrete
{
    public class SqlExistenciasYCostosRepository : IExistenciasYCostosRepository
    {
        /// <summary>
        /// depto is wrapped in % on both sides for LIKE, so '1' also matches LIN_PROD values such
        /// as '10' or '21'. Each row is an ExistenciasYCostosCodigo tagged with depto exactly as
        /// passed, untrimmed.
        /// </summary>
        public IEnumerable<ExistenciasYCostos> getByDepto(string depto)
        {
            string query =  queryByDepto();
            List<IDataParameter> parametros = new List<IDataParameter>();
            parametros.Add(new SqlParameter("@LIN_PROD", String.Format("%{0}%", depto.Trim())));
            SqlConnectionDB connectionDB = new SqlConnectionDB();
            List<ExistenciasYCostos> result = new List<ExistenciasYCostos>();
            connectionDB.query(query, dataReader =>
            {
                ExistenciasYCostosCodigo existencia = new ExistenciasYCostosCodigo();
                existencia.Departamento = depto;
                readExistenciasYCostos(existencia, dataReader);
                result.Add(existencia);
            }, parametros);
            return result;
        }
        /// <summary>
        /// Clave is read first because setPrecios and setImpuestos both look up by it.
        /// </summary>
        private void readExistenciasYCostos(ExistenciasYCostosCodigo existencia, IDataReader dataReader)
        {
            existencia.Clave = MyHelpers.parseToString(dataReader, "CVE_ART");
            existencia.Descripcion= MyHelpers.parseToString(dataReader, "DESCR");
            existencia.Exist = MyHelpers.parseToFloat(dataReader, "EXIST", 0);
            existencia.UltimoCosto = MyHelpers.parseToFloat(dataReader, "ULT_COSTO", 0);
            existencia.CostoPromedio = MyHelpers.parseToFloat(dataReader, "COSTO_PROM", 0);
            setPrecios(existencia);
            setImpuestos(existencia);
        }
        /// <summary>
        /// When no schema is found for the article, Iva and Ieps keep whatever values the object
        /// already had.
        /// </summary>
        private void setImpuestos(Model.Entities.ExistenciasYCostos existencia)
        {
            SqlEsquemaRepository repo = new SqlEsquemaRepository();
            Esquema objetoImpuesto= repo.getByProducto(existencia.Clave);
            if (objetoImpuesto == null)
            {
                return;
            }
            existencia.Iva = objetoImpuesto.Iva;
            existencia.Ieps = objetoImpuesto.Ieps;
        }
        /// <summary>
        /// Only the public price is copied, into Precio1.
        /// </summary>
        private void setPrecios(ExistenciasYCostosCodigo existencia)
        {
            SqlPrecioRepository precioRepo = new SqlPrecioRepository();
            Model.Entities.Precios objetoPrecio = precioRepo.getBy(existencia.Clave);
            existencia.Precio1 = objetoPrecio.PrecioPublico;
        }
        /// <summary>
        /// The result is ordered as follows: each area's department rows, then that area's total
        /// row, and after all areas one grand total. An exception stops the build and is written to
        /// the console. The rows gathered up to that point are still returned, so a partial report
        /// has no grand total.
        /// </summary>
        public IEnumerable<ExistenciasYCostos> getDeptos()
        {
            SqlDepartamentoRepository repo = new SqlDepartamentoRepository();
            IEnumerable<Departamento> deptos = repo.getDepartamentos();
            List<ExistenciasYCostos> todos = new List<ExistenciasYCostos>();
            List<ExistenciasYCostos> areaTotales = new List<ExistenciasYCostos>();
            try
            {
                // Creates one entry per distinct Area, in first-seen order. Only its Departamento,
                // which holds the area name, is used, to pick that area's departments below.
                List<ExistenciasYCostosTotalCodigo> areas = deptos
                   .GroupBy(d => d.Area)
                   .Select(grp => new ExistenciasYCostosTotalCodigo() { Departamento = grp.First().Area }).ToList();

                foreach (ExistenciasYCostosTotalCodigo area in areas)
                {
                    List<ExistenciasYCostos> registros = new List<ExistenciasYCostos>();
                    var items = deptos.Where(d => d.Area.Equals(area.Departamento));
                    foreach (Departamento item in items)
                    {
                        // Issues a separate INVE query for each department.
                        IEnumerable<ExistenciasYCostos> existenciasYCostos = getByDepto(item.NumeroDepartamento);
                        var departamentoReport = ExistenciasYCostosTotalCodigo.getBy(existenciasYCostos, item);
                        todos.Add(departamentoReport);
                        registros.Add(departamentoReport);
                    }
                    // The area total uses the area name as its number and 'Total <area>' as its
                    // Area, so area 'A' gives 'Total A'.
                    var departamentoArea = new Departamento() { NumeroDepartamento = area.Departamento, Area = String.Format("Total {0}", area.Departamento) };
                    var areaReport = ExistenciasYCostosTotalCodigo.getBy(registros, departamentoArea);
                    todos.Add(areaReport);
                    areaTotales.Add(areaReport);

                }
                var deptoTG = new Departamento() { NumeroDepartamento = "TG", Area = "Total General" };
                var totalGeneral = ExistenciasYCostosTotalCodigo.getBy(areaTotales, deptoTG);
                todos.Add(totalGeneral);

            }
            catch(Exception e)
            {
                Console.WriteLine("SqlExistenciasYCostosRepository: {0}", e);
            }
            return todos;
        }
        private String queryByDepto()
        {
            string query = "";
            string tabla = FormatTableDatabase.getTableSae("INVE");
            query += String.Format("SELECT CVE_ART,DESCR,EXIST,ULT_COSTO,COSTO_PROM,LIN_PROD FROM {0}", tabla);
            query += " WHERE LIN_PROD LIKE @LIN_PROD";
            return query;
        }
    }
}
