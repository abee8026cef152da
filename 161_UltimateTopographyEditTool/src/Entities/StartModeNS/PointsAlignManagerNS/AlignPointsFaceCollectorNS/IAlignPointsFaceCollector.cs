/*
 * Declares face collection in which the Document arrives through Init and GetFaces receives only a
 * Reference.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.AlignPointsFaceCollectorNS
{
    interface IAlignPointsFaceCollector
    {
        void Init(Document doc);
        IList<Face> GetFaces(Reference reference);
    }
}
