/*
 * Creates a Firebird database in the fixture's data folder, loads the COI schema plus a few
 * accounts, and points datos_empresa at it. It then reads accounts through
 * FireBirdCuentaCOIRepository. The asserts show getCuentas reads the CUENTAS table. The filter
 * reads CUENTAS plus the two-digit current year for company '00', and the same name plus '03' for
 * company 03. The finally restores the row and the company number and drops the database.
 */
using System;
using System.IO;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using Model.Concrete;
using Model.Entities;
using Model.Shared;
using Xunit;

namespace Model.Tests
{
    [Collection("db")]
    public class CuentaCOITests
    {
        private readonly DatabaseFixture db;

        public CuentaCOITests(DatabaseFixture db)
        {
            this.db = db;
        }

        [Fact]
        public void AccountsComeBackFromFirebird()
        {
            // RUTA_COI names the server and the file, as Firebird takes it (host:path); the server runs as
            // its own user and must write in the folder.
            object ruta = db.Scalar("SELECT RUTA_COI FROM datos_empresa");
            // The folder gets mode 777 (octal) so the Firebird server, running as another user,
            // can create the file there.
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(db.DataDir, "coi")).FullName, "coi.fdb");
            File.SetUnixFileMode(Path.GetDirectoryName(file), (UnixFileMode)Convert.ToInt32("777", 8));
            db.Exec("UPDATE datos_empresa SET RUTA_COI = @r", DatabaseFixture.P("@r", "127.0.0.1:" + file));
            // Built only after RUTA_COI is updated, so the connection string names the new file.
            string connection = FirebirdConnection.getString();
            try
            {
                FbConnection.CreateDatabase(connection);
                string script = File.ReadAllText(Path.Combine(DatabaseFixture.Root, "src", "Database", "coi.sql"));
                // Two digits of the current year, the suffix the per-year table carries.
                string year = "CUENTAS" + DateTime.Now.ToString("yy");
                // The trailing space in the check keeps a name such as CUENTASyy03 from counting
                // as the year table.
                if (!script.Contains(year + " ")) script += "CREATE TABLE " + year + " (NUM_CTA VARCHAR(30), NOMBRE VARCHAR(255), TIPO VARCHAR(1));\nCOMMIT;\n";
                // CUENTAS gets two accounts and the year table three, so the counts tell which
                // table each method reads. The CUENTASyy03 table holds one account for company 03.
                script += "INSERT INTO CUENTAS VALUES ('1101-001', 'Caja general', 'D');\n" +
                          "INSERT INTO CUENTAS VALUES ('2101-001', 'Proveedores', 'A');\n" +
                          "INSERT INTO " + year + " VALUES ('1101-001', 'Caja general', 'D');\n" +
                          "INSERT INTO " + year + " VALUES ('1102-001', 'Bancos', 'D');\n" +
                          "INSERT INTO " + year + " VALUES ('2101-001', 'Proveedores', 'A');\n" +
                          "CREATE TABLE " + year + "03 (NUM_CTA VARCHAR(30), NOMBRE VARCHAR(255), TIPO VARCHAR(1));\nCOMMIT;\n" +
                          "INSERT INTO " + year + "03 VALUES ('3101-001', 'Capital', 'A');\nCOMMIT;\n";
                // FbScript splits the text into statements, and the batch runs them in order. The
                // COMMITs let the inserts see tables created in the same script.
                var parsed = new FbScript(script);
                parsed.Parse();
                using (var fb = new FbConnection(connection))
                {
                    var batch = new FbBatchExecution(fb);
                    batch.AppendSqlStatements(parsed);
                    batch.Execute();
                }

                var repository = new FireBirdCuentaCOIRepository();
                var cuentas = repository.getCuentas().OrderBy(c => c.Num_cta).ToList();
                Assert.Equal(new[] { "1101-001", "2101-001" }, cuentas.Select(c => c.Num_cta));
                Assert.Equal("Caja general", cuentas[0].Nombre);
                Assert.Equal("A", cuentas[1].Tipo);

                // "110" matches the two 110x accounts and not 2101-001; OrderBy makes the
                // comparison independent of row order.
                Assert.Equal(new[] { "1101-001", "1102-001" }, repository.getCuentasByFilter("110").Select(c => c.Num_cta).OrderBy(n => n));
                CuentaCOI bancos = repository.getCuentasByFilter("1102").Single();
                Assert.Equal("Bancos", bancos.Nombre);
                Assert.Equal("D", bancos.Tipo);
                // A null filter returns the whole year table, three rows.
                Assert.Equal(3, repository.getCuentasByFilter(null).Count());
                // A filter containing a quote gives no rows rather than an error.
                Assert.Empty(repository.getCuentasByFilter("o'x"));

                // Another company reads its own table of the year.
                db.Exec("UPDATE datos_empresa SET [#EMPRESA_COI] = '03'");
                // An empty filter, like null, returns the whole table, which for company 03 holds
                // only Capital.
                Assert.Equal("Capital", repository.getCuentasByFilter("").Single().Nombre);
            }
            finally
            {
                db.Exec("UPDATE datos_empresa SET RUTA_COI = @r, [#EMPRESA_COI] = '00'", DatabaseFixture.P("@r", ruta));
                // Pooled connections would keep the database file open and block the drop.
                FbConnection.ClearAllPools();
                // The drop runs only if CreateDatabase got as far as making the file.
                if (File.Exists(file)) FbConnection.DropDatabase(connection);
            }
        }
    }
}
