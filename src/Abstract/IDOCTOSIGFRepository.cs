/*
 * Declares DOCTOSIGF access: two reads, each keyed by a document key and two document-type
 * strings, and a save that returns a bool.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IDOCTOSIGFRepository
    {
        IEnumerable<DOCTOSIGF> getDoctosBy(string cve_doc, string tipDoc, string tipDocE);

        IEnumerable<DOCTOSIGF> getDoctosEBy(string cve_doc, string tipDoc, string tipDocE);

        bool save(DOCTOSIGF docto);
    }
}
