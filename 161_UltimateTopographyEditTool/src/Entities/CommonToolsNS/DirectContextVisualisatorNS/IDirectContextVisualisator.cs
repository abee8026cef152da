/*
 * Has Start, which takes a UIDocument, a parameterless Stop, and RecalculateOutline, which takes a
 * list of XYZ points.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DirectContextVisualisatorNS
{
    internal interface IDirectContextVisualisator
    {
        void Start ( UIDocument document);
        void Stop ();
        void RecalculateOutline ( IList<XYZ> points );
    }
}
