using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using g3;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;

/// <summary>
/// Holds an alignment and whether it is the main axis, false by default.
/// </summary>
internal sealed class AlignmentSectionBuilder
{
    private EnvAlignment alignment;

    private bool isMainAxis = false;

    public AlignmentSectionBuilder(EnvAlignment envAlignment, bool isMainAxis = false)
    {
        alignment = envAlignment;
        this.isMainAxis = isMainAxis;
    }
}
