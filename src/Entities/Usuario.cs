/*
 * Holds a user account and answers permission checks against a comma-separated list of module
 * numbers in Modulos. Module 777 grants every permission. Any parsing problem is logged to the
 * console and treated as no permission.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Model.Entities
{

    
	public class Usuario{
        public static string ACTIVO = "ACTIVO";
        public static string SUSPENDIDO = "SUSPENDIDO";
        /// <summary>
        /// A user whose list contains this module number passes every HasPermission check.
        /// </summary>
        public static int PERMISO_GLOBAL = 777;

        /// <summary>
        /// Splits Modulos on commas, parses each piece and returns true on a direct match or on
        /// 777. With "3,12", module 12 gives true and module 5 gives false; with "777", any module
        /// gives true.
        /// </summary>
        public bool HasPermission(int modulo) {
            bool hasPermission = false;
            try
            {
                List<int> listModulos = Modulos.Split(',').Select(m => int.Parse(m)).ToList();
                hasPermission = listModulos.Contains(modulo);
                //el permiso global = 777
                hasPermission = hasPermission || listModulos.Contains(PERMISO_GLOBAL);
            }
            catch (Exception e)
            {
                // A null Modulos, an empty string or a non-numeric piece such as a trailing comma
                // throws here, and the method returns false.
                Console.WriteLine(e);
            }
            return hasPermission;
        }
		public int Id { get; set; }
		public string Name { get; set; }
		public string Password { get; set; }
		public string Estatus { get; set; }
		public string Nombre { get; set; }
		public string ApellidoPaterno { get; set; }
		public string ApellidoMaterno { get; set; }
		public string Puesto { get; set; }
        public string Modulos { get; set; }
    }
}
