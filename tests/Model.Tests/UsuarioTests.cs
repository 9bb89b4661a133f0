/*
 * Tests for storing users, checking logins and reading module permissions. Users are saved through
 * the shared UserServices instance and read back through SqlUsuarioRepository or the raw USUARIOS
 * table. Each database test uses a random user name, so runs do not collide with earlier rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Concrete;
using Model.Entities;
using Model.Services;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class UsuarioTests
    {
        private readonly DatabaseFixture db;

        public UsuarioTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// Builds an active user with modules "1,5"; the password is stored as given, so callers
        /// pass it already encrypted when a login is checked.
        /// </summary>
        private static Usuario NewUser(string name, string password)
        {
            return new Usuario { Name = name, Password = password, Nombre = "Ana", ApellidoPaterno = "Lopez", ApellidoMaterno = "Ruiz",
                Estatus = Usuario.ACTIVO, Puesto = "Cajera", Modulos = "1,5" };
        }

        [Fact]
        public void SavedUserIsStoredAndFound()
        {
            // Eight hex characters from a new Guid give a name unlikely to exist already in
            // USUARIOS.
            string name = "usr_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            UserServices service = UserServices.getInstance();
            // On failure, the service's error log is shown as the assert message.
            Assert.True(service.save(NewUser(name, "clave1")), service.LOG_ERRORES);

            var row = db.Rows("SELECT * FROM USUARIOS WHERE usuario = @u", DatabaseFixture.P("@u", name)).Single();
            Assert.Equal("Ana", row["nombre"]);
            Assert.Equal("Lopez", row["apellido_p"]);
            Assert.Equal(Usuario.ACTIVO, row["status"]);
            Assert.Equal("1,5", row["modulos"]);
            // The save fills fecha_ingreso with the current date, checked here by its date part
            // only.
            Assert.Equal(DateTime.Today, Convert.ToDateTime(row["fecha_ingreso"]).Date);

            var repository = new SqlUsuarioRepository();
            int id = repository.getId(name);
            Assert.Equal(Convert.ToInt32(row["ID"]), id);
            Assert.Equal("Cajera", repository.getUser(id).Puesto);
            Assert.Contains(repository.getAll(), u => u.Name == name && u.Id == id);
            Assert.Equal("1,5", repository.getModulos(id));
        }

        [Fact]
        public void LoginFollowsPasswordAndUpdates()
        {
            string name = "usr_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var repository = new SqlUsuarioRepository();
            var method = new SqlEncryptMethod();
            // The stored password is encrypt("clave1"), while exist is given the plain text with
            // the same method and is expected to match it.
            Assert.True(UserServices.getInstance().save(NewUser(name, method.encrypt("clave1"))));
            int id = repository.getId(name);

            Assert.True(repository.exist(new Usuario { Name = name, Password = "clave1" }, method));
            Assert.False(repository.exist(new Usuario { Name = name, Password = "otra" }, method));
            // An unknown user name fails even with the right password.
            Assert.False(repository.exist(new Usuario { Name = name + "x", Password = "clave1" }, method));

            // A plain update keeps the password; updatePassword replaces it.
            Usuario user = repository.getUser(id);
            user.Puesto = "Gerente";
            user.Estatus = Usuario.SUSPENDIDO;
            Assert.True(repository.update(user));
            Assert.Equal("Gerente", repository.getUser(id).Puesto);
            Assert.Equal(Usuario.SUSPENDIDO, repository.getUser(id).Estatus);
            // The plain update left the stored password untouched, so clave1 still logs in.
            Assert.True(repository.exist(new Usuario { Name = name, Password = "clave1" }, method));

            user.Password = method.encrypt("clave2");
            Assert.True(repository.updatePassword(user));
            Assert.False(repository.exist(new Usuario { Name = name, Password = "clave1" }, method));
            Assert.True(repository.exist(new Usuario { Name = name, Password = "clave2" }, method));
        }

        [Fact]
        public void FailedSaveIsReportedAndServiceSavesAgain()
        {
            string name = "usr_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            UserServices service = UserServices.getInstance();
            // A null user makes save return false, and the exception name is written to
            // LOG_ERRORES rather than thrown.
            Assert.False(service.save(null));
            Assert.Contains("NullReferenceException", service.LOG_ERRORES);

            // The connection is rolled back and reopened, so the same service saves again.
            Assert.True(service.save(NewUser(name, "clave1")), service.LOG_ERRORES);
            // Exactly one row shows the retry wrote the user once.
            Assert.Equal(1L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM USUARIOS WHERE usuario = @u", DatabaseFixture.P("@u", name))));
        }

        [Fact]
        public void ModulesGrantPermissions()
        {
            Assert.True(new Usuario { Modulos = "1,5" }.HasPermission(5));
            Assert.False(new Usuario { Modulos = "1,5" }.HasPermission(2));
            Assert.True(new Usuario { Modulos = "3,777" }.HasPermission(9));
            // A user with no module list has no permission.
            Assert.False(new Usuario { Modulos = null }.HasPermission(1));
        }
    }
}
