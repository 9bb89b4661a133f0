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
    /// Customers of the SAE table CLIE. Keys are compared with leading spaces trimmed on both
    /// sides, since SAE stores them padded on the left. ClienteSae's CRUZAMIENTO and CRUZAMIENTO2
    /// are the columns CRUZAMIENTOS and CRUZAMIENTOS2.
    /// </summary>
    public class SqlClienteSaeRepository : SqlClaveSaeRepository, IClienteSaeRepository
    {
        /// <summary>
        /// A null connection is passed on to the base constructor unchanged.
        /// </summary>
        public SqlClienteSaeRepository(ISqlConnectionDB connectionSql = null) : base(connectionSql)
        {
        }

        protected override string getTable()
        {
            return FormatTableDatabase.getTableSae("CLIE");
        }

        /// <summary>
        /// Null when no customer has the key.
        /// </summary>
        public ClienteSae getClienteByClave(string clave)
        {
            ClienteSae cliente = null;
            string table = getTable();
            // LTRIM is applied to both sides, so a key stored with left padding matches the bare
            // key, e.g. "        12" matches "12". Trailing spaces are not trimmed. TOP 1 keeps
            // the result to one row even when several keys are equal after trimming.
            string query = string.Format("SELECT TOP 1 * FROM {0} WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)", table);

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", clave ?? "")
            };

            // The callback runs once per row, so here it runs once at most. When no row matches it
            // never runs and cliente stays null.
            connectionSql.query(query, (dataReader) =>
            {
                cliente = new ClienteSae();
                readCliente(cliente, dataReader);
            }, parameters);

            return cliente;
        }

        /// <summary>
        /// Every row of the table; an empty list, never null, when there is none.
        /// </summary>
        public IEnumerable<ClienteSae> getClientes()
        {
            List<ClienteSae> clientes = new List<ClienteSae>();
            string table = getTable();
            // There is no ORDER BY, so the list follows whatever order the server returns.
            string query = string.Format("SELECT * FROM {0}", table);

            connectionSql.query(query, (dataReader) =>
            {
                ClienteSae cliente = new ClienteSae();
                readCliente(cliente, dataReader);
                clientes.Add(cliente);
            }, null);

            return clientes;
        }

        public bool existClave(string clave)
        {
            return existsClave(clave);
        }

        /// <summary>
        /// Inserts the customer. CLAVE is first left-padded to the 10 characters of an SAE key,
        /// and the padded key stays on cliente.
        /// </summary>
        public bool save(ClienteSae cliente)
        {
            // The padded key is written back to the caller's object before the insert. Lookups
            // trim both sides, so the row can later be found by either the padded or the bare key.
            cliente.CLAVE = MyHelpers.setFormatClaveSae(cliente.CLAVE, 10);
            string table = getTable();
            // Parameters bind by name. Every @name in the VALUES list needs an entry of the same
            // name in getParameters. A new column means editing this column list, the VALUES list,
            // getParameters and readCliente together, plus the SET list of update.
            string query = string.Format("INSERT INTO {0}(CLAVE,STATUS,NOMBRE,RFC,CALLE,NUMINT,NUMEXT,CRUZAMIENTOS,CRUZAMIENTOS2,COLONIA,CODIGO,LOCALIDAD,MUNICIPIO,ESTADO,PAIS,NACIONALIDAD,REFERDIR,TELEFONO,CLASIFIC,FAX,PAG_WEB,CURP,CVE_ZONA,IMPRIR,MAIL,NIVELSEC,ENVIOSILEN,EMAILPRED,DIAREV,DIAPAGO,CON_CREDITO,DIASCRED,LIMCRED,SALDO,LISTA_PREC,CVE_BITA,ULT_PAGOD,ULT_PAGOM,ULT_PAGOF,DESCUENTO,ULT_VENTAD,ULT_COMPM,FCH_ULTCOM,VENTAS,CVE_VEND,CVE_OBS,TIPO_EMPRESA,MATRIZ,PROSPECTO,CALLE_ENVIO,NUMINT_ENVIO,NUMEXT_ENVIO,CRUZAMIENTOS_ENVIO,CRUZAMIENTOS_ENVIO2,COLONIA_ENVIO,LOCALIDAD_ENVIO,MUNICIPIO_ENVIO,ESTADO_ENVIO,PAIS_ENVIO,CODIGO_ENVIO,CVE_ZONA_ENVIO,REFERENCIA_ENVIO,CUENTA_CONTABLE,ADDENDAF,ADDENDAD,NAMESPACE,METODODEPAGO,NUMCTAPAGO) ", table);
            query += "VALUES(@CLAVE,@STATUS,@NOMBRE,@RFC,@CALLE,@NUMINT,@NUMEXT,@CRUZAMIENTOS,@CRUZAMIENTOS2,@COLONIA,@CODIGO,@LOCALIDAD,@MUNICIPIO,@ESTADO,@PAIS,@NACIONALIDAD,@REFERDIR,@TELEFONO,@CLASIFIC,@FAX,@PAG_WEB,@CURP,@CVE_ZONA,@IMPRIR,@MAIL,@NIVELSEC,@ENVIOSILEN,@EMAILPRED,@DIAREV,@DIAPAGO,@CON_CREDITO,@DIASCRED,@LIMCRED,@SALDO,@LISTA_PREC,@CVE_BITA,@ULT_PAGOD,@ULT_PAGOM,@ULT_PAGOF,@DESCUENTO,@ULT_VENTAD,@ULT_COMPM,@FCH_ULTCOM,@VENTAS,@CVE_VEND,@CVE_OBS,@TIPO_EMPRESA,@MATRIZ,@PROSPECTO,@CALLE_ENVIO,@NUMINT_ENVIO,@NUMEXT_ENVIO,@CRUZAMIENTOS_ENVIO,@CRUZAMIENTOS_ENVIO2,@COLONIA_ENVIO,@LOCALIDAD_ENVIO,@MUNICIPIO_ENVIO,@ESTADO_ENVIO,@PAIS_ENVIO,@CODIGO_ENVIO,@CVE_ZONA_ENVIO,@REFERENCIA_ENVIO,@CUENTA_CONTABLE,@ADDENDAF,@ADDENDAD,@NAMESPACE,@METODODEPAGO,@NUMCTAPAGO)";

            // This is the same list update uses, so it also carries @CLAVE.
            var parameters = getParameters(cliente);

            int rows = connectionSql.nonQuery(query, parameters);
            // rows is what nonQuery returns; any count of at least one counts as saved.
            return rows >= 1;
        }

        /// <summary>
        /// Writes every column but CLAVE to the row with that key; false when no row matches.
        /// </summary>
        public bool update(ClienteSae cliente)
        {
            string table = getTable();
            // CLAVE is not in the SET list. The @CLAVE from getParameters is used only in the
            // WHERE clause, and unlike save, the key is not padded here.
            string query = string.Format("UPDATE {0} SET STATUS=@STATUS,NOMBRE=@NOMBRE,RFC=@RFC,CALLE=@CALLE,NUMINT=@NUMINT,NUMEXT=@NUMEXT,CRUZAMIENTOS=@CRUZAMIENTOS,CRUZAMIENTOS2=@CRUZAMIENTOS2,COLONIA=@COLONIA,CODIGO=@CODIGO,LOCALIDAD=@LOCALIDAD,MUNICIPIO=@MUNICIPIO,ESTADO=@ESTADO,PAIS=@PAIS,NACIONALIDAD=@NACIONALIDAD,REFERDIR=@REFERDIR,TELEFONO=@TELEFONO,CLASIFIC=@CLASIFIC,FAX=@FAX,PAG_WEB=@PAG_WEB,CURP=@CURP,CVE_ZONA=@CVE_ZONA,IMPRIR=@IMPRIR,MAIL=@MAIL,NIVELSEC=@NIVELSEC,ENVIOSILEN=@ENVIOSILEN,EMAILPRED=@EMAILPRED,DIAREV=@DIAREV,DIAPAGO=@DIAPAGO,CON_CREDITO=@CON_CREDITO,DIASCRED=@DIASCRED,LIMCRED=@LIMCRED,SALDO=@SALDO,LISTA_PREC=@LISTA_PREC,CVE_BITA=@CVE_BITA,ULT_PAGOD=@ULT_PAGOD,ULT_PAGOM=@ULT_PAGOM,ULT_PAGOF=@ULT_PAGOF,DESCUENTO=@DESCUENTO,ULT_VENTAD=@ULT_VENTAD,ULT_COMPM=@ULT_COMPM,FCH_ULTCOM=@FCH_ULTCOM,VENTAS=@VENTAS,CVE_VEND=@CVE_VEND,CVE_OBS=@CVE_OBS,TIPO_EMPRESA=@TIPO_EMPRESA,MATRIZ=@MATRIZ,PROSPECTO=@PROSPECTO,CALLE_ENVIO=@CALLE_ENVIO,NUMINT_ENVIO=@NUMINT_ENVIO,NUMEXT_ENVIO=@NUMEXT_ENVIO,CRUZAMIENTOS_ENVIO=@CRUZAMIENTOS_ENVIO,CRUZAMIENTOS_ENVIO2=@CRUZAMIENTOS_ENVIO2,COLONIA_ENVIO=@COLONIA_ENVIO,LOCALIDAD_ENVIO=@LOCALIDAD_ENVIO,MUNICIPIO_ENVIO=@MUNICIPIO_ENVIO,ESTADO_ENVIO=@ESTADO_ENVIO,PAIS_ENVIO=@PAIS_ENVIO,CODIGO_ENVIO=@CODIGO_ENVIO,CVE_ZONA_ENVIO=@CVE_ZONA_ENVIO,REFERENCIA_ENVIO=@REFERENCIA_ENVIO,CUENTA_CONTABLE=@CUENTA_CONTABLE,ADDENDAF=@ADDENDAF,ADDENDAD=@ADDENDAD,NAMESPACE=@NAMESPACE,METODODEPAGO=@METODODEPAGO,NUMCTAPAGO=@NUMCTAPAGO ", table);
            // Every row whose key is equal after trimming is updated, not only the first.
            query += "WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)";

            var parameters = getParameters(cliente);

            int rows = connectionSql.nonQuery(query, parameters);
            return rows >= 1;
        }

        /// <summary>
        /// The numbering rule is lastNumericClave's, in the base class.
        /// </summary>
        public int lastClaveCliente()
        {
            return lastNumericClave();
        }

        /// <summary>
        /// Key of the head office (TIPO_EMPRESA 'M') that has this RFC; "" when there is none.
        /// </summary>
        public string getMatriz(string rfc)
        {
            string matriz = "";
            string table = getTable();
            // RFC is compared exactly, with no trimming. TOP 1 has no ORDER BY, so when several
            // head offices share an RFC, which key comes back is not fixed.
            string query = string.Format("SELECT TOP 1 CLAVE FROM {0} WHERE RFC = @RFC AND TIPO_EMPRESA = @TIPO_EMPRESA", table);

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@RFC", rfc ?? ""),
                new SqlParameter("@TIPO_EMPRESA", ClienteErp.TIPO_MATRIZ)
            };

            connectionSql.query(query, (dataReader) =>
            {
                // This overwrites the "" default only when a row is found.
                matriz = dataReader.parseToString("CLAVE");
            }, parameters);

            return matriz;
        }

        public bool containsValueInField(string field, string value)
        {
            return existsValueInField(field, value);
        }

        /// <summary>
        /// Sets SALDO only; false when no customer has the key.
        /// </summary>
        public bool updateSaldo(string claveCliente, float nuevoSaldoCliente)
        {
            string table = getTable();
            // Like update, this changes every row whose trimmed key matches.
            string query = string.Format("UPDATE {0} SET SALDO = @SALDO WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)", table);

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", claveCliente ?? ""),
                new SqlParameter("@SALDO", nuevoSaldoCliente)
            };

            int rows = connectionSql.nonQuery(query, parameters);
            return rows >= 1;
        }

        /// <summary>
        /// 0 when the customer does not exist or has no balance.
        /// </summary>
        public float getSaldo(string claveCliente)
        {
            // This stays 0 when no row matches, because the callback never runs.
            float saldo = 0;
            string table = getTable();
            // There is no TOP 1. If several trimmed keys match, the callback runs for each and the
            // last row read wins.
            string query = string.Format("SELECT SALDO FROM {0} WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)", table);

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", claveCliente ?? "")
            };

            connectionSql.query(query, (dataReader) =>
            {
                saldo = dataReader.parseToFloat("SALDO");
            }, parameters);

            return saldo;
        }

        /// <summary>
        /// One parameter per column, shared by save and update.
        /// </summary>
        private List<IDataParameter> getParameters(ClienteSae cliente)
        {
            // The names here must match the placeholders in both save and update. ULT_PAGOF and
            // FCH_ULTCOM are sent as NULL when they hold DateTime.MinValue, the default of an
            // unset DateTime. SqlClient infers SQL datetime for a DateTime, and that type starts
            // in 1753, so year 1 would be rejected with an overflow instead of being stored.
            return new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", cliente.CLAVE),
                new SqlParameter("@STATUS", cliente.STATUS),
                new SqlParameter("@NOMBRE", cliente.NOMBRE),
                new SqlParameter("@RFC", cliente.RFC),
                new SqlParameter("@CALLE", cliente.CALLE),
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
                cliente.ULT_PAGOF == DateTime.MinValue
                    ? new SqlParameter("@ULT_PAGOF", DBNull.Value)
                    : new SqlParameter("@ULT_PAGOF", cliente.ULT_PAGOF),
                new SqlParameter("@DESCUENTO", cliente.DESCUENTO),
                new SqlParameter("@ULT_VENTAD", cliente.ULT_VENTAD),
                new SqlParameter("@ULT_COMPM", cliente.ULT_COMPM),
                cliente.FCH_ULTCOM == DateTime.MinValue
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
        }

        /// <summary>
        /// This mirrors getParameters column for column, and the column names must match those in
        /// the query. NIVELSEC, DIASCRED, LISTA_PREC, CVE_BITA and CVE_OBS are read as int, and the
        /// amounts are read as float.
        /// </summary>
        private void readCliente(ClienteSae cliente, IDataReader dataReader)
        {
            cliente.CLAVE = dataReader.parseToString("CLAVE");
            cliente.STATUS = dataReader.parseToString("STATUS");
            cliente.NOMBRE = dataReader.parseToString("NOMBRE");
            cliente.RFC = dataReader.parseToString("RFC");
            cliente.CALLE = dataReader.parseToString("CALLE");
            cliente.NUMINT = dataReader.parseToString("NUMINT");
            cliente.NUMEXT = dataReader.parseToString("NUMEXT");
            // The columns are plural (CRUZAMIENTOS, CRUZAMIENTOS2), while the properties are
            // singular.
            cliente.CRUZAMIENTO = dataReader.parseToString("CRUZAMIENTOS");
            cliente.CRUZAMIENTO2 = dataReader.parseToString("CRUZAMIENTOS2");
            cliente.COLONIA = dataReader.parseToString("COLONIA");
            cliente.CODIGO = dataReader.parseToString("CODIGO");
            cliente.LOCALIDAD = dataReader.parseToString("LOCALIDAD");
            cliente.MUNICIPIO = dataReader.parseToString("MUNICIPIO");
            cliente.ESTADO = dataReader.parseToString("ESTADO");
            cliente.PAIS = dataReader.parseToString("PAIS");
            cliente.NACIONALIDAD = dataReader.parseToString("NACIONALIDAD");
            cliente.REFERDIR = dataReader.parseToString("REFERDIR");
            cliente.TELEFONO = dataReader.parseToString("TELEFONO");
            cliente.CLASIFIC = dataReader.parseToString("CLASIFIC");
            cliente.FAX = dataReader.parseToString("FAX");
            cliente.PAG_WEB = dataReader.parseToString("PAG_WEB");
            cliente.CURP = dataReader.parseToString("CURP");
            cliente.CVE_ZONA = dataReader.parseToString("CVE_ZONA");
            cliente.IMPRIR = dataReader.parseToString("IMPRIR");
            cliente.MAIL = dataReader.parseToString("MAIL");
            cliente.NIVELSEC = dataReader.parseToInt("NIVELSEC");
            cliente.ENVIOSILEN = dataReader.parseToString("ENVIOSILEN");
            cliente.EMAILPRED = dataReader.parseToString("EMAILPRED");
            cliente.DIAREV = dataReader.parseToString("DIAREV");
            cliente.DIAPAGO = dataReader.parseToString("DIAPAGO");
            cliente.CON_CREDITO = dataReader.parseToString("CON_CREDITO");
            cliente.DIASCRED = dataReader.parseToInt("DIASCRED");
            cliente.LIMCRED = dataReader.parseToFloat("LIMCRED");
            cliente.SALDO = dataReader.parseToFloat("SALDO");
            cliente.LISTA_PREC = dataReader.parseToInt("LISTA_PREC");
            cliente.CVE_BITA = dataReader.parseToInt("CVE_BITA");
            cliente.ULT_PAGOD = dataReader.parseToString("ULT_PAGOD");
            cliente.ULT_PAGOM = dataReader.parseToFloat("ULT_PAGOM");
            // ULT_PAGOF and FCH_ULTCOM are read as dates. getParameters turns DateTime.MinValue
            // back into NULL.
            cliente.ULT_PAGOF = dataReader.parseToDate("ULT_PAGOF");
            cliente.DESCUENTO = dataReader.parseToFloat("DESCUENTO");
            cliente.ULT_VENTAD = dataReader.parseToString("ULT_VENTAD");
            cliente.ULT_COMPM = dataReader.parseToFloat("ULT_COMPM");
            cliente.FCH_ULTCOM = dataReader.parseToDate("FCH_ULTCOM");
            cliente.VENTAS = dataReader.parseToFloat("VENTAS");
            cliente.CVE_VEND = dataReader.parseToString("CVE_VEND");
            cliente.CVE_OBS = dataReader.parseToInt("CVE_OBS");
            cliente.TIPO_EMPRESA = dataReader.parseToString("TIPO_EMPRESA");
            cliente.MATRIZ = dataReader.parseToString("MATRIZ");
            cliente.PROSPECTO = dataReader.parseToString("PROSPECTO");
            cliente.CALLE_ENVIO = dataReader.parseToString("CALLE_ENVIO");
            cliente.NUMINT_ENVIO = dataReader.parseToString("NUMINT_ENVIO");
            cliente.NUMEXT_ENVIO = dataReader.parseToString("NUMEXT_ENVIO");
            cliente.CRUZAMIENTOS_ENVIO = dataReader.parseToString("CRUZAMIENTOS_ENVIO");
            cliente.CRUZAMIENTOS_ENVIO2 = dataReader.parseToString("CRUZAMIENTOS_ENVIO2");
            cliente.COLONIA_ENVIO = dataReader.parseToString("COLONIA_ENVIO");
            cliente.LOCALIDAD_ENVIO = dataReader.parseToString("LOCALIDAD_ENVIO");
            cliente.MUNICIPIO_ENVIO = dataReader.parseToString("MUNICIPIO_ENVIO");
            cliente.ESTADO_ENVIO = dataReader.parseToString("ESTADO_ENVIO");
            cliente.PAIS_ENVIO = dataReader.parseToString("PAIS_ENVIO");
            cliente.CODIGO_ENVIO = dataReader.parseToString("CODIGO_ENVIO");
            cliente.CVE_ZONA_ENVIO = dataReader.parseToString("CVE_ZONA_ENVIO");
            cliente.REFERENCIA_ENVIO = dataReader.parseToString("REFERENCIA_ENVIO");
            cliente.CUENTA_CONTABLE = dataReader.parseToString("CUENTA_CONTABLE");
            cliente.ADDENDAF = dataReader.parseToString("ADDENDAF");
            cliente.ADDENDAD = dataReader.parseToString("ADDENDAD");
            cliente.NAMESPACE = dataReader.parseToString("NAMESPACE");
            cliente.METODODEPAGO = dataReader.parseToString("METODODEPAGO");
            cliente.NUMCTAPAGO = dataReader.parseToString("NUMCTAPAGO");
        }
    }
}
