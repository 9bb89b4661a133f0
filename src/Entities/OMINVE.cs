/*
 * Holds two string properties, both starting as empty strings rather than null.
 */
using System;

namespace Model.Entities
{
    public class OMINVE
    {
        public OMINVE()
        {
            this.STR_OBS = "";
            this.CVE_OBS = "";
        }
        public String STR_OBS { get; set; }
        public String CVE_OBS { get; set; }
    }
}
