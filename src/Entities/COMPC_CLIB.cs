namespace Model.Entities
{
    /// <summary>
    /// Free-field row of a purchase (SAE table COMPC_CLIB), keyed by the purchase folio.
    /// </summary>
    public class COMPC_CLIB
    {
        public COMPC_CLIB()
        {
            CLAVE_DOC = "";
        }
        public string CLAVE_DOC { get; set; }
    }
}
