using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Controls;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Stands in for an element wrapper when there is no element: its kind is Invalid, its id is
/// InvalidElementId and its document is null.
/// </summary>
internal sealed class NullElementHolder : ITopoElementWrapper
{
    readonly ElementId id;
    Action<PointRole, IList<VisualisationData>> visualisationHandler;

    public NullElementHolder() : base()
    {
    }

    public TopoKind Type
    {
        // Always returns Invalid, and the setter ignores any assigned value.
        get
        {
            return TopoKind.Invalid;
        }
        set
        {
        }
    }

    public ElementId Id
        => ElementId.InvalidElementId;

    /// <summary>
    /// Callers must check for null before using the document.
    /// </summary>
    public Document Document
        => null;
}
