/*
 * Builds Revit DirectShape elements from geometry and draws their curves as a preview first. The
 * document-taking BuildShape previews the curves and has the geometry assigner create the shape.
 * It then looks up the resulting element, and only if that element is still a valid object does it
 * switch an option on the shape and attach an entity through the filter factory; otherwise it
 * returns null. The list-taking BuildShape instead splits unbound curves first and assigns the
 * result to an existing DirectShape.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveDirectShapeBuilder : IGeometryShapeBuilder
{
	public CurveDirectShapeBuilder(IGeometryAssigner geometryAssigner, ElementFilterFactory elementFilterFactory, ILineDrawer lineDrawer)
	{
		this.geometryAssigner = geometryAssigner;
		this.elementFilterFactory = elementFilterFactory;
		this.lineDrawer = lineDrawer;
	}

	public global::Autodesk.Revit.DB.Element BuildShape(global::Autodesk.Revit.DB.Document document, global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.GeometryObject> geometry)
	{
		// Only Curve items are drawn in the preview; any other geometry objects still go to the
		// assigner unchanged.
		this.DrawPreview(geometry.OfType<global::Autodesk.Revit.DB.Curve>().ToList());
		global::Autodesk.Revit.DB.ElementId elementId = this.geometryAssigner.BuildShape(geometry);
		global::Autodesk.Revit.DB.Element element = document.GetElement(elementId);
		global::Autodesk.Revit.DB.Element result;
		// A missing or no longer valid element yields null, and no options or entity are applied
		// to it.
		if (!this.IsValidElement(element))
		{
			result = null;
		}
		else
		{
			this.ApplyOptions(element as global::Autodesk.Revit.DB.DirectShape, true);
			this.elementFilterFactory.AttachEntity(element);
			result = element;
		}
		return result;
	}

	private void ApplyOptions(global::Autodesk.Revit.DB.DirectShape directShape, bool enabled)
	{
		// The application version string is parsed as an integer; versions below 2021 leave the
		// shape's options untouched.
		if (int.Parse(directShape.Document.Application.VersionNumber) < 2021)
		{
			return;
		}
		global::Autodesk.Revit.DB.DirectShapeOptions options = directShape.GetOptions();
		if (options == null)
		{
			return;
		}
		// The property is looked up as a non-public instance member by a cached name. If it is not
		// found, the options are written back unchanged, and any exception from setting or writing
		// them is swallowed so the shape is kept as built.
		global::System.Reflection.PropertyInfo property = typeof(global::Autodesk.Revit.DB.DirectShapeOptions).GetProperty(StringCache.cwc(1629213663), global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic);
		try
		{
			if (property != null)
			{
				// The flag is stored as an integer, 1 for true and 0 for false.
				property.SetValue(options, global::System.Convert.ToInt32(enabled));
			}
			if (directShape != null)
			{
				directShape.SetOptions(options);
			}
		}
		catch (global::System.Exception)
		{
		}
	}

	public void BuildShape(global::Autodesk.Revit.DB.DirectShape directShape, global::System.Collections.Generic.List<global::Autodesk.Revit.DB.GeometryObject> geometry)
	{
		// Unbound curves are split before the preview, so the preview shows the same pieces that
		// are assigned to the shape.
		global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.GeometryObject> preparedGeometry = this.geometryAssigner.SplitUnboundCurves(geometry);
		this.DrawPreview(preparedGeometry.OfType<global::Autodesk.Revit.DB.Curve>().ToList());
		this.geometryAssigner.AssignGeometry(directShape, preparedGeometry);
	}

	private void DrawPreview(global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Curve> curves)
	{
		this.lineDrawer.Draw(curves, global::CurveDrawerNS.Misc.LineStyle.Preview);
	}

	private bool IsValidElement(global::Autodesk.Revit.DB.Element element)
	{
		// Returns false both for a null element and for one Revit no longer treats as a valid
		// object.
		return element?.IsValidObject ?? false;
	}

	private readonly IGeometryAssigner geometryAssigner;

	private readonly ElementFilterFactory elementFilterFactory;

	private readonly ILineDrawer lineDrawer;
}
