/*
 * Declares sub-area extraction that receives both a Face and its transformed counterpart, together
 * with the Transform and the Document, and returns ISubArea items.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS
{
    interface IFaceSubAreaAnalyser
    {
        IList<ISubArea> GetSubAreas(Document doc, Face face, Transform transform, Face transformedFace);
    }
}
