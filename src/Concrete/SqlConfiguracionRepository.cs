/*
 * Reads and writes the settings stored in the datos_empresa table. It maps the table's flat
 * columns onto the nested groups of a Configuracion object: company data, Porys, the linked ERP,
 * SAE, BRILETEC, COI, branches, Rvu costs, supplier/customer automation and multi-warehouse
 * options. getConfiguracion selects every column and copies each one in through a MyHelpers parse
 * call. update builds a parameterised UPDATE from the same object and runs it. The column names
 * used by the read and by the write must be kept in step by hand, because neither side derives
 * them from the other.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Model.Entities;
using Model.Abstract;
using Model.Shared;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlConfiguracionRepository : IConfiguracionRepository
    {
        /// <summary>
        /// Returns a new Configuracion filled from datos_empresa. If the query callback never runs,
        /// for example on an empty table, the object comes back exactly as its constructor left it.
        /// </summary>
        public Configuracion getConfiguracion()
        {
            Configuracion configuracion = new Configuracion();
            
            string query = getQuery();
            // A new SqlConnectionDB is created on each call; this class keeps no connection
            // between calls.
            var connectionSql = new SqlConnectionDB();
            // The callback writes into the single configuracion captured above. If it runs for
            // several rows, each run overwrites the previous values, so the last row read wins.
            connectionSql.query(query, delegate(IDataReader dataReader)
            {
                // datos_empresa is an alias for configuracion.DatosEmpresa, so assigning its
                // properties fills the returned object.
                DatosEmpresa datos_empresa = configuracion.DatosEmpresa;
                datos_empresa.Nombre = MyHelpers.parseToString(dataReader, "nombre_empresa");
                datos_empresa.Calle = MyHelpers.parseToString(dataReader, "calle");
                datos_empresa.Colonia = MyHelpers.parseToString(dataReader, "colonia");
                datos_empresa.CodigoPostal = MyHelpers.parseToString(dataReader, "cp");
                datos_empresa.Telefono = MyHelpers.parseToString(dataReader, "telefonos");
                datos_empresa.Localidad = MyHelpers.parseToString(dataReader, "localidad");
                datos_empresa.Estado = MyHelpers.parseToString(dataReader, "estado");
                datos_empresa.Rfc = MyHelpers.parseToString(dataReader, "RFC");
                datos_empresa.RutaLogoEmpresa = MyHelpers.parseToString(dataReader, "ruta_logo_empresa");
                // RutaLogoSucursal is stored in the ruta_logo_marca column, and update writes it
                // back to that same column.
                datos_empresa.RutaLogoSucursal = MyHelpers.parseToString(dataReader, "ruta_logo_marca");
                datos_empresa.RutaReportes = MyHelpers.parseToString(dataReader, "ruta_reportes");

                configuracion.Porys.BaseDeDatos = MyHelpers.parseToString(dataReader, "RUTA_PORYS");
                configuracion.Porys.Usuario = MyHelpers.parseToString(dataReader, "UID_PORYS");
                configuracion.Porys.Password = MyHelpers.parseToString(dataReader, "PWD_PORYS");

                configuracion.LINKED_ERP.Server = MyHelpers.parseToString(dataReader, "SRV_LINKED");
                configuracion.LINKED_ERP.NameDb = MyHelpers.parseToString(dataReader, "DB_LINKED");
                configuracion.LINKED_ERP.NameDb2 = MyHelpers.parseToString(dataReader, "DB_LINKED2");
                configuracion.LINKED_ERP.UserName = MyHelpers.parseToString(dataReader, "UID_LINKED");
                configuracion.LINKED_ERP.Password = MyHelpers.parseToString(dataReader, "PWD_LINKED");
                // This column name keeps its leading '#'. update writes to the same column but
                // binds the value under a parameter name without the '#', e.g. @EMPRESA_LINKED.
                configuracion.LINKED_ERP.Numero = MyHelpers.parseToString(dataReader, "#EMPRESA_LINKED");

                configuracion.SAE.Server = MyHelpers.parseToString(dataReader, "SRV_SAE");
                configuracion.SAE.NameDb = MyHelpers.parseToString(dataReader, "DB_SAE");
                configuracion.SAE.UserName = MyHelpers.parseToString(dataReader, "UID_SAE");
                configuracion.SAE.Password = MyHelpers.parseToString(dataReader, "PWD_SAE");
                configuracion.SAE.Numero = MyHelpers.parseToString(dataReader, "#EMPRESA_SAE");

                configuracion.BRILETEC.Server = MyHelpers.parseToString(dataReader, "SRV_BRILETEC");
                configuracion.BRILETEC.NameDb = MyHelpers.parseToString(dataReader, "DB_BRILETEC");
                configuracion.BRILETEC.UserName = MyHelpers.parseToString(dataReader, "UID_BRILETEC");
                configuracion.BRILETEC.Password = MyHelpers.parseToString(dataReader, "PWD_BRILETEC");

                // COI numeric settings are parsed as int or float with 0 passed as the last
                // argument, unlike the string columns around them.
                configuracion.COI.SERVTYPE_COI = MyHelpers.parseToInt(dataReader, "SERVTYPE_COI", 0);
                configuracion.COI.SIZE_COI = MyHelpers.parseToFloat(dataReader, "SIZE_COI", 0);
                configuracion.COI.DIALECT_COI = MyHelpers.parseToInt(dataReader, "DIALECT_COI", 0);
                configuracion.COI.POOLING_COI = MyHelpers.parseToInt(dataReader, "POOLING_COI", 0);
                configuracion.COI.RUTA_COI = MyHelpers.parseToString(dataReader, "RUTA_COI");
                configuracion.COI.UID_COI = MyHelpers.parseToString(dataReader, "UID_COI");
                configuracion.COI.PWD_COI = MyHelpers.parseToString(dataReader, "PWD_COI");
                configuracion.COI.EMPRESA_COI = MyHelpers.parseToString(dataReader, "#EMPRESA_COI");

                configuracion.Sucursales.Sucursal1 = MyHelpers.parseToString(dataReader, "Sucursal1");
                configuracion.Sucursales.Sucursal2 = MyHelpers.parseToString(dataReader, "Sucursal2");
                configuracion.Sucursales.Sucursal3 = MyHelpers.parseToString(dataReader, "Sucursal3");
                configuracion.Sucursales.SucursalActual = MyHelpers.parseToString(dataReader, "SucursalActual");
                configuracion.Sucursales.Matriz = MyHelpers.parseToString(dataReader, "Matriz");
                configuracion.Sucursales.NumeroCargo = MyHelpers.parseToInt(dataReader, "NumeroCargo", 0);

                configuracion.ConfiguracionRvu.CostoVtaTM = MyHelpers.parseToString(dataReader, "CostoVtaTM");
                configuracion.ConfiguracionRvu.CostoVtaClpv = MyHelpers.parseToString(dataReader, "CostoVtaClpv");
                configuracion.ConfiguracionRvu.CostoMdTM = MyHelpers.parseToString(dataReader, "CostoMdTM");
                configuracion.ConfiguracionRvu.CostoMdClpv = MyHelpers.parseToString(dataReader, "CostoMdClpv");
                configuracion.ConfiguracionRvu.CostoCiTM = MyHelpers.parseToString(dataReader, "CostoCiTM");
                configuracion.ConfiguracionRvu.CostoCiClpv = MyHelpers.parseToString(dataReader, "CostoCiClpv");
                configuracion.ConfiguracionRvu.CostoFaltTM = MyHelpers.parseToString(dataReader, "CostoFaltTM");
                configuracion.ConfiguracionRvu.CostoFaltClpv = MyHelpers.parseToString(dataReader, "CostoFaltClpv");

                int proveedorAutomatico = MyHelpers.parseToInt(dataReader, "ProveedorAutomatico", 0);
                // The column is an integer flag, and only 1 reads as true; 0, 2 or any other value
                // reads as false. update writes false back as 0, so a stored 2 becomes 0 after a
                // load-and-save round trip.
                configuracion.ConfiguracionProvClie.ProveedorAutomatico = proveedorAutomatico == 1 ? true : false;
                int clienteAutomatico = MyHelpers.parseToInt(dataReader, "ClienteAutomatico", 0);
                configuracion.ConfiguracionProvClie.ClienteAutomatico = clienteAutomatico == 1 ? true : false;
                configuracion.ConfiguracionProvClie.EmailAvisos = MyHelpers.parseToString(dataReader, "EmailAvisos");

                // These multi-warehouse options stay as integers and are not turned into bools;
                // only EsSucursal is.
                configuracion.ConfiguracionMultialmacen.AlmacenDefault = MyHelpers.parseToInt(dataReader, "AlmacenDefault", 0);
                configuracion.ConfiguracionMultialmacen.ReplicacionAutomatica = MyHelpers.parseToInt(dataReader, "ReplicacionAutomatica", 0);
                configuracion.ConfiguracionMultialmacen.MultialmacenActivado = MyHelpers.parseToInt(dataReader, "MultialmacenActivado", 0);
                // EsSucursal is read with parseToBool, while update writes it as 1 or 0.
                configuracion.ConfiguracionMultialmacen.EsSucursal = MyHelpers.parseToBool(dataReader, "EsSucursal", false);

                
            }, null);

            return configuracion;
        }
        
        /// <summary>
        /// Returns true when the UPDATE reports at least one affected row; an empty table gives 0
        /// and therefore false. The statement has no WHERE clause, so every row in datos_empresa
        /// receives the same values.
        /// </summary>
        public bool update(Configuracion configuracion)
        {
            bool seHizoUpdate = false;
            List<IDataParameter> parameters = new List<IDataParameter>();
            // getQueryUpdate fills parameters as it builds the SQL, so it must run before nonQuery
            // receives that list. Each @name in the text has exactly one matching entry.
            string query = getQueryUpdate(configuracion, parameters);
            var connectionSql = new SqlConnectionDB();

            int resultQuery = connectionSql.nonQuery(query, parameters);
            // Any count of 1 or more counts as success; the number is not compared with an
            // expected row count.
            seHizoUpdate = (resultQuery >= 1);
            
            return seHizoUpdate;
        }
        
        private string getQuery()
        {
            string databaseSistemaErp = FormatTableDatabase.getTableErp("datos_empresa");

            // SELECT * lets the reader callback look columns up by name whatever their order; the
            // table name comes from FormatTableDatabase.getTableErp.
            string query = string.Format("SELECT * FROM {0}", databaseSistemaErp);
            
            return query;
        }
        
        /// <summary>
        /// Adds one SqlParameter and returns its name, so the caller can splice the placeholder
        /// into the SET clause in the same expression; this keeps the text and the parameter list
        /// in step.
        /// </summary>
        private string addParameter(List<IDataParameter> parameters, string name, object value)
        {
            // A null value is sent as an empty string, so a cleared string setting is stored as ''
            // rather than NULL.
            parameters.Add(new SqlParameter(name, value ?? string.Empty));
            return name;
        }
        
        private string getQueryUpdate(Configuracion configuracion, List<IDataParameter> parameters)
        {
            DatosEmpresa datos_empresa = configuracion.DatosEmpresa;
            
            string databaseSistemaErp = FormatTableDatabase.getTableErp("datos_empresa");

            string query = "";
            query += string.Format("UPDATE {0} SET ", databaseSistemaErp);
            query += string.Format("nombre_empresa={0},", addParameter(parameters, "@nombre_empresa", datos_empresa.Nombre));
            query += string.Format("calle={0},", addParameter(parameters, "@calle", datos_empresa.Calle));
            query += string.Format("colonia={0},", addParameter(parameters, "@colonia", datos_empresa.Colonia));
            query += string.Format("cp={0},", addParameter(parameters, "@cp", datos_empresa.CodigoPostal));
            query += string.Format("telefonos={0},", addParameter(parameters, "@telefonos", datos_empresa.Telefono));
            query += string.Format("localidad={0},", addParameter(parameters, "@localidad", datos_empresa.Localidad));
            query += string.Format("estado={0},", addParameter(parameters, "@estado", datos_empresa.Estado));
            query += string.Format("RFC={0},", addParameter(parameters, "@RFC", datos_empresa.Rfc));
            query += string.Format("ruta_logo_empresa={0},", addParameter(parameters, "@ruta_logo_empresa", datos_empresa.RutaLogoEmpresa));
            query += string.Format("ruta_logo_marca={0},", addParameter(parameters, "@ruta_logo_marca", datos_empresa.RutaLogoSucursal));
            query += string.Format("ruta_reportes={0},", addParameter(parameters, "@ruta_reportes", datos_empresa.RutaReportes));

            query += string.Format("RUTA_PORYS={0},", addParameter(parameters, "@RUTA_PORYS", configuracion.Porys.BaseDeDatos));
            query += string.Format("UID_PORYS={0},", addParameter(parameters, "@UID_PORYS", configuracion.Porys.Usuario));
            query += string.Format("PWD_PORYS={0},", addParameter(parameters, "@PWD_PORYS", configuracion.Porys.Password));

            query += string.Format("SRV_LINKED={0},", addParameter(parameters, "@SRV_LINKED", configuracion.LINKED_ERP.Server));
            query += string.Format("DB_LINKED={0},", addParameter(parameters, "@DB_LINKED", configuracion.LINKED_ERP.NameDb));
            query += string.Format("DB_LINKED2={0},", addParameter(parameters, "@DB_LINKED2", configuracion.LINKED_ERP.NameDb2));
            query += string.Format("UID_LINKED={0},", addParameter(parameters, "@UID_LINKED", configuracion.LINKED_ERP.UserName));
            query += string.Format("PWD_LINKED={0},", addParameter(parameters, "@PWD_LINKED", configuracion.LINKED_ERP.Password));
            // The SET target keeps the '#' of the column name, while the parameter name drops it.
            query += string.Format("#EMPRESA_LINKED={0},", addParameter(parameters, "@EMPRESA_LINKED", configuracion.LINKED_ERP.Numero));

            query += string.Format("SRV_SAE={0},", addParameter(parameters, "@SRV_SAE", configuracion.SAE.Server));
            query += string.Format("DB_SAE={0},", addParameter(parameters, "@DB_SAE", configuracion.SAE.NameDb));
            query += string.Format("UID_SAE={0},", addParameter(parameters, "@UID_SAE", configuracion.SAE.UserName));
            query += string.Format("PWD_SAE={0},", addParameter(parameters, "@PWD_SAE", configuracion.SAE.Password));
            query += string.Format("#EMPRESA_SAE={0},", addParameter(parameters, "@EMPRESA_SAE", configuracion.SAE.Numero));

            query += string.Format("SRV_BRILETEC={0},", addParameter(parameters, "@SRV_BRILETEC", configuracion.BRILETEC.Server));
            query += string.Format("DB_BRILETEC={0},", addParameter(parameters, "@DB_BRILETEC", configuracion.BRILETEC.NameDb));
            query += string.Format("UID_BRILETEC={0},", addParameter(parameters, "@UID_BRILETEC", configuracion.BRILETEC.UserName));
            query += string.Format("PWD_BRILETEC={0},", addParameter(parameters, "@PWD_BRILETEC", configuracion.BRILETEC.Password));

            query += string.Format("Sucursal1={0},", addParameter(parameters, "@Sucursal1", configuracion.Sucursales.Sucursal1));
            query += string.Format("Sucursal2={0},", addParameter(parameters, "@Sucursal2", configuracion.Sucursales.Sucursal2));
            query += string.Format("Sucursal3={0},", addParameter(parameters, "@Sucursal3", configuracion.Sucursales.Sucursal3));
            query += string.Format("Matriz={0},", addParameter(parameters, "@Matriz", configuracion.Sucursales.Matriz));
            // NumeroCargo is an int, so addParameter's empty-string substitution never applies
            // here.
            query += string.Format("NumeroCargo={0},", addParameter(parameters, "@NumeroCargo", configuracion.Sucursales.NumeroCargo));
            query += string.Format("SucursalActual={0},", addParameter(parameters, "@SucursalActual", configuracion.Sucursales.SucursalActual));

            query += string.Format("CostoVtaTM={0},", addParameter(parameters, "@CostoVtaTM", configuracion.ConfiguracionRvu.CostoVtaTM));
            query += string.Format("CostoVtaClpv={0},", addParameter(parameters, "@CostoVtaClpv", configuracion.ConfiguracionRvu.CostoVtaClpv));
            query += string.Format("CostoMdTM={0},", addParameter(parameters, "@CostoMdTM", configuracion.ConfiguracionRvu.CostoMdTM));
            query += string.Format("CostoMdClpv={0},", addParameter(parameters, "@CostoMdClpv", configuracion.ConfiguracionRvu.CostoMdClpv));
            query += string.Format("CostoCiTM={0},", addParameter(parameters, "@CostoCiTM", configuracion.ConfiguracionRvu.CostoCiTM));
            query += string.Format("CostoCiClpv={0},", addParameter(parameters, "@CostoCiClpv", configuracion.ConfiguracionRvu.CostoCiClpv));
            query += string.Format("CostoFaltTM={0},", addParameter(parameters, "@CostoFaltTM", configuracion.ConfiguracionRvu.CostoFaltTM));
            query += string.Format("CostoFaltClpv={0},", addParameter(parameters, "@CostoFaltClpv", configuracion.ConfiguracionRvu.CostoFaltClpv));

            // COI numeric values are bound with their int or float types, not as strings.
            query += string.Format("SERVTYPE_COI={0},", addParameter(parameters, "@SERVTYPE_COI", configuracion.COI.SERVTYPE_COI));
            query += string.Format("SIZE_COI={0},", addParameter(parameters, "@SIZE_COI", configuracion.COI.SIZE_COI));
            query += string.Format("DIALECT_COI={0},", addParameter(parameters, "@DIALECT_COI", configuracion.COI.DIALECT_COI));
            query += string.Format("POOLING_COI={0},", addParameter(parameters, "@POOLING_COI", configuracion.COI.POOLING_COI));
            query += string.Format("RUTA_COI={0},", addParameter(parameters, "@RUTA_COI", configuracion.COI.RUTA_COI));
            query += string.Format("UID_COI={0},", addParameter(parameters, "@UID_COI", configuracion.COI.UID_COI));
            query += string.Format("PWD_COI={0},", addParameter(parameters, "@PWD_COI", configuracion.COI.PWD_COI));
            query += string.Format("#EMPRESA_COI={0},", addParameter(parameters, "@EMPRESA_COI", configuracion.COI.EMPRESA_COI));

            // The booleans become 1 or 0 before binding, mirroring the == 1 test used when
            // reading.
            int proveedorAutomatico = configuracion.ConfiguracionProvClie.ProveedorAutomatico ? 1 : 0;
            int clienteAutomatico = configuracion.ConfiguracionProvClie.ClienteAutomatico ? 1 : 0;
            query += string.Format("ProveedorAutomatico={0},", addParameter(parameters, "@ProveedorAutomatico", proveedorAutomatico));
            query += string.Format("ClienteAutomatico={0},", addParameter(parameters, "@ClienteAutomatico", clienteAutomatico));
            query += string.Format("EmailAvisos={0},", addParameter(parameters, "@EmailAvisos", configuracion.ConfiguracionProvClie.EmailAvisos));

            // esSucursal is computed here but bound at the very end, so it lands as the last SET
            // item.
            int esSucursal = configuracion.ConfiguracionMultialmacen.EsSucursal ? 1 : 0;
            query += string.Format("AlmacenDefault={0},", addParameter(parameters, "@AlmacenDefault", configuracion.ConfiguracionMultialmacen.AlmacenDefault));
            query += string.Format("ReplicacionAutomatica={0},", addParameter(parameters, "@ReplicacionAutomatica", configuracion.ConfiguracionMultialmacen.ReplicacionAutomatica));
            query += string.Format("MultialmacenActivado={0},", addParameter(parameters, "@MultialmacenActivado", configuracion.ConfiguracionMultialmacen.MultialmacenActivado));
            // Only this final assignment lacks a trailing comma. A column appended after it needs
            // a comma added here, and removing this line leaves the previous one ending in a
            // comma.
            query += string.Format("EsSucursal={0}", addParameter(parameters, "@EsSucursal", esSucursal));
            
            return query;
        }
    }
}
