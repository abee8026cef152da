/*
 * Analyse ignores the document, element and transform it is given and returns a new empty list on
 * every call, so no add-face areas are produced.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.DefaultAddFaceAreaAnalyserNS;

internal sealed class DefaultAddFaceAreaAnalyser : IDefaultAddFaceAreaAnalyser
{
    public IList<AddFaceArea> Analyse(Document mainDocument, Element element, Transform transform)
    {
        return new List<AddFaceArea>();
    }
}
