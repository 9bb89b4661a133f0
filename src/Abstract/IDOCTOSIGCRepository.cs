/*
 * Declares DOCTOSIGC access: two reads, each keyed by a document key and two document-type
 * strings, and a Save that returns a bool.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IDOCTOSIGCRepository
    {
        IEnumerable<DOCTOSIGC> getDoctosBy(string cve_doc, string tipDoc, string tipDocE);

        IEnumerable<DOCTOSIGC> getDoctosEBy(string cve_doc, string tipDoc, string tipDocE);

        bool Save(DOCTOSIGC docto);
    }
}
