/*
 * Lists departments from the ERP departamentos table, leaving out rows whose area_depto is 'R'.
 * Each department is given the result of SqlMinveRepository.getGroupBy for its number over the
 * given range, and that result is then labelled with the department's description and number.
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
    public class SqlRvuDepartamentoRepository : IRvuDepartamentoRepository
    {
        public IEnumerable<RvuDepartamento> getDepartamentos(ConfiguracionRVU config, DateTime from, DateTime to)
        {
            List<RvuDepartamento> departamentos = new List<RvuDepartamento>();
            string sql = querySelect();
            SqlConnectionDB connectionSql = new SqlConnectionDB();
            SqlMinveRepository minveRepository = new SqlMinveRepository();
            // getGroupBy is called from inside the reader callback, once for each department row,
            // so every department adds one more query.
            connectionSql.query(sql, (dataReader) => {
                RvuDepartamento departamento = new RvuDepartamento();
                departamento.NumeroReg = MyHelpers.parseToInt(dataReader, "num_reg");
                departamento.NumeroDepartamento = MyHelpers.parseToString(dataReader, "num_depto");
                departamento.Descripcion = MyHelpers.parseToString(dataReader, "desc_depto");
                departamento.Area = MyHelpers.parseToString(dataReader, "area_depto");
                departamento.Iva = MyHelpers.parseToFloat(dataReader, "iva_depto");
                departamento.Ieps = MyHelpers.parseToFloat(dataReader, "ieps_depto");
                departamento.Usar = MyHelpers.parseToString(dataReader, "usar");
                departamento.Minve = minveRepository.getGroupBy(config, from, to, departamento.NumeroDepartamento);
                // The object returned by getGroupBy has its Descripcion and Clave overwritten with
                // the department's own values.
                departamento.Minve.Descripcion = departamento.Descripcion;
                departamento.Minve.Clave = departamento.NumeroDepartamento;
                departamentos.Add(departamento);
            });
            return departamentos;
        }



        private string querySelect() {
            string sql = "";
            string tableDepartamentos = FormatTableDatabase.getTableErp("departamentos");
            // A row whose area_depto is NULL is also excluded, because NULL != 'R' does not
            // evaluate to true in SQL.
            sql = string.Format(@"SELECT * FROM {0} WHERE area_depto != 'R'", tableDepartamentos);
            return sql;
        }
    }
}
