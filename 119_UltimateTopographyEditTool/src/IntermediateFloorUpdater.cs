/*
 * Listens for newly added Toposolid elements and keeps the id of the first one added in the latest
 * run, which callers read through GetAddedElementId. Enabling the updater clears the kept id.
 * After SetEnabled(true), the id stays invalid until an enabled, unsuppressed Execute records a
 * new addition.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class IntermediateFloorUpdater : TopographyUpdater
{
    #region Fields

    private ElementId _generatedFloor;

    #endregion

    #region Methods

    public IntermediateFloorUpdater(UIControlledApplication a) : base(a)
    {
        // Sets the inherited filter and change type to Toposolid elements and element addition.
        elementFilter = new ElementClassFilter(typeof(Toposolid));
        changeType = Element.GetChangeTypeElementAddition();
    }

    protected override Guid GetId() => new Guid("7DB7F073-43C5-4FAE-9F91-014504EC36A4");
    public override FeatureType GetFeatureType() => FeatureType.Topography;

    public override global::Controls.UpdaterKind Type => global::Controls.UpdaterKind.SketchIntermediateFloorCreationUpdater;

    public override void Execute(UpdaterData data)
    {
        if (IsSuppressed())
        {
            return;
        }

        if (!IsEnabled())
        {
            return;
        }

        // Each run overwrites the previous id, and a run with no additions stores
        // InvalidElementId.
        _generatedFloor = data.GetAddedElementIds().FirstOrDefault() ?? ElementId.InvalidElementId;
    }

    public override ChangePriority GetChangePriority() => ChangePriority.Massing;

    public override string GetAdditionalInformation() => "Hijacked the floor component from the sketch floor command to see if the element id could be resolved via this method.";

    public ElementId GetAddedElementId() => _generatedFloor;

    public override void SetEnabled(bool a)
    {
        base.SetEnabled(a);
        if (a)
        {
            _generatedFloor = ElementId.InvalidElementId;
        }
    }

    #endregion
}
