using Autodesk.Revit.DB;
using AlignmentCreator.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static class GeometryHelpers3
{
    /// <summary>
    /// Returns an instantiated Element. Wraps GeometryElement.CreateElement.
    /// Enables calling a internal revitapi method
    /// </summary>
    /// <param name="document">The Document</param>
    /// <param name="solids">Collection of solids and meshes</param>
    /// <returns>The Element</returns>   
    public static Element CreateElementFromGeometry(Document document, List<GeometryObject> solids)
    {
        // Invoke(null, ...) is valid for static methods
        var api = GetCreateElementMethod();
        // Argument order must match the four-parameter signature picked by GetCreateElementMethod:
        // document, id, geometry list, id.
        var parameters = new object[] { document, ElementId.InvalidElementId, solids, ElementId.InvalidElementId };
        // If no matching method is found, api is null and this call throws.
        var elementId = (ElementId)api.Invoke(null, parameters);
        var element = document.GetElement(elementId);
        return element;
    }
    //This is pretty much a black box
    private static MethodInfo GetCreateElementMethod()
    {
        var api = typeof(GeometryElement);
        var methods = api.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
        // The method is found by name and parameter shape because it is not part of the public API
        // surface.
        var method = methods.FirstOrDefault(a =>
        {
            if (!string.Equals(a.Name, "CreateElement", StringComparison.Ordinal))
                return false;

            var parameters = a.GetParameters();
            if (parameters.Length != 4)
                return false;

            if (parameters[0].ParameterType != typeof(Document))
                return false;

            if (parameters[1].ParameterType != typeof(ElementId))
                return false;

            // Only checks that the third parameter is generic, so any generic collection type in
            // that slot will match.
            if (!parameters[2].ParameterType.IsGenericType)
                return false;

            if (parameters[3].ParameterType != typeof(ElementId))
                return false;

            return true;
        });
        return method;
    }
    // Method to get the sketch plane from the view, creating one if the view has none
    public static Plane EnsureSketchPlane(View view)
    {
        Plane plane = null;
        try
        {
            plane = view.SketchPlane?.GetPlane();

            // A transaction is opened only when the view has no sketch plane, so views that
            // already have one are never changed.
            if (plane == null)
            {
                using (var transaction = new Transaction(view.Document))
                {
                    transaction.Start("Temp Sketch Plane");

                    if (plane == null && view is ViewPlan && view.GenLevel?.IsValidObject == true)
                    {
                        // Plan views with a valid level get a horizontal plane at the level
                        // elevation, e.g. elevation 10 gives origin (0, 0, 10).
                        plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, GeneralExtensions.Flat(XYZ.Zero, view.GenLevel.ProjectElevation));
                    }
                    else
                    {
                        plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero); // Default to an XY plane at Z=0 if no level is available
                    }

                    view.SketchPlane = SketchPlane.Create(view.Document, plane);

                    transaction.Commit();
                }
            }
        }
        catch
        {
            throw;
        }
        return plane;
    }
}
