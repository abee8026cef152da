namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using SoftscapeArea.Entities;
using SysMat = System.Math;
using System;
using System.Collections.Generic;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable AssignNullToNotNullAttribute
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InconsistentNaming
// ReSharper disable UseIndexedProperty
// ReSharper disable AccessToModifiedClosure
// ReSharper disable RedundantAssignment
// ReSharper disable InvertIf
// ReSharper disable UseDeconstruction
// ReSharper disable UnusedMember.Global
sealed partial class ViewState
{
    /// <summary>
    /// Window, candidate vectors, previous orientation, settings and view the state keeps; nothing
    /// is set in the constructor, so each starts null.
    /// </summary>
    private UIView win;

    private IList<XYZ> vecs;

    private ViewOrientation3D prevOri;

    private ViewSettings vData;

    private Autodesk.Revit.DB.View currView;

    public ViewState()
    {
    }
}
