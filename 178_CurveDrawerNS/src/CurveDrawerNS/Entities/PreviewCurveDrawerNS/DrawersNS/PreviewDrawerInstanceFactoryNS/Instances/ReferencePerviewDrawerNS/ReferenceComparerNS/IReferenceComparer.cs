/*
 * Decides whether two References match; Compare takes no Document, so SetDocument supplies it
 * beforehand.
 */
using Autodesk.Revit.DB;

namespace CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS
{
    public interface IReferenceComparer
    {
        bool Compare(Reference reference1, Reference reference2);
        void SetDocument(Document document);
    }
}
