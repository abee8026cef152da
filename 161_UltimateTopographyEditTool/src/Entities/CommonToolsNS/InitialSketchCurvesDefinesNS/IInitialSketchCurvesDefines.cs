/*
 * Get returns a tuple made of a curve list and a list of curve lists, for one element id in a
 * document.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS
{
    internal interface IInitialSketchCurvesDefines
    {
        (IList<Curve> ,IList <IList<Curve> > ) Get( Document doc , ElementId elemId );
    }
}
