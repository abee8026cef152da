/*
 * Registers as a Revit updater on Toposolid elements for any change type. When it runs, it records
 * the ids of the modified elements so that GetElementIds can hand them out. Execute records
 * nothing in workshared documents or while the updater is disabled, which leaves the previous list
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ShaftAffectedElementsUpdater : TopographyUpdater, IElementIdProvider3
{
    private IList<ElementId> _modifiedElementIds;

    public ShaftAffectedElementsUpdater(UIControlledApplication app)
        : base(app)
    {
        elementFilter = new ElementClassFilter(typeof(Toposolid));
        changeType = Element.GetChangeTypeAny();
        _modifiedElementIds = new List<ElementId>();
    }

    protected override Guid UpdaterGuid
    {
        get => new Guid(StringResolver.Lookup2(-1193637148));
    }

    public override FeatureType Feature
    {
        get => FeatureType.Toposolid;
    }

    public override global::Controls.UpdaterKind Type
    {
        get => global::Controls.UpdaterKind.ShaftAffectedElements;
    }

    public override void Execute(UpdaterData data)
    {
        if (IsWorkShared())
        {
            return;
        }

        if (!IsEnabled())
        {
            return;
        }

        // Each recorded run replaces the list, so only the latest run's ids are kept.
        _modifiedElementIds = data.GetModifiedElementIds().ToList();
    }

    public override ChangePriority GetChangePriority()
    {
        return (ChangePriority)3;
    }

    public override string GetAdditionalInformation()
    {
        return "Topo dependant elements";
    }

    public IList<ElementId> GetElementIds()
    {
        // Returns the stored list itself, which starts empty before any run.
        return _modifiedElementIds;
    }
}
