/*
 * Holds an int and a string, which start at 0 and an empty string.
 */
using System;

namespace Model.Entities
{
    public class OPER_TERCERO
    {
        public OPER_TERCERO()
        {
            this.TIPO = 0;
            this.DESCR = "";
        }
        public int TIPO { get; set; }
        public String DESCR { get; set; }
    }
}
