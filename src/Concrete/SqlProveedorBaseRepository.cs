/*
 * Reads and writes supplier rows with the columns of the SAE table PROV, leaving the table name to
 * each subclass through getTable. getProveedores builds a new T per row and fills it with
 * readProveedor. insert and update both bind the named parameters built by getParameters, so the
 * two SQL column lists and that list must agree by name. Keys are compared with leading spaces
 * trimmed on both sides, which lets a caller pass a key without the padding that save adds. The
 * connectionSql field is inherited and shared by every method.
 */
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
    /// The columns of the SAE table PROV, shared by SqlProveedorSaeRepository (PROV) and
    /// SqlProveedorErpRepository (CATALOGO_PROVEEDORES, the same columns). T is the entity the
    /// rows are read into.
    /// </summary>
    public abstract class SqlProveedorBaseRepository<T> : SqlClaveSaeRepository where T : ProveedorSae, new()
    {
        /// <summary>
        /// Subclasses pass their connection straight on. connectionSql and getTable, used below,
        /// are inherited from SqlClaveSaeRepository.
        /// </summary>
        protected SqlProveedorBaseRepository(ISqlConnectionDB connectionSql) : base(connectionSql)
        {
        }

        /// <summary>
        /// Every row of the table; an empty list, never null, when there is none.
        /// </summary>
        public IEnumerable<T> getProveedores()
        {
            List<T> proveedores = new List<T>();
            // readProveedor reads columns by name, so the column order of SELECT * does not
            // matter. Every column it names must exist in the subclass's table, or reading fails.
            string query = string.Format("SELECT * FROM {0}", getTable());

            connectionSql.query(query, (dataReader) =>
            {
                // The new() constraint on T gives a fresh entity per row. readProveedor fills it
                // through its ProveedorSae base type.
                T proveedor = new T();
                readProveedor(proveedor, dataReader);
                proveedores.Add(proveedor);
            }, null);

            return proveedores;
        }

        /// <summary>
        /// 0 when the supplier does not exist or has no credit days.
        /// </summary>
        public int getDiasCredito(string clave)
        {
            int diasCredito = 0;
            // LTRIM on both sides lets a caller's '5' match a stored key like '         5'. SQL
            // Server's = also ignores trailing spaces. If several rows match, the last one read
            // sets the result.
            string query = string.Format("SELECT DIASCRED FROM {0} WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)", getTable());

            var parameters = new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", clave ?? "")
            };

            connectionSql.query(query, (dataReader) =>
            {
                diasCredito = dataReader.parseToInt("DIASCRED");
            }, parameters);

            return diasCredito;
        }

        /// <summary>
        /// Inserts the supplier. CLAVE is first left-padded to the 10 characters of an SAE key,
        /// and the padded key stays on proveedor.
        /// </summary>
        public bool save(T proveedor)
        {
            // Padding comes before the insert so the stored key has the fixed SAE width that LTRIM
            // lookups expect. The padded key stays on proveedor even when the insert reports no
            // row.
            proveedor.CLAVE = MyHelpers.setFormatClaveSae(proveedor.CLAVE, 10);
            return insert(proveedor);
        }

        /// <summary>
        /// Writes every column but CLAVE to the row with that key; false when no row matches.
        /// </summary>
        public bool update(T proveedor)
        {
            // SET writes all 55 columns of insert except CLAVE. @CLAVE from the shared list is
            // used only in the WHERE, so update never changes a supplier's key.
            string query = string.Format("UPDATE {0} SET STATUS=@STATUS,NOMBRE=@NOMBRE,RFC=@RFC,CALLE=@CALLE,NUMINT=@NUMINT,NUMEXT=@NUMEXT,CRUZAMIENTOS=@CRUZAMIENTOS,CRUZAMIENTOS2=@CRUZAMIENTOS2,COLONIA=@COLONIA,CODIGO=@CODIGO,LOCALIDAD=@LOCALIDAD,MUNICIPIO=@MUNICIPIO,ESTADO=@ESTADO,PAIS=@PAIS,NACIONALIDAD=@NACIONALIDAD,REFERDIR=@REFERDIR,TELEFONO=@TELEFONO,CLASIFIC=@CLASIFIC,FAX=@FAX,PAG_WEB=@PAG_WEB,CURP=@CURP,CVE_ZONA=@CVE_ZONA,CON_CREDITO=@CON_CREDITO,DIASCRED=@DIASCRED,LIMCRED=@LIMCRED,SALDO=@SALDO,ULT_PAGOD=@ULT_PAGOD,ULT_PAGOM=@ULT_PAGOM,ULT_PAGOF=@ULT_PAGOF,ULT_COMPD=@ULT_COMPD,ULT_COMPM=@ULT_COMPM,ULT_COMPF=@ULT_COMPF,VENTAS=@VENTAS,DESCUENTO=@DESCUENTO,TIP_TERCERO=@TIP_TERCERO,TIP_OPERA=@TIP_OPERA,CVE_OBS=@CVE_OBS,CUENTA_CONTABLE=@CUENTA_CONTABLE,FORMA_PAGO=@FORMA_PAGO,BENEFICIARIO=@BENEFICIARIO,TITULAR_CUENTA=@TITULAR_CUENTA,BANCO=@BANCO,SUCURSAL_BANCO=@SUCURSAL_BANCO,CUENTA_BANCO=@CUENTA_BANCO,CLABE=@CLABE,DESC_OTROS=@DESC_OTROS,IMPRIR=@IMPRIR,MAIL=@MAIL,NIVELSEC=@NIVELSEC,ENVIOSILEN=@ENVIOSILEN,EMAILPRED=@EMAILPRED,CVE_BITA=@CVE_BITA,LISTA_PREC=@LISTA_PREC,UUID=@UUID,VERSION_SINC=@VERSION_SINC ", getTable());
            // Trimmed like getDiasCredito, so an unpadded key still finds the padded row. Every
            // matching row is updated, and the result is true when at least one was.
            query += "WHERE LTRIM(CLAVE) = LTRIM(@CLAVE)";

            int rows = connectionSql.nonQuery(query, getParameters(proveedor));
            return rows >= 1;
        }

        /// <summary>
        /// Inserts the supplier as it is, key included.
        /// </summary>
        protected bool insert(ProveedorSae proveedor)
        {
            // Takes ProveedorSae instead of T so a subclass can copy a supplier of another entity
            // type into its own table, as the ERP import does. Unlike save, it does not pad CLAVE.
            string query = string.Format("INSERT INTO {0}(CLAVE,STATUS,NOMBRE,RFC,CALLE,NUMINT,NUMEXT,CRUZAMIENTOS,CRUZAMIENTOS2,COLONIA,CODIGO,LOCALIDAD,MUNICIPIO,ESTADO,PAIS,NACIONALIDAD,REFERDIR,TELEFONO,CLASIFIC,FAX,PAG_WEB,CURP,CVE_ZONA,CON_CREDITO,DIASCRED,LIMCRED,SALDO,ULT_PAGOD,ULT_PAGOM,ULT_PAGOF,ULT_COMPD,ULT_COMPM,ULT_COMPF,VENTAS,DESCUENTO,TIP_TERCERO,TIP_OPERA,CVE_OBS,CUENTA_CONTABLE,FORMA_PAGO,BENEFICIARIO,TITULAR_CUENTA,BANCO,SUCURSAL_BANCO,CUENTA_BANCO,CLABE,DESC_OTROS,IMPRIR,MAIL,NIVELSEC,ENVIOSILEN,EMAILPRED,CVE_BITA,LISTA_PREC,UUID,VERSION_SINC) ", getTable());
            // VALUES names each of the 56 parameters, and SqlClient binds them by name, so the
            // order of getParameters need not match. A column added here needs a parameter of the
            // same name there.
            query += "VALUES(@CLAVE,@STATUS,@NOMBRE,@RFC,@CALLE,@NUMINT,@NUMEXT,@CRUZAMIENTOS,@CRUZAMIENTOS2,@COLONIA,@CODIGO,@LOCALIDAD,@MUNICIPIO,@ESTADO,@PAIS,@NACIONALIDAD,@REFERDIR,@TELEFONO,@CLASIFIC,@FAX,@PAG_WEB,@CURP,@CVE_ZONA,@CON_CREDITO,@DIASCRED,@LIMCRED,@SALDO,@ULT_PAGOD,@ULT_PAGOM,@ULT_PAGOF,@ULT_COMPD,@ULT_COMPM,@ULT_COMPF,@VENTAS,@DESCUENTO,@TIP_TERCERO,@TIP_OPERA,@CVE_OBS,@CUENTA_CONTABLE,@FORMA_PAGO,@BENEFICIARIO,@TITULAR_CUENTA,@BANCO,@SUCURSAL_BANCO,@CUENTA_BANCO,@CLABE,@DESC_OTROS,@IMPRIR,@MAIL,@NIVELSEC,@ENVIOSILEN,@EMAILPRED,@CVE_BITA,@LISTA_PREC,@UUID,@VERSION_SINC)";

            // Returns false when nonQuery reports that no row was inserted.
            int rows = connectionSql.nonQuery(query, getParameters(proveedor));
            return rows >= 1;
        }

        /// <summary>
        /// One parameter per column, shared by insert and update.
        /// </summary>
        private List<IDataParameter> getParameters(ProveedorSae proveedor)
        {
            // Builds one new list per call, because each statement gets its own parameter objects.
            // The three DateTime fields map DateTime.MinValue to DBNull, so a date never set on
            // the entity is stored as NULL instead of as DateTime.MinValue.
            return new List<IDataParameter>
            {
                new SqlParameter("@CLAVE", proveedor.CLAVE),
                new SqlParameter("@STATUS", proveedor.STATUS),
                new SqlParameter("@NOMBRE", proveedor.NOMBRE),
                new SqlParameter("@RFC", proveedor.RFC),
                new SqlParameter("@CALLE", proveedor.CALLE),
                new SqlParameter("@NUMINT", proveedor.NUMINT),
                new SqlParameter("@NUMEXT", proveedor.NUMEXT),
                new SqlParameter("@CRUZAMIENTOS", proveedor.CRUZAMIENTOS),
                new SqlParameter("@CRUZAMIENTOS2", proveedor.CRUZAMIENTOS2),
                new SqlParameter("@COLONIA", proveedor.COLONIA),
                new SqlParameter("@CODIGO", proveedor.CODIGO),
                new SqlParameter("@LOCALIDAD", proveedor.LOCALIDAD),
                new SqlParameter("@MUNICIPIO", proveedor.MUNICIPIO),
                new SqlParameter("@ESTADO", proveedor.ESTADO),
                new SqlParameter("@PAIS", proveedor.PAIS),
                new SqlParameter("@NACIONALIDAD", proveedor.NACIONALIDAD),
                new SqlParameter("@REFERDIR", proveedor.REFERDIR),
                new SqlParameter("@TELEFONO", proveedor.TELEFONO),
                new SqlParameter("@CLASIFIC", proveedor.CLASIFIC),
                new SqlParameter("@FAX", proveedor.FAX),
                new SqlParameter("@PAG_WEB", proveedor.PAG_WEB),
                new SqlParameter("@CURP", proveedor.CURP),
                new SqlParameter("@CVE_ZONA", proveedor.CVE_ZONA),
                new SqlParameter("@CON_CREDITO", proveedor.CON_CREDITO),
                new SqlParameter("@DIASCRED", proveedor.DIASCRED),
                new SqlParameter("@LIMCRED", proveedor.LIMCRED),
                new SqlParameter("@SALDO", proveedor.SALDO),
                new SqlParameter("@ULT_PAGOD", proveedor.ULT_PAGOD),
                new SqlParameter("@ULT_PAGOM", proveedor.ULT_PAGOM),
                proveedor.ULT_PAGOF == DateTime.MinValue
                    ? new SqlParameter("@ULT_PAGOF", DBNull.Value)
                    : new SqlParameter("@ULT_PAGOF", proveedor.ULT_PAGOF),
                new SqlParameter("@ULT_COMPD", proveedor.ULT_COMPD),
                new SqlParameter("@ULT_COMPM", proveedor.ULT_COMPM),
                proveedor.ULT_COMPF == DateTime.MinValue
                    ? new SqlParameter("@ULT_COMPF", DBNull.Value)
                    : new SqlParameter("@ULT_COMPF", proveedor.ULT_COMPF),
                new SqlParameter("@VENTAS", proveedor.VENTAS),
                new SqlParameter("@DESCUENTO", proveedor.DESCUENTO),
                new SqlParameter("@TIP_TERCERO", proveedor.TIP_TERCERO),
                new SqlParameter("@TIP_OPERA", proveedor.TIP_OPERA),
                new SqlParameter("@CVE_OBS", proveedor.CVE_OBS),
                new SqlParameter("@CUENTA_CONTABLE", proveedor.CUENTA_CONTABLE),
                new SqlParameter("@FORMA_PAGO", proveedor.FORMA_PAGO),
                new SqlParameter("@BENEFICIARIO", proveedor.BENEFICIARIO),
                new SqlParameter("@TITULAR_CUENTA", proveedor.TITULAR_CUENTA),
                new SqlParameter("@BANCO", proveedor.BANCO),
                new SqlParameter("@SUCURSAL_BANCO", proveedor.SUCURSAL_BANCO),
                new SqlParameter("@CUENTA_BANCO", proveedor.CUENTA_BANCO),
                new SqlParameter("@CLABE", proveedor.CLABE),
                new SqlParameter("@DESC_OTROS", proveedor.DESC_OTROS),
                new SqlParameter("@IMPRIR", proveedor.IMPRIR),
                new SqlParameter("@MAIL", proveedor.MAIL),
                new SqlParameter("@NIVELSEC", proveedor.NIVELSEC),
                new SqlParameter("@ENVIOSILEN", proveedor.ENVIOSILEN),
                new SqlParameter("@EMAILPRED", proveedor.EMAILPRED),
                new SqlParameter("@CVE_BITA", proveedor.CVE_BITA),
                new SqlParameter("@LISTA_PREC", proveedor.LISTA_PREC),
                new SqlParameter("@UUID", proveedor.UUID),
                proveedor.VERSION_SINC == DateTime.MinValue
                    ? new SqlParameter("@VERSION_SINC", DBNull.Value)
                    : new SqlParameter("@VERSION_SINC", proveedor.VERSION_SINC)
            };
        }

        /// <summary>
        /// Fills an existing object instead of creating one, so getProveedores can pass a new T of
        /// any subclass. Each column is read by name with the helper matching its field: seven as
        /// int (DIASCRED, TIP_TERCERO, TIP_OPERA, CVE_OBS, NIVELSEC, CVE_BITA, LISTA_PREC), six as
        /// float, three as dates and the other 40 as strings.
        /// </summary>
        private void readProveedor(ProveedorSae proveedor, IDataReader dataReader)
        {
            // CLAVE keeps its stored padding, and LTRIM matching means it can be passed back to
            // update or getDiasCredito as it is.
            proveedor.CLAVE = dataReader.parseToString("CLAVE");
            proveedor.STATUS = dataReader.parseToString("STATUS");
            proveedor.NOMBRE = dataReader.parseToString("NOMBRE");
            proveedor.RFC = dataReader.parseToString("RFC");
            proveedor.CALLE = dataReader.parseToString("CALLE");
            proveedor.NUMINT = dataReader.parseToString("NUMINT");
            proveedor.NUMEXT = dataReader.parseToString("NUMEXT");
            proveedor.CRUZAMIENTOS = dataReader.parseToString("CRUZAMIENTOS");
            proveedor.CRUZAMIENTOS2 = dataReader.parseToString("CRUZAMIENTOS2");
            proveedor.COLONIA = dataReader.parseToString("COLONIA");
            proveedor.CODIGO = dataReader.parseToString("CODIGO");
            proveedor.LOCALIDAD = dataReader.parseToString("LOCALIDAD");
            proveedor.MUNICIPIO = dataReader.parseToString("MUNICIPIO");
            proveedor.ESTADO = dataReader.parseToString("ESTADO");
            proveedor.PAIS = dataReader.parseToString("PAIS");
            proveedor.NACIONALIDAD = dataReader.parseToString("NACIONALIDAD");
            proveedor.REFERDIR = dataReader.parseToString("REFERDIR");
            proveedor.TELEFONO = dataReader.parseToString("TELEFONO");
            proveedor.CLASIFIC = dataReader.parseToString("CLASIFIC");
            proveedor.FAX = dataReader.parseToString("FAX");
            proveedor.PAG_WEB = dataReader.parseToString("PAG_WEB");
            proveedor.CURP = dataReader.parseToString("CURP");
            proveedor.CVE_ZONA = dataReader.parseToString("CVE_ZONA");
            proveedor.CON_CREDITO = dataReader.parseToString("CON_CREDITO");
            proveedor.DIASCRED = dataReader.parseToInt("DIASCRED");
            proveedor.LIMCRED = dataReader.parseToFloat("LIMCRED");
            proveedor.SALDO = dataReader.parseToFloat("SALDO");
            // ULT_PAGOD and ULT_COMPD are strings, while ULT_PAGOM and ULT_COMPM are floats and
            // ULT_PAGOF and ULT_COMPF are dates. getParameters sends each field with the type it
            // has here.
            proveedor.ULT_PAGOD = dataReader.parseToString("ULT_PAGOD");
            proveedor.ULT_PAGOM = dataReader.parseToFloat("ULT_PAGOM");
            // A date read here goes back through getParameters on update, where DateTime.MinValue
            // becomes NULL.
            proveedor.ULT_PAGOF = dataReader.parseToDate("ULT_PAGOF");
            proveedor.ULT_COMPD = dataReader.parseToString("ULT_COMPD");
            proveedor.ULT_COMPM = dataReader.parseToFloat("ULT_COMPM");
            proveedor.ULT_COMPF = dataReader.parseToDate("ULT_COMPF");
            proveedor.VENTAS = dataReader.parseToFloat("VENTAS");
            proveedor.DESCUENTO = dataReader.parseToFloat("DESCUENTO");
            proveedor.TIP_TERCERO = dataReader.parseToInt("TIP_TERCERO");
            proveedor.TIP_OPERA = dataReader.parseToInt("TIP_OPERA");
            proveedor.CVE_OBS = dataReader.parseToInt("CVE_OBS");
            proveedor.CUENTA_CONTABLE = dataReader.parseToString("CUENTA_CONTABLE");
            proveedor.FORMA_PAGO = dataReader.parseToString("FORMA_PAGO");
            proveedor.BENEFICIARIO = dataReader.parseToString("BENEFICIARIO");
            proveedor.TITULAR_CUENTA = dataReader.parseToString("TITULAR_CUENTA");
            proveedor.BANCO = dataReader.parseToString("BANCO");
            proveedor.SUCURSAL_BANCO = dataReader.parseToString("SUCURSAL_BANCO");
            proveedor.CUENTA_BANCO = dataReader.parseToString("CUENTA_BANCO");
            proveedor.CLABE = dataReader.parseToString("CLABE");
            proveedor.DESC_OTROS = dataReader.parseToString("DESC_OTROS");
            proveedor.IMPRIR = dataReader.parseToString("IMPRIR");
            proveedor.MAIL = dataReader.parseToString("MAIL");
            proveedor.NIVELSEC = dataReader.parseToInt("NIVELSEC");
            proveedor.ENVIOSILEN = dataReader.parseToString("ENVIOSILEN");
            proveedor.EMAILPRED = dataReader.parseToString("EMAILPRED");
            proveedor.CVE_BITA = dataReader.parseToInt("CVE_BITA");
            proveedor.LISTA_PREC = dataReader.parseToInt("LISTA_PREC");
            proveedor.UUID = dataReader.parseToString("UUID");
            // VERSION_SINC is read like the other two dates and written back under the same
            // DateTime.MinValue-to-NULL rule.
            proveedor.VERSION_SINC = dataReader.parseToDate("VERSION_SINC");
        }
    }
}
