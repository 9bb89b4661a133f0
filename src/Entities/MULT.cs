using System;

namespace Model.Entities
{
    /// <summary>
    /// A row of the SAE MULT table: the stock of one article in one warehouse.
    /// </summary>
    public class MULT
    {
        public string CVE_ART { get; set; }
        public int CVE_ALM { get; set; }
        public string STATUS { get; set; }
        public string CTRL_ALM { get; set; }
        public float EXIST { get; set; }
        public float STOCK_MIN { get; set; }
        public float STOCK_MAX { get; set; }
        public float COMP_X_REC { get; set; }
        public DateTime FCH_ULTCOM { get; set; }
        public DateTime FCH_ULTVTA { get; set; }
        public string UUID { get; set; }
        public DateTime? VERSION_SINC { get; set; }
    }
}
