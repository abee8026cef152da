/*
 * Public contract whose Post takes a Document and the failing XYZ points and returns a bool.
 * Initialise takes no arguments.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS
{
    public interface IPointsOutsideTheBoundaryMessage
    {
        void Initialise();
        bool Post(Document doc, IList<XYZ> failingPoints);
    }
}
