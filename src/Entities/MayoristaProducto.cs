namespace Model.Entities
{
    /// <summary>
    /// A product and its price in a wholesaler's list.
    /// </summary>
    public class MayoristaProducto
    {
        public int MayoristaId { get; set; }
        public string CVE_ART { get; set; }
        public string DESCR { get; set; }
        public float PRECIO { get; set; }
    }
}
