/*
 * Carries a single CLAVE_DOC string, which starts empty rather than null.
 */
namespace Model.Entities
{
    public class COMPO_CLIB
    {
        public COMPO_CLIB()
        {
            CLAVE_DOC = "";
        }
        public string CLAVE_DOC { get; set; }
    }
}
