/*
 * Aligns elements to host references at an offset, and reports whether a message should be posted
 * afterward.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DisperseElementsNew.FindMyHostManagerNS.SurfaceAlignerNS
{
    public interface ISurfaceAligner
    {
        void Align(Document doc, IEnumerable<Element> elemList, IEnumerable<Reference> hostList, double ofssetFromSurfaceDouble);

        bool IsMessagePostingNeeded();
    }
}
