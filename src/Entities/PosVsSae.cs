/*
 * Carries one product line with its stock figures; the constructor gives every member except Inve
 * a non-null default, and Diferencia is derived on each read. ProductoRemision.getFrom builds a
 * line from its BarCode, Unit, DiscountPrice, costo_prom and Inve.
 */
using System;
using Model.Entities;

namespace Model.Entities
{
    public class PosVsSae
    {
        public PosVsSae()
        {
            ID = "";
            IDT = "";
            TicketID = "";
            // Both dates take the local time at construction, not the time they are later read.
            TicketDate = DateTime.Now;
            ProductID = 0;
            ProductName = "";
            BarCode = "";
            Price = 0;
            DiscountPrice = 0;
            TaxID = "";
            Unit = 0;
            Exist = 0;        
            ULT_COSTO = 0;
            CreateDate = DateTime.Now;
            costo_prom = 0;
            cveesqimp = 0;
            precio1 = "";
        }
        public string ID { get; set; }
        public string IDT { get; set; }
        public string TicketID { get; set; }
        public DateTime TicketDate { get; set; }
        public int ProductID { get; set; }
        public string ProductName { get; set; }
        public string BarCode { get; set; }
        public float Price { get; set; }
        public float DiscountPrice { get; set; }
        public string TaxID { get; set; }
        public float Unit { get; set; }
        public float Exist { get; set; }
        /// <summary>
        /// Recomputed on every read: Exist 10 and Unit 4 give 6, and a Unit above Exist gives a
        /// negative value.
        /// </summary>
        public float Diferencia {
            get 
            {
                float dif = Exist - Unit;
                return dif;
            }
        }
        public float ULT_COSTO { get; set; }
        public DateTime CreateDate { get; set; }
        public float costo_prom { get; set; }
        public int cveesqimp { get; set; }
        public string precio1 { get; set; }
        /// <summary>
        /// Left null by the constructor, so readers such as ProductoRemision.getFrom use
        /// null-conditional access.
        /// </summary>
        public Inve Inve { get; set; }
    }
}
