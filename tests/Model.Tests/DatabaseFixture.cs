/*
 * Provides one database setup for every class in the "db" collection. The constructor sets the
 * culture, makes a private data folder, picks a free port and starts the server process, then
 * waits for READY. Only then does it write the config file and the datos_empresa row, because both
 * need the port and a running server. Exec, Scalar and Rows send SQL through the library's
 * SqlConnectionDB, which reads the config file written here. Dispose closes pooled connections,
 * kills the processes and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Model.Concrete;
using Model.Shared;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free port with a fresh data folder and the schema scripts,
    /// writes ConfigErp.xml for it and the datos_empresa row that names the other databases.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        /// <summary>
        /// Database names given to the server; LinkedSae is loaded from the same sae.sql as Sae.
        /// </summary>
        public const string Erp = "ERP_DIEZ", Sae = "SAE70Empre01", LinkedErp = "ERP_MATRIZ", LinkedSae = "SAE_MATRIZ", Pos = "POS";
        public static readonly string Root = FindRoot();
        /// <summary>
        /// A new GUID per fixture, so runs never share a data folder.
        /// </summary>
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "model-tests-" + Guid.NewGuid().ToString("N"));
        public int Port { get; private set; }
        /// <summary>
        /// Every process Start launches, so Dispose can kill it.
        /// </summary>
        private readonly List<Process> processes = new List<Process>();

        public DatabaseFixture()
        {
            // The library runs under the front end's culture: dates go to SQL Server as day-first text.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("es-MX");
            Directory.CreateDirectory(DataDir);
            // The port is free when chosen; the server binds it only afterwards.
            Port = FreePort();
            string db = Path.Combine(Root, "src", "Database");
            string stub = Path.Combine(AppContext.BaseDirectory, "SqlServer.dll");
            // {6} (sae.sql) appears twice, for Sae and for LinkedSae. The call blocks until the
            // server prints READY or 60 seconds pass.
            Start("dotnet", string.Format("\"{0}\" --port {1} --data \"{2}\" --database {3}=\"{4}\" --database {5}=\"{6}\" --database {7}=\"{8}\" --database {9}=\"{6}\" --database {10}=\"{11}\"",
                stub, Port, DataDir, Erp, Path.Combine(db, "erp.sql"), Sae, Path.Combine(db, "sae.sql"),
                LinkedErp, Path.Combine(db, "erp_linked.sql"), LinkedSae, Pos, Path.Combine(db, "pos.sql")), "READY");

            // This static path is read by every repository in the run, so tests that change it
            // must put it back.
            AppConfig.PathConfigDbErp = Path.Combine(DataDir, "ConfigErp.xml");
            File.WriteAllText(AppConfig.PathConfigDbErp, string.Format(
                "<config><server>127.0.0.1,{0}</server><database>{1}</database><username>sa</username><password>sa</password><numero>01</numero></config>", Port, Erp));
            // The settings row: SAE company '01', COI company '00', multialmacen off. RUTA_COI
            // here is a plain path that CuentaCOITests replaces with host:path while it runs.
            Exec("INSERT INTO datos_empresa (nombre_empresa, SRV_SAE, DB_SAE, [#EMPRESA_SAE], SRV_LINKED, DB_LINKED, DB_LINKED2, [#EMPRESA_LINKED], SRV_BRILETEC, DB_BRILETEC, " +
                 "RUTA_COI, UID_COI, PWD_COI, [#EMPRESA_COI], AlmacenDefault, MultialmacenActivado, EsSucursal, CostoVtaTM, CostoMdTM, CostoCiTM, CostoFaltTM) " +
                 "VALUES ('Empresa', 'local', @sae, '01', 'MATRIZ', @lerp, @lsae, '01', 'POS', @pos, @coi, 'SYSDBA', 'masterkey', '00', 1, 0, 0, '51', '52', '53', '54')",
                 P("@sae", Sae), P("@lerp", LinkedErp), P("@lsae", LinkedSae), P("@pos", Pos), P("@coi", Path.Combine(DataDir, "coi.fdb")));
        }

        public static SqlParameter P(string name, object value)
        {
            // ADO.NET sends SQL NULL only for DBNull.Value, so a null argument is mapped to it.
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>Runs a statement on the stand-in through the library's own connection class.</summary>
        public int Exec(string sql, params SqlParameter[] parameters)
        {
            return new SqlConnectionDB().nonQuery(sql, new List<IDataParameter>(parameters));
        }

        /// <summary>
        /// The callback overwrites value on each call, so the result is the first column of the
        /// last row read. It stays null if the callback never runs.
        /// </summary>
        public object Scalar(string sql, params SqlParameter[] parameters)
        {
            object value = null;
            new SqlConnectionDB().query(sql, r => value = r[0], new List<IDataParameter>(parameters));
            return value;
        }

        /// <summary>
        /// Column lookup is case-insensitive; a repeated column name keeps its last value.
        /// </summary>
        public List<Dictionary<string, object>> Rows(string sql, params SqlParameter[] parameters)
        {
            var rows = new List<Dictionary<string, object>>();
            new SqlConnectionDB().query(sql, r =>
            {
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < r.FieldCount; i++) row[r.GetName(i)] = r[i];
                rows.Add(row);
            }, new List<IDataParameter>(parameters));
            return rows;
        }

        /// <summary>Starts a helper server and waits until it prints the ready text (or, when
        /// readyText is null, until the port answers).</summary>
        public Process Start(string file, string args, string readyText, int port = 0)
        {
            // Both streams are redirected because BeginOutputReadLine and BeginErrorReadLine
            // require it.
            var info = new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            Process process = Process.Start(info);
            processes.Add(process);
            var ready = new System.Threading.ManualResetEventSlim();
            var output = new System.Text.StringBuilder();
            DataReceivedEventHandler onLine = (s, e) =>
            {
                // A null line marks the end of that stream.
                if (e.Data == null) return;
                // Output and error events can arrive on different threads, so appends are locked.
                lock (output) output.AppendLine(e.Data);
                if (readyText != null && e.Data.Contains(readyText)) ready.Set();
            };
            process.OutputDataReceived += onLine;
            process.ErrorDataReceived += onLine;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The wait gives up after 60 seconds or as soon as the process exits. The exception
            // then carries all captured output.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < until && !process.HasExited)
            {
                // In text mode Wait(200) is the poll interval. In port mode a connect is tried,
                // with a 200 ms sleep between failed attempts.
                if (readyText != null ? ready.Wait(200) : PortOpen(port)) return process;
                if (readyText == null) System.Threading.Thread.Sleep(200);
            }
            throw new InvalidOperationException(file + " did not start: " + output);
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port; stopping the listener releases it for the
            // server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool PortOpen(int port)
        {
            // A refused connection raises SocketException, which means the port is not yet
            // listening.
            try { using (var client = new TcpClient()) { client.Connect(IPAddress.Loopback, port); return true; } }
            catch (SocketException) { return false; }
        }

        private static string FindRoot()
        {
            // The search climbs from the test binaries' folder until it finds a folder containing
            // src/Database.
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src", "Database"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            // Pooled connections are closed before the server is killed.
            SqlConnection.ClearAllPools();
            foreach (Process process in processes)
            {
                // Kill(true) also ends child processes. Errors are ignored so one failing process
                // doesn't stop the rest or the folder delete.
                try { process.Kill(true); process.WaitForExit(5000); } catch (Exception) { }
            }
            try { Directory.Delete(DataDir, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// xUnit builds one DatabaseFixture for all classes marked [Collection("db")] and does not run
    /// those classes in parallel with each other.
    /// </summary>
    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
