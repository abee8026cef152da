/*
 * Subclass of CurveTreeBase holding a reference comparer and a Revit LogicalOrFilter.
 */
using DB = Autodesk.Revit.DB;

using CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS;

internal sealed class ReferenceFilter : CurveTreeBase
{
    private readonly IReferenceComparer referenceComparer;
    private readonly DB.LogicalOrFilter logicalOrFilter;
}
