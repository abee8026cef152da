using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
using RTree;
using Document = Autodesk.Revit.DB.Document;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on TopographyEditCommand, its implementation.
/// </summary>
internal interface IAddinRegistrar
{
    void Activate(UIApplication uiApplication);
    bool IsActive();
}
