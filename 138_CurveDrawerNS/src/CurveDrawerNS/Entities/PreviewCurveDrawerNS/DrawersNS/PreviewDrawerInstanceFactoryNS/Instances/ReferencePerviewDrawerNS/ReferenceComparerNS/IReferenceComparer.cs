/*
 * Contract for comparing two Revit Reference objects, with SetDocument supplying the Document the
 * comparison can work against.
 */
using Autodesk.Revit.DB;


namespace CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS;
public interface IReferenceComparer
{
    bool Compare(Reference reference1, Reference reference2);
    void SetDocument(Document document);
}
