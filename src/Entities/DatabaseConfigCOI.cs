/*
 * Holds COI connection settings as separate typed values, not one connection string; numbers read
 * zero and strings null until assigned.
 */
namespace Model.Entities
{
    public class DatabaseConfigCOI
    {
        public int SERVTYPE_COI { get; set; }
        public float SIZE_COI { get; set; }
        public int DIALECT_COI { get; set; }
        public int POOLING_COI { get; set; }
        public string RUTA_COI { get; set; }
        public string UID_COI { get; set; }
        public string PWD_COI { get; set; }
        public string EMPRESA_COI { get; set; }
    }
}
