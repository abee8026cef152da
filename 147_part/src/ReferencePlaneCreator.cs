/*
 * Replaces the active view's sketch plane with a horizontal plane through a picked point. It first
 * records whether the view shows the work plane grid. In a first transaction it sets a temporary
 * plane through the origin and, in a 3D view, saves the current orientation and turns the camera
 * to look straight down. A second transaction creates the horizontal plane, shows it and restores
 * the saved orientation. The transactions must run in this order because the second one reads the
 * orientation stored by the first.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using SnapSketchPlan.Entities.MultilangManagerNS;
using SnapSketchPlan.Entities.ReferencePlaneCreatorNS;
using SnapSketchPlan.IoC;

/// <summary>
/// Создает в проекте плоскость по заданным параметрам и сохраняет ее для использования в других функциях
/// </summary>
internal sealed class ReferencePlaneCreator : IReferencePlaneCreator
{
    private readonly ILocalizationService _multiLangManager;
    private ViewOrientation3D _oldViewOrientation;

    public ReferencePlaneCreator(ILocalizationService multiLangManager)
    {
        _multiLangManager = multiLangManager;
    }

    /// <summary>
    /// Создает плоскость по заданным параметрам и сохраняет ее для использования в других функциях
    /// </summary>
    public void CreateAndSet(XYZ outPoint, View startView)
    {

        // The grid visibility is recorded before either transaction changes the view's work plane.
        SnapSketchPlan.Common.CurrentState.IsWorkPlaneVisible = GetVisibilityWorkPlane(startView);

        Set90DegOrientation(startView);

        SetPlainToView(outPoint, startView);
    }

    private void SetPlainToView(XYZ outPoint, View view)
    {
        using var tr = new Transaction(view.Document);

        tr.Start(_multiLangManager.Translate2(MultiLangKey.TransactCreateSketchPlaneText));

        XYZ viewDirection = GetUpViewDirection(view);

        Plane? plane = GetPlane(outPoint, viewDirection);

        SketchPlane? sketchPlane = GetSketchPlane(view.Document, plane);
        view.SketchPlane = sketchPlane;

        view.ShowActiveWorkPlane();

        SetOrientation(view);

        tr.Commit();
    }

    private void SetOrientation(View view)
    {
        // Non-3D views never had their orientation saved, so they are left unchanged.
        if (view is not View3D v3D)
            return;

        v3D.SetOrientation(_oldViewOrientation);
    }

    /// <summary>
    /// Выставляет плоскость 90 гр. для выбора точки через панель 
    /// </summary>
    private void Set90DegOrientation(View view)
    {

        using var tr = new Transaction(view.Document);
        tr.Start(_multiLangManager.Translate2(MultiLangKey.TransactCreateVerticalSketchPlaneText));

        Plane? plane = GetForce90DegPlane(view);

        SketchPlane? sketchPlane = SketchPlane.Create(view.Document, plane);
        view.SketchPlane = sketchPlane;

        Force90DegPlane(view);
        tr.Commit();

    }

    private void Force90DegPlane(View view)
    {
        if (view is not View3D v3D)
            return;

        _oldViewOrientation = v3D.GetOrientation();
        // Keeps the eye position but sets the up direction to +Y and the forward direction to -Z,
        // which gives a top-down view.
        v3D.SetOrientation(new ViewOrientation3D(_oldViewOrientation.EyePosition,XYZ.BasisY, XYZ.BasisZ.Negate()));
    }

    private Plane GetForce90DegPlane(View view)
    {
        return Plane.CreateByNormalAndOrigin(GetViewDirectionFor90Deg(view),XYZ.Zero );
    }

    /// <summary>
    /// 3D views use an axis chosen from the view direction, plan views use a fixed direction just
    /// below +X, and any other view uses its own view direction.
    /// </summary>
    private XYZ GetViewDirectionFor90Deg(View view)
    {
        if (view is View3D)
        {
            return GetPerpendicularAxis(view);
        }

        if (view is ViewPlan)
        {
            // cos(-0.1) is about 0.995 and sin(-0.1) is about -0.0998, so this normal tilts
            // slightly from +X towards -Z.
            return new XYZ(Math.Cos(-0.1), 0, Math.Sin(-0.1)).Normalize();
        }

        return view.ViewDirection.Normalize();
    }

    private XYZ GetPerpendicularAxis(View view)
    {
        XYZ viewDirection = view.ViewDirection.Normalize();

        // A view looking along +X or -X gets the Y axis; every other direction gets the X axis.
        if (viewDirection.Equals(XYZ.BasisX) || viewDirection.Equals(XYZ.BasisX.Negate()))
            return XYZ.BasisY;

        return XYZ.BasisX;
    }

    private bool GetVisibilityWorkPlane(View view)
    {
        // True when the view holds any element in the sketch grid category.
        bool isVisibilityWorkPlane = new FilteredElementCollector(view.Document, view.Id).OfCategory(BuiltInCategory.OST_IOSSketchGrid).Any();

        return isVisibilityWorkPlane;
    }

    private SketchPlane GetSketchPlane(Document doc, Plane? plane)
    {
        return SketchPlane.Create(doc, plane);
    }

    private Plane GetPlane(XYZ origin, XYZ normal)
    {
        return Plane.CreateByNormalAndOrigin(normal, origin);
    }


    /// <summary>
    /// The view argument is not used; the final plane always has a vertical normal, so it lies
    /// horizontal at the point's height.
    /// </summary>
    private XYZ GetUpViewDirection(View view)
    {
        return XYZ.BasisZ;
    }
}
