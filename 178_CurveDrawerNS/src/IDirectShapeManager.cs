/*
 * Keeps curves as DirectShape-backed elements. It creates an EnvCurveElement from a Curve, updates
 * or deletes shapes by ElementId, and finds elements and curves by ElementId or Reference.
 */
using CurveDrawerNS.Entities.CurveElementManagerNS;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal interface IDirectShapeManager
{
    void UpdateShape(Document document);
    void UpdateShape(DirectShape directShape, Curve curve);
    void UpdateShape(IList<ElementId> elementIds);
    void DeleteElements(IList<ElementId> elementIds);
    void UpdateShape(ElementId elementId, Curve curve);

    EnvCurveElement CreateElement(Curve curve);

    IList<Curve> GetAllCurves();

    Curve FindCurve(Reference reference);

    Curve GetCurve(ElementId elementId);

    void DeleteElement(ElementId elementId);

    IList<EnvCurveElement> GetAllElements();

    EnvCurveElement GetElement(ElementId elementId);

    EnvCurveElement FindElement(Reference reference);

    /// <summary>
    /// The reverse of FindCurve: it goes from a curve back to a Reference.
    /// </summary>
    Reference FindReference(Curve candidateCurve);
}
