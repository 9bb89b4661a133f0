/*
 * Pairs a document key with a line number, starting as an empty string and 0.
 */
using System;

namespace Model.Entities
{
    public class PAR_COMPO_CLIB
    {
        public PAR_COMPO_CLIB()
        {
            this.CLAVE_DOC = "";
            this.NUM_PART = 0;

        }
        public String CLAVE_DOC { get; set; }
        public int NUM_PART { get; set; }
    }
}
