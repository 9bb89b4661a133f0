/*
 * Loads the department list from the departamentos table, creating one Departamento each time the
 * query callback runs and returning them in the order read. SqlComprasPorDepartamentoRepository
 * groups these by Area and matches purchase lines against NumeroDepartamento.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System.Collections.Generic;
using System.Data;

namespace Model.Concrete
{
    public class SqlDepartamentoRepository : IDepartamentoRepository
    {
        #region Public Methods
        public IEnumerable<Departamento> getDepartamentos()
        {
            List<Departamento> departamentos = new List<Departamento>();
            string query = querySelect();
            var connectionSql = new SqlConnectionDB();
            // Each callback run appends a new entity, so duplicate rows in the table give
            // duplicate departments.
            connectionSql.query(query, delegate(IDataReader dataReader)
            {
                Departamento depto = new Departamento();
                depto.NumeroReg = Helpers.MyHelpers.parseToInt(dataReader, "num_reg", 0);
                depto.NumeroDepartamento = Helpers.MyHelpers.parseToString(dataReader, "num_depto");
                depto.Descripcion = Helpers.MyHelpers.parseToString(dataReader, "desc_depto");
                depto.Area = Helpers.MyHelpers.parseToString(dataReader, "area_depto");
                depto.Iva = Helpers.MyHelpers.parseToFloat(dataReader, "iva_depto", 0);
                depto.Ieps = Helpers.MyHelpers.parseToFloat(dataReader, "ieps_depto", 0);
                depto.Usar = Helpers.MyHelpers.parseToString(dataReader, "usar");

                departamentos.Add(depto);
            }, null);
            return departamentos;
        }
        #endregion

        #region Private Methods
        private string querySelect()
        {
            string query = "";

            string databaseSistemaErp = FormatTableDatabase.getTableErp("departamentos");
            
	        // Departments whose area_depto is 'R' are excluded here, so they never appear in the
	        // purchases-by-department report or in its totals. Under SQL NULL comparison, a NULL
	        // area_depto also fails the != test and is left out.
	        query = string.Format("SELECT * FROM {0} WHERE area_depto != 'R'", databaseSistemaErp);
            return query;
        }
        #endregion
    }
}
