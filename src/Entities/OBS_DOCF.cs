/*
 * Holds two string properties with no constructor, so both start null.
 */
using System;

namespace Model.Entities
{
    public class OBS_DOCF
    {
        public String CVE_OBS { get; set; }
        public String STR_OBS { get; set; }

    }
}
