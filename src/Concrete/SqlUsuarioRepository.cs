/*
 * Reads and writes user rows in the ERP users table, with each SQL statement built by a private
 * helper and every value passed as a SqlParameter. Read methods give connection query a per-row
 * callback that writes into a captured local, and that local is returned after the call. Write
 * methods report success when nonQuery says at least one row was affected. readUser maps a reader
 * row onto a Usuario for both getAll and getUser, and table names come from
 * FormatTableDatabase.getTableErp.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Model.Abstract;
using Model.Entities;
using Model.Helpers;

namespace Model.Concrete
{
    public class SqlUsuarioRepository : IUsuarioRepository
    {
        /// <summary>
        /// Connection used by save, getModulos, getAll, getUser and exist. It is assigned once in
        /// the constructor.
        /// </summary>
        private ISqlConnectionDB connectionSql;

        public SqlUsuarioRepository(ISqlConnectionDB connectionSql = null)
        {
            // With no connection injected, a default Shared.SqlConnectionDB is created, so the
            // field is never null after construction.
            if (connectionSql == null)
            {
                connectionSql = new Shared.SqlConnectionDB();
            }
            this.connectionSql = connectionSql;
        }

        /// <summary>
        /// Inserts one user row and returns true when nonQuery reports more than zero affected
        /// rows.
        /// </summary>
        public bool save(Usuario user)
        {
            var saved = false;
            var sql = createSaveQuery();

            var parametros = new List<IDataParameter>();
            // Built from the local date with no zero padding, so month 3 and day 5 end in "-3-5"
            // rather than "-03-05". It is sent as a string for the database to convert.
            var fingreso = string.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            parametros.Add(new SqlParameter("@nombre", user.Nombre));
            parametros.Add(new SqlParameter("@apellido_p", user.ApellidoPaterno));
            parametros.Add(new SqlParameter("@apellido_m", user.ApellidoMaterno));
            parametros.Add(new SqlParameter("@status", user.Estatus));
            parametros.Add(new SqlParameter("@fecha_ingreso", fingreso));
            parametros.Add(new SqlParameter("@puesto", user.Puesto));
            parametros.Add(new SqlParameter("@usuario", user.Name));
            // The password goes in as a plain parameter value; createSaveQuery casts it to
            // VARBINARY(MAX) inside the INSERT.
            parametros.Add(new SqlParameter("@password", user.Password));
            parametros.Add(new SqlParameter("@modulos", user.Modulos));

            var row = connectionSql.nonQuery(sql, parametros);
            saved = row > 0;
            return saved;
        }

        /// <summary>
        /// Returns the Modulos column of the row with this Id. If no row matches, the callback
        /// never runs and the empty string is returned.
        /// </summary>
        public string getModulos(int id)
        {
            string modulos = "";
            var sql = createGetModulosQuery();
            var parametros = new List<IDataParameter>();
            parametros.Add(new SqlParameter("@Id", id));

            connectionSql.query(sql, (dataReader) =>
            {
                modulos = dataReader.parseToString("Modulos");
            }, parametros);

            return modulos;
        }

        /// <summary>
        /// One Usuario is built per row of the unfiltered SELECT, so an empty table gives an empty
        /// list, not null.
        /// </summary>
        public IEnumerable<Usuario> getAll()
        {
            var sql = createGetAllQuery();
            var users = new List<Usuario>();

            connectionSql.query(sql, (dataReader) =>
            {
                var user = new Usuario();
                readUser(user, dataReader);
                users.Add(user);
            });
            return users;
        }

        /// <summary>
        /// Stays null when no row has this ID, because user is only assigned inside the row
        /// callback.
        /// </summary>
        public Usuario getUser(int id)
        {
            var sql = createGetUserQuery();
            Usuario user = null;

            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@ID", id));

            connectionSql.query(sql, (dataReader) =>
            {
                user = new Usuario();
                readUser(user, dataReader);
            }, parameters);

            return user;
        }

        /// <summary>
        /// True when the count of rows matching both user name and password is above zero. No row
        /// callback leaves the result false.
        /// </summary>
        public bool exist(Usuario usuario, IEncryptMethod method)
        {
            bool exist = false;
            var sql = createCountQuery();

            var parameters = new List<IDataParameter>();
            // Casting to object lets ?? replace a null Name with an empty string before it becomes
            // the parameter value. The password on the next line is handled the same way.
            parameters.Add(new SqlParameter("@usuario", (object)usuario.Name ?? ""));
            parameters.Add(new SqlParameter("@password", (object)usuario.Password ?? ""));

            connectionSql.query(sql, (dataReader) =>
            {
                var count = dataReader.parseToInt("Count");
                exist = count > 0;
            }, parameters);

            return exist;
        }

        /// <summary>
        /// Returns the ID of the first row whose USUARIO equals name, or 0 when none matches.
        /// </summary>
        public int getId(string name)
        {
            int id = 0;
            var sql = createIdQuery();

            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@usuario", (object)name ?? ""));

            // This local SqlConnectionDB shadows the field, so this method does not use the
            // injected connection. update and updatePassword do the same.
            var connectionSql = new Shared.SqlConnectionDB();
            connectionSql.query(sql, (dataReader) =>
            {
                id = dataReader.parseToInt("ID");
            }, parameters);

            return id;
        }

        /// <summary>
        /// Rewrites the profile columns of row usuario.Id but leaves password, fecha_ingreso and
        /// modulos as they are. An unknown Id affects no rows and returns false.
        /// </summary>
        public bool update(Usuario usuario)
        {
            bool saved = false;
            var sql = createUpdateQuery();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@ID", usuario.Id));
            parameters.Add(new SqlParameter("@nombre", usuario.Nombre));
            parameters.Add(new SqlParameter("@apellido_p", usuario.ApellidoPaterno));
            parameters.Add(new SqlParameter("@apellido_m", usuario.ApellidoMaterno));
            parameters.Add(new SqlParameter("@status", usuario.Estatus));
            parameters.Add(new SqlParameter("@usuario", usuario.Name));
            parameters.Add(new SqlParameter("@puesto", usuario.Puesto));

            var connectionSql = new Shared.SqlConnectionDB();
            int row = connectionSql.nonQuery(sql, parameters);
            saved = row > 0;
            return saved;
        }

        /// <summary>
        /// Changes only the password of row usuario.Id, cast to VARBINARY(MAX) as on insert. It
        /// returns false when no row has that Id.
        /// </summary>
        public bool updatePassword(Usuario usuario)
        {
            bool saved = false;
            var sql = createUpdatePasswordQuery();
            var parameters = new List<IDataParameter>();
            parameters.Add(new SqlParameter("@ID", usuario.Id));
            parameters.Add(new SqlParameter("@password", usuario.Password));

            var connectionSql = new Shared.SqlConnectionDB();
            saved = connectionSql.nonQuery(sql, parameters) > 0;
            return saved;
        }

        private string createUpdateQuery()
        {
            var USUARIOS = FormatTableDatabase.getTableErp("USUARIOS");
            var sql = "";
            // The space after "puesto" keeps the SET list apart from WHERE.
            sql += string.Format("UPDATE {0} SET ", USUARIOS);
            sql += "nombre=@nombre,";
            sql += "apellido_p=@apellido_p,";
            sql += "apellido_m=@apellido_m,";
            sql += "status=@status,";
            sql += "usuario=@usuario,";
            sql += "puesto=@puesto ";
            sql += "WHERE ID=@ID";
            return sql;
        }

        private string createUpdatePasswordQuery()
        {
            var USUARIOS = FormatTableDatabase.getTableErp("USUARIOS");
            var sql = "";
            sql += string.Format("UPDATE {0} SET ", USUARIOS);
            sql += "password=CAST(@password AS VARBINARY(MAX))";
            sql += "WHERE ID=@ID";
            return sql;
        }

        /// <summary>
        /// Fills an existing Usuario from the current row by column name. getAll and getUser both
        /// rely on their SELECT * returning these eight columns.
        /// </summary>
        private void readUser(Usuario user, IDataReader dataReader)
        {
            user.Id = dataReader.parseToInt("ID");
            user.Nombre = dataReader.parseToString("nombre");
            user.ApellidoPaterno = dataReader.parseToString("apellido_p");
            user.ApellidoMaterno = dataReader.parseToString("apellido_m");
            user.Estatus = dataReader.parseToString("status");
            user.Name = dataReader.parseToString("usuario");
            user.Puesto = dataReader.parseToString("puesto");
            user.Modulos = dataReader.parseToString("Modulos");
        }

        private string createGetAllQuery()
        {
            var USUARIOS = FormatTableDatabase.getTableErp("USUARIOS");
            var sql = String.Format("SELECT * FROM {0}", USUARIOS);
            return sql;
        }

        private string createGetUserQuery()
        {
            var USUARIOS = FormatTableDatabase.getTableErp("USUARIOS");
            var sql = String.Format("SELECT * FROM {0} WHERE ID=@ID", USUARIOS);
            return sql;
        }

        /// <summary>
        /// The Count alias is the column name that exist reads back.
        /// </summary>
        private string createCountQuery()
        {
            var USUARIOS = FormatTableDatabase.getTableErp("USUARIOS");
            string sql = String.Format("SELECT Count(*) AS Count FROM {0} WHERE USUARIO = @usuario AND PASSWORD = @password ", USUARIOS);
            return sql;
        }

        /// <summary>
        /// TOP 1 makes getId see at most one row when several users share a name.
        /// </summary>
        private string createIdQuery()
        {
            var USUARIOS = FormatTableDatabase.getTableErp("USUARIOS");
            string sql = string.Format("SELECT TOP 1 ID FROM {0} WHERE USUARIO=@usuario", USUARIOS);
            return sql;
        }

        /// <summary>
        /// Column list and VALUES placeholders are in the same order, and save must supply all nine
        /// parameters.
        /// </summary>
        private string createSaveQuery()
        {
            var sql = "";
            var USUARIOS = FormatTableDatabase.getTableErp("Usuarios");
            sql += string.Format("INSERT INTO {0}(nombre, apellido_p, apellido_m, status, fecha_ingreso ,puesto, usuario, password, modulos)",
                USUARIOS);
            sql += "VALUES(@nombre, @apellido_p, @apellido_m, @status, @fecha_ingreso, @puesto, @usuario, CAST(@password AS VARBINARY(MAX)), @modulos)";
            return sql;
        }

        private string createGetModulosQuery()
        {
            var USUARIOS = FormatTableDatabase.getTableErp("Usuarios");
            var sql = string.Format("SELECT Modulos FROM {0} WHERE Id=@Id", USUARIOS);
            return sql;
        }
    }
}
