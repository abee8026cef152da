/*
 * Declares a selection workflow over References. It is initialised with a Document, fed References
 * through Proceed, and queried for highlighted ITopoPoint items. Highlighting can be reapplied or
 * cleared, and ArePointsAny reports a bool.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FacesAdderSelectionProviderNS
{
    interface IFacesAdderSelectionProvider
    {
        void Proceed(Reference reference);
        void Init(Document doc);
        void RehighlightSelected();
        IList<ITopoPoint> GetHighlightedTopoPoints();
        void UnhighlightAll();
        bool ArePointsAny();
    }
}
