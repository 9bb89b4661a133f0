namespace Model.Entities
{
    /// <summary>
    /// Movement concept (TM) and supplier key (Clpv) of each RVU cost bucket.
    /// </summary>
    public class ConfiguracionRVU
    {
        public string CostoVtaTM { get; set; }
        public string CostoVtaClpv { get; set; }
        public string CostoMdTM { get; set; }
        public string CostoMdClpv { get; set; }
        public string CostoCiTM { get; set; }
        public string CostoCiClpv { get; set; }
        public string CostoFaltTM { get; set; }
        public string CostoFaltClpv { get; set; }
    }
}
