using System;
using Model.Concrete;
using Model.Entities;

namespace Example
{
    /// <summary>
    /// Reads the company settings and checks a login:
    ///   dotnet run --project examples/Example -- path/to/ConfigErp.xml [user] [password]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit codes: 2 when the settings path is missing, 1 when the login is rejected, 0
            // when it is accepted.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example <ConfigErp.xml> [user] [password]");
                return 2;
            }
            // This is assigned before any repository below is created or queried.
            AppConfig.PathConfigDbErp = args[0];
            // When the user or the password is left out, "admin" is used in its place.
            string user = args.Length > 1 ? args[1] : "admin";
            string password = args.Length > 2 ? args[2] : "admin";

            Configuracion configuracion = new SqlConfiguracionRepository().getConfiguracion();
            Console.WriteLine("Company:  {0}", configuracion.DatosEmpresa.Nombre ?? "(no datos_empresa row)");
            Console.WriteLine("SAE:      database {0}, company {1}", configuracion.SAE.NameDb, configuracion.SAE.Numero);
            Console.WriteLine("COI:      {0}", configuracion.COI.RUTA_COI);

            var usuarios = new SqlUsuarioRepository();
            bool ok = usuarios.exist(new Usuario { Name = user, Password = password }, new SqlEncryptMethod());
            Console.WriteLine("Login {0}: {1}", user, ok ? "accepted" : "rejected");
            if (ok)
            {
                // This runs only after exist has accepted the login, so the name is known to the
                // user table.
                Usuario found = usuarios.getUser(usuarios.getId(user));
                Console.WriteLine("User:     {0} {1}, {2}, modules {3}", found.Nombre, found.ApellidoPaterno, found.Puesto, found.Modulos);
            }
            return ok ? 0 : 1;
        }
    }
}
