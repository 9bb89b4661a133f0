/*
 * Stores and loads client records in one ERP catalog table, whose name comes from
 * FormatTableDatabase.getTableErp("CATALOGO_CLIENTES"). Every public method follows the same path:
 * a private query builder returns SQL with the table name inserted, the method builds SqlParameter
 * values, and it runs the SQL through an ISqlConnectionDB. Read methods pass a per-row callback
 * that copies reader columns into locals or into ClienteErp objects through readCliente. Write
 * methods turn the affected-row count into a bool. Only updateSaldo, getDiasCredito, update and
 * save use the injected connection; every other method creates its own SqlConnectionDB for each
 * call.
 */
using FirebirdSql.Data.FirebirdClient;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;
using Model.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Model.Concrete
{
    /// <summary>
    /// Implements IClienteErpRepository over SQL Server parameters. Client keys (CLAVE) may be
    /// stored with leading spaces, so most key lookups compare LTRIM(CLAVE) instead of the raw
    /// column.
    /// </summary>
    public class SqlClienteErpRepository : IClienteErpRepository
    {
        #region PROPIEDADES

        /// <summary>
        /// Connection used by updateSaldo, getDiasCredito, update and save. It is set once in the
        /// constructor and never replaced, and it is never null after construction.
        /// </summary>
        private ISqlConnectionDB sqlConnection = null;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// The optional argument lets tests or callers inject a connection. Passing nothing, or
        /// null, gives the repository its own default SqlConnectionDB.
        /// </summary>
        public SqlClienteErpRepository(ISqlConnectionDB sqlConnection = null)
        {
            // The check reassigns the parameter, not the field, and the line after it copies the
            // result into the field. A null argument therefore still ends up as a real connection.
            if (sqlConnection == null)
            {
                sqlConnection = new SqlConnectionDB();
            }

            this.sqlConnection = sqlConnection;
        }

        #endregion

        #region METODOS

        /// <summary>
        /// Sets SALDO for the rows whose trimmed CLAVE equals the trimmed claveCliente. The float
        /// is sent as a parameter value and is never formatted into the SQL text.
        /// </summary>
        public bool updateSaldo(string claveCliente, float nuevoSaldo)
        {
            bool flag = false;
            string query = queryUpdateSaldo();

            var sqlParameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", claveCliente),
                new SqlParameter("@SALDO", nuevoSaldo)
            };

            int row = this.sqlConnection.nonQuery(query, sqlParameters);

            // Any non-negative count counts as success, so an update that matches no client (row
            // == 0) still returns true. Only a negative result from nonQuery gives false.
            flag = row >= 0;
            return flag;
        }

        /// <summary>
        /// Returns 0 when no row matches, because the callback never runs and the initial value
        /// stays.
        /// </summary>
        public int getDiasCredito(string claveCliente)
        {
            var diasCredito = 0;

            // The query trims leading spaces from both the stored CLAVE and the parameter, so a
            // clave passed with leading spaces still matches.
            string query = queryDiasCredito();

            var sqlParameters = new List<IDataParameter>()
            {
                new SqlParameter("@CLAVE",claveCliente)
            };

            // If the callback runs for more than one row, each call overwrites diasCredito, so the
            // last row read decides the result.
            this.sqlConnection.query(query, (dataReader) =>
            {
                diasCredito = dataReader.parseToInt("DIASCRED");
            }, sqlParameters);

            return diasCredito;

        }

        /// <summary>
        /// Returns null when no row matches, so callers must check for null. Because clave.Trim()
        /// is called right away, a null clave throws NullReferenceException before any query runs.
        /// </summary>
        public ClienteErp getClienteByClave(string clave)
        {
            ClienteErp cliente = null;
            string query = queryGetByClave();
            // Uses a fresh SqlConnectionDB instead of the injected field, so an injected test
            // connection does not take part in this lookup.
            SqlConnectionDB sqlConnectionObj = new SqlConnectionDB();

            // The key is trimmed on both ends here, and the query only LTRIMs the column. For
            // example, " C001 " becomes "C001" and matches a stored "   C001", since SQL Server's
            // = ignores trailing spaces.
            var sqlParameters = new List<IDataParameter>()
            {
                new SqlParameter("@CLAVE", clave.Trim())
            };

            // TOP 1 in the query means at most one row reaches this callback. The entity is
            // created inside the callback so that it stays null when nothing is found.
            sqlConnectionObj.query(query, (dataReader) =>
            {
                cliente = new ClienteErp();
                readCliente(cliente, dataReader);
            }, sqlParameters);

            return cliente;
        }

        /// <summary>
        /// Loads every row of the catalog table with no filter or paging. An empty table gives an
        /// empty list, never null.
        /// </summary>
        public IEnumerable<ClienteErp> getClientes()
        {
            List<ClienteErp> clientes = new List<ClienteErp>();
            string query = querySelectAll();
            SqlConnectionDB sqlConnectionObj = new SqlConnectionDB();

            // Passes null as the parameter list because the SELECT has no placeholders. Each row
            // gets its own ClienteErp, so the list never holds the same object twice.
            sqlConnectionObj.query(query, (dataReader) =>
            {
                var cliente = new ClienteErp();
                readCliente(cliente, dataReader);
                clientes.Add(cliente);
            }, null);

            return clientes;
        }

        /// <summary>
        /// Reports whether the catalog table has zero rows.
        /// </summary>
        public bool isEmpty()
        {
            bool empty = false;
            string query = queryEmpty();
            SqlConnectionDB sqlConnectionObj = new SqlConnectionDB();

            // COUNT(*) always returns exactly one row, so this callback normally runs once. If it
            // did not run, the method would return false, not true.
            sqlConnectionObj.query(query, (dataReader) =>
            {
                // Reads the alias "count" defined in queryEmpty with a fallback of 0. A table with
                // 5 rows gives count 5 and empty false, and 0 rows gives empty true.
                int count = MyHelpers.parseToInt(dataReader, "count", 0);
                empty = count == 0;
            }, null);

            return empty;
        }

        /// <summary>
        /// Copies a ClienteSae record into the catalog table as a new row and returns true only
        /// when at least one row is inserted. The parameter names must stay in step with the VALUES
        /// list in queryImport. Adding a column means touching both places.
        /// </summary>
        public bool import(ClienteSae cliente)
        {
            bool flag = false;
            string query = queryImport();
            SqlConnectionDB sqlConnectionObj = new SqlConnectionDB();

            // Some source properties have different names from their parameters, such as
            // CRUZAMIENTO feeding @CRUZAMIENTOS. The two date fields ULT_PAGOF and FCH_ULTCOM are
            // sent as DBNull when they still hold DateTime.MinValue, so an unset date is stored as
            // NULL rather than as year 0001.
            var sqlParameters = new List<IDataParameter>{
                new SqlParameter("@CLAVE",cliente.CLAVE),
                new SqlParameter("@STATUS",cliente.STATUS),
                new SqlParameter("@NOMBRE",cliente.NOMBRE),
                new SqlParameter("@RFC",cliente.RFC),
                new SqlParameter("@CALLE",cliente.CALLE),
                new SqlParameter("@NUMINT", cliente.NUMINT),
                new SqlParameter("@NUMEXT", cliente.NUMEXT),
                new SqlParameter("@CRUZAMIENTOS", cliente.CRUZAMIENTO),
                new SqlParameter("@CRUZAMIENTOS2", cliente.CRUZAMIENTO2),
                new SqlParameter("@COLONIA", cliente.COLONIA),
                new SqlParameter("@CODIGO", cliente.CODIGO), 
                new SqlParameter("@LOCALIDAD", cliente.LOCALIDAD),
                new SqlParameter("@MUNICIPIO", cliente.MUNICIPIO),
                new SqlParameter("@ESTADO", cliente.ESTADO),
                new SqlParameter("@PAIS", cliente.PAIS),
                new SqlParameter("@NACIONALIDAD", cliente.NACIONALIDAD),
                new SqlParameter("@REFERDIR", cliente.REFERDIR),
                new SqlParameter("@TELEFONO", cliente.TELEFONO),
                new SqlParameter("@CLASIFIC", cliente.CLASIFIC),
                new SqlParameter("@FAX", cliente.FAX),
                new SqlParameter("@PAG_WEB", cliente.PAG_WEB),
                new SqlParameter("@CURP", cliente.CURP),
                new SqlParameter("@CVE_ZONA", cliente.CVE_ZONA),
                new SqlParameter("@IMPRIR", cliente.IMPRIR),
                new SqlParameter("@MAIL", cliente.MAIL),
                new SqlParameter("@NIVELSEC", cliente.NIVELSEC),
                new SqlParameter("@ENVIOSILEN", cliente.ENVIOSILEN),
                new SqlParameter("@EMAILPRED", cliente.EMAILPRED),
                new SqlParameter("@DIAREV", cliente.DIAREV),
                new SqlParameter("@DIAPAGO", cliente.DIAPAGO),
                new SqlParameter("@CON_CREDITO", cliente.CON_CREDITO),
                new SqlParameter("@DIASCRED", cliente.DIASCRED),
                new SqlParameter("@LIMCRED", cliente.LIMCRED),
                new SqlParameter("@SALDO", cliente.SALDO),
                new SqlParameter("@LISTA_PREC", cliente.LISTA_PREC),
                new SqlParameter("@CVE_BITA", cliente.CVE_BITA),
                new SqlParameter("@ULT_PAGOD", cliente.ULT_PAGOD),
                new SqlParameter("@ULT_PAGOM", cliente.ULT_PAGOM),
                cliente.ULT_PAGOF==DateTime.MinValue
                    ? new SqlParameter("@ULT_PAGOF", DBNull.Value) 
                    : new SqlParameter("@ULT_PAGOF", cliente.ULT_PAGOF),
                new SqlParameter("@DESCUENTO", cliente.DESCUENTO),
                new SqlParameter("@ULT_VENTAD", cliente.ULT_VENTAD),
                new SqlParameter("@ULT_COMPM", cliente.ULT_COMPM),
                cliente.FCH_ULTCOM==DateTime.MinValue
                    ? new SqlParameter("@FCH_ULTCOM", DBNull.Value) 
                    : new SqlParameter("@FCH_ULTCOM", cliente.FCH_ULTCOM),
                new SqlParameter("@VENTAS", cliente.VENTAS),
                new SqlParameter("@CVE_VEND", cliente.CVE_VEND),
                new SqlParameter("@CVE_OBS", cliente.CVE_OBS),
                new SqlParameter("@TIPO_EMPRESA", cliente.TIPO_EMPRESA),
                new SqlParameter("@MATRIZ", cliente.MATRIZ),
                new SqlParameter("@PROSPECTO", cliente.PROSPECTO),
                new SqlParameter("@CALLE_ENVIO", cliente.CALLE_ENVIO),
                new SqlParameter("@NUMINT_ENVIO", cliente.NUMINT_ENVIO),
                new SqlParameter("@NUMEXT_ENVIO", cliente.NUMEXT_ENVIO),
                new SqlParameter("@CRUZAMIENTOS_ENVIO", cliente.CRUZAMIENTOS_ENVIO),
                new SqlParameter("@CRUZAMIENTOS_ENVIO2", cliente.CRUZAMIENTOS_ENVIO2),
                new SqlParameter("@COLONIA_ENVIO", cliente.COLONIA_ENVIO),
                new SqlParameter("@LOCALIDAD_ENVIO", cliente.LOCALIDAD_ENVIO),
                new SqlParameter("@MUNICIPIO_ENVIO", cliente.MUNICIPIO_ENVIO),
                new SqlParameter("@ESTADO_ENVIO", cliente.ESTADO_ENVIO),
                new SqlParameter("@PAIS_ENVIO", cliente.PAIS_ENVIO),
                new SqlParameter("@CODIGO_ENVIO", cliente.CODIGO_ENVIO),
                new SqlParameter("@CVE_ZONA_ENVIO", cliente.CVE_ZONA_ENVIO),
                new SqlParameter("@REFERENCIA_ENVIO", cliente.REFERENCIA_ENVIO),
                new SqlParameter("@CUENTA_CONTABLE", cliente.CUENTA_CONTABLE),
                new SqlParameter("@ADDENDAF", cliente.ADDENDAF),
                new SqlParameter("@ADDENDAD", cliente.ADDENDAD),
                new SqlParameter("@NAMESPACE", cliente.NAMESPACE),
                new SqlParameter("@METODODEPAGO", cliente.METODODEPAGO),
                new SqlParameter("@NUMCTAPAGO", cliente.NUMCTAPAGO)
            };

            // Uses its own SqlConnectionDB, so the injected connection is not involved in imports.
            int row = sqlConnectionObj.nonQuery(query, sqlParameters);

            // An insert that reports 0 rows, or a negative count, leaves flag false.
            if (row >= 1)
            {
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// Overwrites the editable columns of the client matched by CLAVE. CLAVE itself only serves
        /// as the key and is never changed here. Returns true when at least one row is updated.
        /// </summary>
        public bool update(ClienteErp cliente)
        {
            bool flag = false;
            string query = queryUpdate();

            // Only the columns named in queryUpdate are written. Fields such as SALDO, STATUS or
            // the billing (_fact1/_fact2) data are not in this list, so they keep their stored
            // values.
            var sqlParameters = new List<IDataParameter>{
                new SqlParameter("@NOMBRE",cliente.NOMBRE),
                new SqlParameter("@CLAVE",cliente.CLAVE),
                new SqlParameter("@RFC",cliente.RFC),
                new SqlParameter("@CURP",cliente.CURP),
                new SqlParameter("@apellido_p",cliente.apellido_p),
                new SqlParameter("@apellido_m",cliente.apellido_m),
                new SqlParameter("@razon_social",cliente.razon_social),
                new SqlParameter("@contacto",cliente.contacto),
                new SqlParameter("@CRUZAMIENTOS",cliente.CRUZAMIENTOS),
                new SqlParameter("@CRUZAMIENTOS2",cliente.CRUZAMIENTOS2),
                new SqlParameter("@CALLE",cliente.CALLE),
                new SqlParameter("@NUMEXT",cliente.NUMEXT),
                new SqlParameter("@NUMINT",cliente.NUMINT), 
                new SqlParameter("@ESTADO",cliente.ESTADO),
                new SqlParameter("@MUNICIPIO",cliente.MUNICIPIO),
                new SqlParameter("@LOCALIDAD",cliente.LOCALIDAD),
                new SqlParameter("@COLONIA",cliente.COLONIA),
                new SqlParameter("@PAIS",cliente.PAIS),
                new SqlParameter("@CODIGO",cliente.CODIGO),
                new SqlParameter("@telefono_cel",cliente.telefono_cel),
                new SqlParameter("@telefono_casa",cliente.telefono_casa),
                new SqlParameter("@telefono_trabajo",cliente.telefono_trabajo),
                new SqlParameter("@telefono_contacto",cliente.telefono_contacto),
                new SqlParameter("@CLASIFIC",cliente.CLASIFIC),
                new SqlParameter("@NACIONALIDAD",cliente.NACIONALIDAD),
                new SqlParameter("@EMAILPRED",cliente.EMAILPRED),
                new SqlParameter("@credito_autorizado",cliente.credito_autorizado),
                new SqlParameter("@CVE_ZONA",cliente.CVE_ZONA),
                new SqlParameter("@CUENTA_CONTABLE",cliente.CUENTA_CONTABLE),
                new SqlParameter("@origen_fuente",cliente.origen_fuente),
                new SqlParameter("@ife",cliente.ife),
                new SqlParameter("@sexo",cliente.sexo),
                new SqlParameter("@tipo_actividad",cliente.tipo_actividad),
                new SqlParameter("@TIPO_CLIENTE",cliente.TIPO_CLIENTE)
            };

            // Runs on the injected connection. Since the WHERE clause trims both sides, every row
            // whose trimmed key matches is updated, and the count can be more than 1.
            int row = sqlConnection.nonQuery(query, sqlParameters);

            if (row >= 1)
            {
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// Inserts a new client from a ClienteErp and returns true when at least one row is
        /// inserted. As a side effect, the caller's cliente.CLAVE is rewritten to the formatted
        /// key.
        /// </summary>
        public bool save(ClienteErp cliente)
        {
            bool flag = false;
            string query = querySave();

            // Formats the key with MyHelpers.setFormatClaveSae, using a length argument of 10,
            // before any parameter is built. Both @CLAVE and the @MATRIZ choice below see the
            // formatted value, so moving this line down would store two different forms of the
            // key.
            cliente.CLAVE = MyHelpers.setFormatClaveSae(cliente.CLAVE, 10);

            // The parameter order follows the VALUES list in querySave. SqlParameter binds by
            // name, so it is the names, not the order, that must match the placeholders.
            var sqlParameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE",cliente.CLAVE),
                new SqlParameter("@RFC",cliente.RFC),
                new SqlParameter("@CURP",cliente.CURP),
                new SqlParameter("@NOMBRE",cliente.NOMBRE),
                new SqlParameter("@apellido_p",cliente.apellido_p),
                new SqlParameter("@apellido_m",cliente.apellido_m),
                new SqlParameter("@razon_social",cliente.razon_social),
                new SqlParameter("@contacto",cliente.contacto),
                new SqlParameter("@CALLE",cliente.CALLE),
                new SqlParameter("@NUMINT",cliente.NUMINT),
                new SqlParameter("@NUMEXT",cliente.NUMEXT),
                new SqlParameter("@CRUZAMIENTOS",cliente.CRUZAMIENTOS),
                new SqlParameter("@CRUZAMIENTOS2",cliente.CRUZAMIENTOS2),
                new SqlParameter("@COLONIA",cliente.COLONIA),
                new SqlParameter("@LOCALIDAD",cliente.LOCALIDAD),
                new SqlParameter("@ESTADO",cliente.ESTADO),
                new SqlParameter("@MUNICIPIO",cliente.MUNICIPIO),
                new SqlParameter("@PAIS",cliente.PAIS),
                new SqlParameter("@CODIGO",cliente.CODIGO),
                new SqlParameter("@telefono_cel",cliente.telefono_cel),
                new SqlParameter("@telefono_casa",cliente.telefono_casa),
                new SqlParameter("@telefono_trabajo",cliente.telefono_trabajo),
                new SqlParameter("@telefono_contacto",cliente.telefono_contacto),
                new SqlParameter("@STATUS",cliente.STATUS),
                new SqlParameter("@EMAILPRED",cliente.EMAILPRED),
                new SqlParameter("@tipo_persona_fact1",cliente.tipo_persona_fact1),
                new SqlParameter("@clave_fact1",cliente.clave_fact1),
                new SqlParameter("@rfc_fact1",cliente.rfc_fact1),
                new SqlParameter("@nombre_fact1",cliente.nombre_fact1),
                new SqlParameter("@apellido_p_fact1",cliente.apellido_p_fact1),
                new SqlParameter("@apellido_m_fact1",cliente.apellido_m_fact1),
                new SqlParameter("@razon_social_fact1",cliente.razon_social_fact1),
                new SqlParameter("@calle_fact1",cliente.calle_fact1),
                new SqlParameter("@numint_fact1",cliente.numint_fact1),
                new SqlParameter("@numext_fact1",cliente.numext_fact1),
                new SqlParameter("@colonia_fact1",cliente.colonia_fact1),
                new SqlParameter("@localidad_fact1",cliente.localidad_fact1),
                new SqlParameter("@municipio_fact1",cliente.municipio_fact1),
                new SqlParameter("@pais_fact1",cliente.pais_fact1),
                new SqlParameter("@estado_fact1",cliente.estado_fact1),
                new SqlParameter("@codigo_fact1",cliente.codigo_fact1),
                new SqlParameter("@mail_fact1",cliente.mail_fact1),
                new SqlParameter("@tipo_persona_fact2",cliente.tipo_persona_fact2),
                new SqlParameter("@clave_fact2",cliente.clave_fact2),
                new SqlParameter("@rfc_fact2",cliente.rfc_fact2),
                new SqlParameter("@nombre_fact2",cliente.nombre_fact2),
                new SqlParameter("@apellido_p_fact2",cliente.apellido_p_fact2),
                new SqlParameter("@apellido_m_fact2",cliente.apellido_m_fact2),
                new SqlParameter("@razon_social_fact2",cliente.razon_social_fact2),
                new SqlParameter("@calle_fact2",cliente.calle_fact2),
                new SqlParameter("@numint_fact2",cliente.numint_fact2),
                new SqlParameter("@numext_fact2",cliente.numext_fact2),
                new SqlParameter("@colonia_fact2",cliente.colonia_fact2),
                new SqlParameter("@localidad_fact2",cliente.localidad_fact2),
                new SqlParameter("@municipio_fact2",cliente.municipio_fact2),
                new SqlParameter("@pais_fact2",cliente.pais_fact2),
                new SqlParameter("@estado_fact2",cliente.estado_fact2),
                new SqlParameter("@codigo_fact2",cliente.codigo_fact2),
                new SqlParameter("@mail_fact2",cliente.mail_fact2),
                new SqlParameter("CVE_ZONA",cliente.CVE_ZONA),
                new SqlParameter("@CLASIFIC",cliente.CLASIFIC),
                new SqlParameter("@NACIONALIDAD",cliente.NACIONALIDAD),
                new SqlParameter("@CUENTA_CONTABLE",cliente.CUENTA_CONTABLE),
                new SqlParameter("@fecha_alta",cliente.fecha_alta),
                new SqlParameter("@origen_fuente",cliente.origen_fuente),
                new SqlParameter("@ife",cliente.ife),
                new SqlParameter("@sexo",cliente.sexo),
                new SqlParameter("@tipo_actividad",cliente.tipo_actividad),
                new SqlParameter("@IMPRIR",cliente.IMPRIR),
                new SqlParameter("@MAIL",cliente.MAIL),
                new SqlParameter("@NIVELSEC",cliente.NIVELSEC),
                new SqlParameter("@ENVIOSILEN",cliente.ENVIOSILEN),
                new SqlParameter("@SALDO",cliente.SALDO),
                new SqlParameter("@ULT_PAGOM",cliente.ULT_PAGOM),
                new SqlParameter("@ULT_COMPM",cliente.ULT_COMPM),
                new SqlParameter("@VENTAS",cliente.VENTAS),
                new SqlParameter("@CVE_OBS",cliente.CVE_OBS),
                new SqlParameter("@TIPO_EMPRESA",cliente.TIPO_EMPRESA),
                cliente.TIPO_EMPRESA==ClienteErp.TIPO_MATRIZ
                    ? new SqlParameter("@MATRIZ",cliente.CLAVE)
                    : new SqlParameter("@MATRIZ",cliente.MATRIZ),
                new SqlParameter("@PROSPECTO",cliente.PROSPECTO),
                new SqlParameter("@credito_autorizado",cliente.credito_autorizado),
                new SqlParameter("@CON_CREDITO",cliente.CON_CREDITO),
                new SqlParameter("@LIMCRED",cliente.LIMCRED),
                new SqlParameter("@DIASCRED",cliente.DIASCRED),
                new SqlParameter("@FACTURA_DEFAULT",cliente.FACTURA_DEFAULT),
                new SqlParameter("@TIPO_CLIENTE",cliente.TIPO_CLIENTE),
                new SqlParameter("@TIPO_PERSONA",cliente.TIPO_PERSONA)
            };

            // Runs on the injected connection, unlike import, which opens its own.
            int rows = sqlConnection.nonQuery(query, sqlParameters);

            if (rows >= 1)
            {
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// Returns clients whose NOMBRE contains the given text anywhere. For example, "ana"
        /// becomes the pattern '%ana%'.
        /// </summary>
        public IEnumerable<ClienteErp> searchClientesNombre(string nombre)
        {
            List<ClienteErp> clientes = new List<ClienteErp>();
            string query = queryFilterNombre();
            SqlConnectionDB sqlConnectionObj = new SqlConnectionDB();

            // A null name is sent as "", which turns the pattern into '%%' and matches every row
            // with a non-null NOMBRE. Characters such as % and _ in the input keep their LIKE
            // meaning.
            var sqlParameters = new List<IDataParameter>()
            {
                new SqlParameter("@NOMBRE", nombre ?? "")
            };

            // Each matching row gets its own new ClienteErp, filled by readCliente. No matches
            // give an empty list.
            sqlConnectionObj.query(query, (dataReader) =>
            {
                var cliente = new ClienteErp();
                readCliente(cliente, dataReader);
                clientes.Add(cliente);
            }, sqlParameters);

            return clientes;
        }

        /// <summary>
        /// Substring search on CLAVE. Unlike the exact-key lookups, no trimming is applied, and a
        /// null clave is sent as "", so it matches every row with a non-null CLAVE.
        /// </summary>
        public IEnumerable<ClienteErp> searchClientesClave(string clave)
        {
            List<ClienteErp> clientes = new List<ClienteErp>();
            string query = queryFilterClave();
            SqlConnectionDB sqlConnectionObj = new SqlConnectionDB();

            var sqlParameters = new List<IDataParameter>()
            {
                new SqlParameter("@CLAVE", clave ?? "")
            };

            sqlConnectionObj.query(query, (dataReader) =>
            {
                var cliente = new ClienteErp();
                readCliente(cliente, dataReader);
                clientes.Add(cliente);
            }, sqlParameters);

            return clientes;
        }

        /// <summary>
        /// Returns the TIPO_CLIENTE of the client whose trimmed key matches, or "" when no row
        /// matches, because the callback never runs.
        /// </summary>
        public string getTipoCliente(string clave)
        {
            string tipoCliente = "";

            string query = queryTipoCliente();

            var sqlParameters = new List<IDataParameter>(){
                new SqlParameter("@CLAVE",clave)
            };

            SqlConnectionDB sqlConnectionObj = new SqlConnectionDB();
            // If several rows share the same trimmed key, each callback overwrites tipoCliente and
            // the last row read wins.
            sqlConnectionObj.query(query, (dataReader) =>
            {
                tipoCliente = dataReader.parseToString("TIPO_CLIENTE");
            }, sqlParameters);

            return tipoCliente;
        }

        #endregion

        #region METODOS PRIVADOS

        /// <summary>
        /// Copies one reader row into an existing ClienteErp. It is shared by every read that
        /// builds whole entities. Those reads all come from SELECT * on the catalog table, so the
        /// column names here follow that table's layout.
        /// </summary>
        private void readCliente(ClienteErp cliente, IDataReader dataReader)
        {
            // This first block and the CAPTURA block below read several of the same columns into
            // the same properties. The later assignment is the one the entity ends with, but since
            // both read the same column, the value is identical.
            cliente.CLAVE = dataReader.parseToString("CLAVE");
            cliente.NOMBRE = dataReader.parseToString("NOMBRE");
            cliente.apellido_p = dataReader.parseToString("apellido_p");
            cliente.apellido_m = dataReader.parseToString("apellido_m");
            cliente.RFC = dataReader.parseToString("RFC");
            cliente.clave_fact1 = dataReader.parseToString("clave_fact1");
            cliente.clave_fact2 = dataReader.parseToString("clave_fact2");
            cliente.CALLE = dataReader.parseToString("CALLE");
            cliente.NUMEXT = dataReader.parseToString("NUMEXT");
            cliente.NUMINT = dataReader.parseToString("NUMINT");
            cliente.COLONIA = dataReader.parseToString("COLONIA");
            cliente.LOCALIDAD = dataReader.parseToString("LOCALIDAD");
            cliente.MUNICIPIO = dataReader.parseToString("MUNICIPIO");
            cliente.PAIS = dataReader.parseToString("PAIS");
            cliente.ESTADO = dataReader.parseToString("ESTADO");
            cliente.CODIGO = dataReader.parseToString("CODIGO");

            cliente.razon_social = dataReader.parseToString("razon_social");
            cliente.mail_fact1 = dataReader.parseToString("mail_fact1");
            cliente.TIPO_PERSONA = dataReader.parseToString("TIPO_PERSONA");

            #region CAPTURA

            // Covers the capture fields, including both billing profiles (_fact1 and _fact2).
            // fecha_alta is read as a date, NIVELSEC and CVE_OBS as ints, and the money columns as
            // floats.
            cliente.CLAVE = dataReader.parseToString("CLAVE");
            cliente.RFC = dataReader.parseToString("RFC");
            cliente.CURP = dataReader.parseToString("CURP");
            cliente.NOMBRE = dataReader.parseToString("NOMBRE");
            cliente.apellido_p = dataReader.parseToString("apellido_p");
            cliente.apellido_m = dataReader.parseToString("apellido_m");
            cliente.razon_social = dataReader.parseToString("razon_social");
            cliente.contacto = dataReader.parseToString("contacto");
            cliente.CALLE = dataReader.parseToString("CALLE");
            cliente.NUMINT = dataReader.parseToString("NUMINT");
            cliente.NUMEXT = dataReader.parseToString("NUMEXT");
            cliente.CRUZAMIENTOS = dataReader.parseToString("CRUZAMIENTOS");
            cliente.CRUZAMIENTOS2 = dataReader.parseToString("CRUZAMIENTOS2");
            cliente.COLONIA = dataReader.parseToString("COLONIA");
            cliente.LOCALIDAD = dataReader.parseToString("LOCALIDAD");
            cliente.ESTADO = dataReader.parseToString("ESTADO");
            cliente.MUNICIPIO = dataReader.parseToString("MUNICIPIO");
            cliente.PAIS = dataReader.parseToString("PAIS");
            cliente.CODIGO = dataReader.parseToString("CODIGO");
            cliente.telefono_cel = dataReader.parseToString("telefono_cel");
            cliente.telefono_casa = dataReader.parseToString("telefono_casa");
            cliente.telefono_trabajo = dataReader.parseToString("telefono_trabajo");
            cliente.telefono_contacto = dataReader.parseToString("telefono_contacto");
            cliente.STATUS = dataReader.parseToString("STATUS");
            cliente.EMAILPRED = dataReader.parseToString("EMAILPRED");
            cliente.tipo_persona_fact1 = dataReader.parseToString("tipo_persona_fact1");
            cliente.clave_fact1 = dataReader.parseToString("clave_fact1");
            cliente.rfc_fact1 = dataReader.parseToString("rfc_fact1");
            cliente.nombre_fact1 = dataReader.parseToString("nombre_fact1");
            cliente.apellido_p_fact1 = dataReader.parseToString("apellido_p_fact1");
            cliente.apellido_m_fact1 = dataReader.parseToString("apellido_m_fact1");
            cliente.razon_social_fact1 = dataReader.parseToString("razon_social_fact1");
            cliente.calle_fact1 = dataReader.parseToString("calle_fact1");
            cliente.numint_fact1 = dataReader.parseToString("numint_fact1");
            cliente.numext_fact1 = dataReader.parseToString("numext_fact1");
            cliente.colonia_fact1 = dataReader.parseToString("colonia_fact1");
            cliente.localidad_fact1 = dataReader.parseToString("localidad_fact1");
            cliente.municipio_fact1 = dataReader.parseToString("municipio_fact1");
            cliente.pais_fact1 = dataReader.parseToString("pais_fact1");
            cliente.estado_fact1 = dataReader.parseToString("estado_fact1");
            cliente.codigo_fact1 = dataReader.parseToString("codigo_fact1");
            cliente.mail_fact1 = dataReader.parseToString("mail_fact1");

            cliente.tipo_persona_fact2 = dataReader.parseToString("tipo_persona_fact2");
            cliente.clave_fact2 = dataReader.parseToString("clave_fact2");
            cliente.rfc_fact2 = dataReader.parseToString("rfc_fact2");
            cliente.nombre_fact2 = dataReader.parseToString("nombre_fact2");
            cliente.apellido_p_fact2 = dataReader.parseToString("apellido_p_fact2");
            cliente.apellido_m_fact2 = dataReader.parseToString("apellido_m_fact2");
            cliente.razon_social_fact2 = dataReader.parseToString("razon_social_fact2");
            cliente.calle_fact2 = dataReader.parseToString("calle_fact2");
            cliente.numint_fact2 = dataReader.parseToString("numint_fact2");
            cliente.numext_fact2 = dataReader.parseToString("numext_fact2");
            cliente.colonia_fact2 = dataReader.parseToString("colonia_fact2");
            cliente.localidad_fact2 = dataReader.parseToString("localidad_fact2");
            cliente.municipio_fact2 = dataReader.parseToString("municipio_fact2");
            cliente.pais_fact2 = dataReader.parseToString("pais_fact2");
            cliente.estado_fact2 = dataReader.parseToString("estado_fact2");
            cliente.codigo_fact2 = dataReader.parseToString("codigo_fact2");
            cliente.mail_fact2 = dataReader.parseToString("mail_fact2");
            cliente.CVE_ZONA = dataReader.parseToString("CVE_ZONA");
            cliente.CLASIFIC = dataReader.parseToString("CLASIFIC");
            cliente.NACIONALIDAD = dataReader.parseToString("NACIONALIDAD");
            cliente.CUENTA_CONTABLE = dataReader.parseToString("CUENTA_CONTABLE");
            cliente.fecha_alta = dataReader.parseToDate("fecha_alta");
            cliente.origen_fuente = dataReader.parseToString("origen_fuente");
            cliente.ife = dataReader.parseToString("ife");
            cliente.sexo = dataReader.parseToString("sexo");
            cliente.tipo_actividad = dataReader.parseToString("tipo_actividad");

            cliente.IMPRIR = dataReader.parseToString("IMPRIR");
            cliente.MAIL = dataReader.parseToString("MAIL");
            cliente.NIVELSEC = dataReader.parseToInt("NIVELSEC");
            cliente.ENVIOSILEN = dataReader.parseToString("ENVIOSILEN");
            // SALDO, ULT_PAGOM, ULT_COMPM and VENTAS are read as floats. These are the same types
            // that save and updateSaldo send back as parameters.
            cliente.SALDO = dataReader.parseToFloat("SALDO");//SALDO
            cliente.ULT_PAGOM = dataReader.parseToFloat("ULT_PAGOM");//Ult. pago
            cliente.ULT_COMPM = dataReader.parseToFloat("ULT_COMPM");//ULT. Compra
            cliente.VENTAS = dataReader.parseToFloat("VENTAS");//VENTAS
            cliente.CVE_OBS = dataReader.parseToInt("CVE_OBS");
            cliente.TIPO_EMPRESA = dataReader.parseToString("TIPO_EMPRESA");
            cliente.MATRIZ = dataReader.parseToString("MATRIZ");
            cliente.PROSPECTO = dataReader.parseToString("PROSPECTO");
            cliente.CON_CREDITO = dataReader.parseToString("CON_CREDITO");
            // LIMCRED is read as a float and truncated to the entity's int, so any fractional part
            // stored in the column is not kept on the entity.
            cliente.LIMCRED = (int)dataReader.parseToFloat("LIMCRED");
            cliente.DIASCRED = dataReader.parseToInt("DIASCRED");
            cliente.credito_autorizado = dataReader.parseToString("credito_autorizado");
            cliente.FACTURA_DEFAULT = dataReader.parseToString("FACTURA_DEFAULT");
            cliente.TIPO_CLIENTE = dataReader.parseToString("TIPO_CLIENTE");

            // TIPO_EMPRESA and TIPO_PERSONA are read once more here from the same columns, so the
            // entity's final values are unchanged by this repetition.
            cliente.TIPO_EMPRESA = dataReader.parseToString("TIPO_EMPRESA");
            cliente.TIPO_PERSONA = dataReader.parseToString("TIPO_PERSONA");

            #endregion

        }

        /// <summary>
        /// Full-table select used by getClientes. Only the table name is inserted into the text,
        /// and it comes from FormatTableDatabase, not from caller input.
        /// </summary>
        private string querySelectAll()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            string query = $@"SELECT * FROM {table}";

            return query;
        }

        private string queryFilterNombre()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            // The wildcards are joined to the parameter inside SQL, so the name travels as a
            // parameter value and never becomes part of the SQL text.
            string query = $@"SELECT * FROM {table} WHERE NOMBRE LIKE '%' + @NOMBRE + '%'";

            return query;
        }

        private string queryFilterClave()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            // Same pattern as the name filter, but on CLAVE, and without LTRIM, since a substring
            // match does not depend on leading spaces.
            string query = $@"SELECT * FROM {table} WHERE CLAVE LIKE '%' + @CLAVE + '%'";

            return query;
        }

        private string queryGetByClave()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            // Only the column is LTRIMmed, because getClienteByClave already trims the parameter
            // in C#. TOP 1 limits the result to a single row even when keys repeat after trimming.
            string query = $@"SELECT TOP 1* FROM {table} WHERE LTRIM(CLAVE) =@CLAVE";

            return query;
        }

        private string queryEmpty()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            // The alias "count" must match the column name that isEmpty reads.
            string query = $@"SELECT COUNT(*) AS count FROM {table}";

            return query;
        }

        /// <summary>
        /// Builds the INSERT used by import. The column list and the VALUES list are written out by
        /// hand, so their positions must line up one for one, and each placeholder must have a
        /// parameter of the same name in import.
        /// </summary>
        private string queryImport()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            var query = "";
            // The closing parenthesis of the column list is followed directly by the VALUES text
            // from the next line, with no space between them.
            query += $@"INSERT INTO {table}(CLAVE,STATUS,NOMBRE,RFC,CALLE,NUMINT,NUMEXT,CRUZAMIENTOS,CRUZAMIENTOS2,COLONIA,CODIGO,LOCALIDAD,MUNICIPIO,ESTADO,PAIS,NACIONALIDAD,REFERDIR,TELEFONO,CLASIFIC,FAX,PAG_WEB,CURP,CVE_ZONA,IMPRIR,MAIL, NIVELSEC, ENVIOSILEN, EMAILPRED, DIAREV, DIAPAGO, CON_CREDITO, DIASCRED, LIMCRED, SALDO, LISTA_PREC,CVE_BITA,ULT_PAGOD,ULT_PAGOM,ULT_PAGOF,DESCUENTO,ULT_VENTAD,ULT_COMPM,FCH_ULTCOM,VENTAS,CVE_VEND,CVE_OBS,TIPO_EMPRESA,MATRIZ,PROSPECTO,CALLE_ENVIO,NUMINT_ENVIO,NUMEXT_ENVIO,CRUZAMIENTOS_ENVIO,CRUZAMIENTOS_ENVIO2,COLONIA_ENVIO,LOCALIDAD_ENVIO,MUNICIPIO_ENVIO,ESTADO_ENVIO,PAIS_ENVIO,CODIGO_ENVIO,CVE_ZONA_ENVIO,REFERENCIA_ENVIO,CUENTA_CONTABLE,ADDENDAF,ADDENDAD,NAMESPACE,METODODEPAGO,NUMCTAPAGO)";

            // ULT_PAGOF and FCH_ULTCOM receive NULL through their parameters when import sees
            // DateTime.MinValue.
            query += "VALUES(@CLAVE,@STATUS,@NOMBRE,@RFC,@CALLE,@NUMINT,@NUMEXT,@CRUZAMIENTOS,@CRUZAMIENTOS2,@COLONIA,@CODIGO,@LOCALIDAD,@MUNICIPIO,@ESTADO,@PAIS,@NACIONALIDAD,@REFERDIR,@TELEFONO,@CLASIFIC,@FAX,@PAG_WEB,@CURP,@CVE_ZONA,@IMPRIR,@MAIL,@NIVELSEC,@ENVIOSILEN,@EMAILPRED,@DIAREV,@DIAPAGO,@CON_CREDITO,@DIASCRED,@LIMCRED,@SALDO,@LISTA_PREC,@CVE_BITA,@ULT_PAGOD,@ULT_PAGOM,@ULT_PAGOF,@DESCUENTO,@ULT_VENTAD,@ULT_COMPM,@FCH_ULTCOM,@VENTAS,@CVE_VEND,@CVE_OBS,@TIPO_EMPRESA,@MATRIZ,@PROSPECTO,@CALLE_ENVIO,@NUMINT_ENVIO,@NUMEXT_ENVIO,@CRUZAMIENTOS_ENVIO,@CRUZAMIENTOS_ENVIO2,@COLONIA_ENVIO,@LOCALIDAD_ENVIO,@MUNICIPIO_ENVIO,@ESTADO_ENVIO,@PAIS_ENVIO,@CODIGO_ENVIO,@CVE_ZONA_ENVIO,@REFERENCIA_ENVIO,@CUENTA_CONTABLE,@ADDENDAF,@ADDENDAD,@NAMESPACE,@METODODEPAGO,@NUMCTAPAGO);";

            return query;
        }

        private string querySave()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            var query = "";
            // The INSERT used by save. Each column here needs a matching placeholder in VALUES and
            // a parameter in save, and MATRIZ receives either the client's own key or its stored
            // MATRIZ.
            query += $@"INSERT INTO {table}(CLAVE,RFC,CURP,NOMBRE,apellido_p,apellido_m,razon_social,contacto,CALLE,NUMINT,NUMEXT,CRUZAMIENTOS,CRUZAMIENTOS2,COLONIA,LOCALIDAD,ESTADO,MUNICIPIO,PAIS,CODIGO,telefono_cel,telefono_casa,telefono_trabajo,telefono_contacto,STATUS,EMAILPRED,tipo_persona_fact1,clave_fact1,rfc_fact1,nombre_fact1,apellido_p_fact1,apellido_m_fact1,razon_social_fact1,calle_fact1,numint_fact1,numext_fact1,colonia_fact1,localidad_fact1,municipio_fact1,pais_fact1,estado_fact1,codigo_fact1,mail_fact1,tipo_persona_fact2,clave_fact2,rfc_fact2,nombre_fact2,apellido_p_fact2,apellido_m_fact2,razon_social_fact2,calle_fact2,numint_fact2,numext_fact2,colonia_fact2,localidad_fact2,municipio_fact2,pais_fact2,estado_fact2,codigo_fact2,mail_fact2,CVE_ZONA,CLASIFIC,NACIONALIDAD,CUENTA_CONTABLE,fecha_alta,origen_fuente,ife,sexo,tipo_actividad,IMPRIR,MAIL,NIVELSEC,ENVIOSILEN,SALDO,ULT_PAGOM,ULT_COMPM,VENTAS,CVE_OBS,TIPO_EMPRESA,MATRIZ,PROSPECTO,CON_CREDITO,LIMCRED,DIASCRED,credito_autorizado,FACTURA_DEFAULT,TIPO_CLIENTE,TIPO_PERSONA)";

            query += "VALUES(@CLAVE,@RFC,@CURP,@NOMBRE,@apellido_p,@apellido_m,@razon_social,@contacto,@CALLE,@NUMINT,@NUMEXT,@CRUZAMIENTOS,@CRUZAMIENTOS2,@COLONIA,@LOCALIDAD,@ESTADO,@MUNICIPIO,@PAIS,@CODIGO,@telefono_cel,@telefono_casa,@telefono_trabajo,@telefono_contacto,@STATUS,@EMAILPRED,@tipo_persona_fact1,@clave_fact1,@rfc_fact1,@nombre_fact1,@apellido_p_fact1,@apellido_m_fact1,@razon_social_fact1,@calle_fact1,@numint_fact1,@numext_fact1,@colonia_fact1,@localidad_fact1,@municipio_fact1,@pais_fact1,@estado_fact1,@codigo_fact1,@mail_fact1,@tipo_persona_fact2,@clave_fact2,@rfc_fact2,@nombre_fact2,@apellido_p_fact2,@apellido_m_fact2,@razon_social_fact2,@calle_fact2,@numint_fact2,@numext_fact2,@colonia_fact2,@localidad_fact2,@municipio_fact2,@pais_fact2,@estado_fact2,@codigo_fact2,@mail_fact2,@CVE_ZONA,@CLASIFIC,@NACIONALIDAD,@CUENTA_CONTABLE,@fecha_alta,@origen_fuente,@ife,@sexo,@tipo_actividad,@IMPRIR,@MAIL,@NIVELSEC,@ENVIOSILEN,@SALDO,@ULT_PAGOM,@ULT_COMPM,@VENTAS,@CVE_OBS,@TIPO_EMPRESA,@MATRIZ,@PROSPECTO,@CON_CREDITO,@LIMCRED,@DIASCRED,@credito_autorizado,@FACTURA_DEFAULT,@TIPO_CLIENTE,@TIPO_PERSONA);";

            return query;
        }

        private string queryUpdate()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            string query="";
            // The UPDATE is assembled from several string pieces. Each piece ends with a comma,
            // and the last SET item ends with a space, so that the joined text stays valid SQL.
            query += $@"UPDATE {table} SET RFC=@RFC,CURP=@CURP,NOMBRE=@NOMBRE,apellido_p=@apellido_p,apellido_m=@apellido_m,razon_social=@razon_social,";

            query += "contacto=@contacto,CALLE=@CALLE,CRUZAMIENTOS=@CRUZAMIENTOS,CRUZAMIENTOS2=@CRUZAMIENTOS2,NUMEXT=@NUMEXT,NUMINT=@NUMINT,ESTADO=@ESTADO,MUNICIPIO=@MUNICIPIO,LOCALIDAD=@LOCALIDAD,";

            query += "COLONIA=@COLONIA,PAIS=@PAIS,CODIGO=@CODIGO,telefono_cel=@telefono_cel,telefono_casa=@telefono_casa,telefono_trabajo=@telefono_trabajo,telefono_contacto=@telefono_contacto,";

            query += "CLASIFIC = @CLASIFIC,NACIONALIDAD=@NACIONALIDAD,EMAILPRED=@EMAILPRED,credito_autorizado=@credito_autorizado,CVE_ZONA=@CVE_ZONA,CUENTA_CONTABLE=@CUENTA_CONTABLE,";

            query += "origen_fuente=@origen_fuente,ife=@ife,sexo=@sexo,tipo_actividad=@tipo_actividad,TIPO_CLIENTE=@TIPO_CLIENTE ";

            // Both sides are left-trimmed, so "  C001" stored and "C001" passed still match. CLAVE
            // appears only here, never in SET, so the key cannot change through update.
            query += "WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)";

            return query;
        }

        /// <summary>
        /// Single-column lookup used by getDiasCredito, which reads DIASCRED by this exact name.
        /// </summary>
        private string queryDiasCredito()
        {
            string table = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");
            // Like the other CLAVE filters, leading spaces are trimmed on both the column and the
            // parameter.
            string query = $@"SELECT DIASCRED FROM {table} WHERE LTRIM(CLAVE)=LTRIM(@CLAVE)";

            return query;
        }

        /// <summary>
        /// Builds the single-column SALDO update for updateSaldo. Only SALDO is changed, and other
        /// columns keep their values.
        /// </summary>
        private string queryUpdateSaldo()
        {
            string query = "";
            string catalogoCliente = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");

            query += $@"UPDATE {catalogoCliente} SET SALDO=@SALDO ";

            // The key comparison left-trims both sides, the same way update and getTipoCliente
            // match keys.
            query += "WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)";

            return query;
        }

        /// <summary>
        /// Single-column lookup used by getTipoCliente. It uses the same both-sides LTRIM key match
        /// as the update queries.
        /// </summary>
        private string queryTipoCliente()
        {
            string query = "";
            string catalogoCliente = FormatTableDatabase.getTableErp("CATALOGO_CLIENTES");

            query += $@"SELECT TIPO_CLIENTE FROM {catalogoCliente} ";

            query += "WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)";

            return query;
        }

        #endregion
    }
}
