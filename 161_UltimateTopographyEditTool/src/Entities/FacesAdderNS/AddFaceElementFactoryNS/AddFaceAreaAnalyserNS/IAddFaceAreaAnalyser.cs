/*
 * Declares one analysis step that takes the main Document, an Element and a Transform, and yields
 * a list of AddFaceArea values.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS
{
    interface IAddFaceAreaAnalyser
    {
        IList<AddFaceArea> Analyse(Document mainDocument, Element element, Transform transform);
    }
}
