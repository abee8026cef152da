using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// SetStyle and SetStyleVisibility change how the Apply members draw. The meaning of the bool in
/// ApplyStyleToCurves is set by the implementation.
/// </summary>
internal interface IInnerLineStyler
{
    void ApplyStyleToCurves(IList<Curve> curves, bool flag);

    void ApplyStyle(IList<Curve> curves);

    void ApplyStyleToDocument(Document doc);

    void ApplyStyleToElement(ElementId id);

    void SetStyleVisibility(bool visible);

    void SetStyle(InnerLineStyle style);
}
