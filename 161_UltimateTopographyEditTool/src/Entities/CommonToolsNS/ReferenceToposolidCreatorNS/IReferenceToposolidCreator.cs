/*
 * Builds Toposolid elements from an existing toposolid, points, curve loops, loops with points, a
 * type id or topography points. Adjust takes a reference toposolid and a toposolid to adjust. Init
 * takes the UIApplication. Only CreateFromPoints, CreateFromLoops, CreateFromLoopsAndPoints and
 * SmartCreate take a Document parameter.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS
{
    internal interface IReferenceToposolidCreator
    {
        void Init(UIApplication uiApp);
        
        Toposolid CreateFromToposolidWithExtendedPoints(Toposolid toposolid);

        Toposolid CreateFromPoints(Autodesk.Revit.DB.Document doc, IList <XYZ> points);

        Toposolid CreateFromLoops(Document doc, IList <CurveLoop> loops);

        Toposolid CreateFromLoopsAndPoints
            (Autodesk.Revit.DB.Document doc, IList <CurveLoop> loops, IList<XYZ> points);

        void Adjust(Toposolid referenceToposolid, Toposolid toposolidToAdjust);

        Toposolid CreateSimpleToposolid(ElementId typeId);

        Toposolid SmartCreate(Document doc, IList <XYZ> points, IList <CurveLoop> loops);

        Toposolid CreateFromTopography(IList <XYZ> points);
    }
}
