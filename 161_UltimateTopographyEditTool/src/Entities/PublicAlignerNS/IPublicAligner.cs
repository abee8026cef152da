using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

namespace UltimateTopographyEditTool.Entities.PublicAlignerNS
{
    /// <summary>
    /// Aligns the shapes of the given elements (toposolids, floors) to the reference meshes; other
    /// tools reach it through PublicAlignerProvider.
    /// </summary>
    internal interface IPublicAligner
    {
        void Align(UIApplication uiApp, IList<ElementId> ids, IList<Mesh> meshes, AlignSettings alignSettings);
    }
}
