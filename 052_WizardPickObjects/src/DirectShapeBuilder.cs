/*
 * Copies an element's geometry, moved by a given transform, into a new DirectShape of the same
 * category, inside a transaction. Geometry is read for the active graphical view, instances are
 * flattened to their instance geometry, each piece is transformed, and solids without faces are
 * dropped. If nothing remains or any exception is thrown, the transaction is rolled back and null
 * is returned; otherwise the named shape is returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using WizardPickObjects.MultiPickObject;

internal static partial class DirectShapeBuilder
{
	public static DirectShape CreateTransformedShape(Document document, Autodesk.Revit.DB.Element element, Transform transform, bool flag)
	{
		DirectShapeBuilder.ShapeHolder holder = new DirectShapeBuilder.ShapeHolder();
		DirectShape result;
		// The caller's Transform object itself is changed here, so its origin stays raised by
		// 0.001 in Z after the call.
		transform.Origin += new XYZ(0.0, 0.0, 0.001);
		holder.Shape = null;
		RevitTransaction transaction = new RevitTransaction(document, ResourceStrings.GetString(1868168474), flag);
		// A transaction is started only when the wrapper is not in transaction mode or the
		// document cannot yet be modified; the commit at the end checks HasStarted for the same
		// reason.
		if (!transaction.IsTransactionMode() || !document.IsModifiable)
		{
			transaction.Start();
		}
		try
		{
			holder.Shape = DirectShape.CreateElement(document, element.Category.Id);
			if (holder.Shape != null && holder.Shape.Category?.BuiltInCategory.ToString().Equals(ResourceStrings.GetString(1868168509)) == true)
			{
				RevitExtensions.SetOptionsFlag(holder.Shape, true);
			}
			List<GeometryObject> list = new List<GeometryObject>();
			GeometryElement geometry = element.get_Geometry(new Options
			{
				View = new UIDocument(document).ActiveGraphicalView
			});
			foreach (GeometryObject geometryObject in geometry)
			{
				if (geometryObject is GeometryInstance geometryInstance)
				{
					foreach (GeometryObject geometryObject2 in geometryInstance.GetInstanceGeometry())
					{
						GeometryObject geometryObject3;
						if ((geometryObject3 = geometryObject2) != null)
						{
							GeometryObject item = geometryObject3;
							list.Add(item);
						}
					}
				}
				else
				{
					GeometryObject geometryObject4;
					if ((geometryObject4 = geometryObject) != null)
					{
						GeometryObject item = geometryObject4;
						list.Add(item);
					}
				}
			}
			List<GeometryObject> list2 = new List<GeometryObject>();
			foreach (GeometryObject geometryObject5 in list)
			{
				// Only solids, meshes, curves and polylines produce a new object here, so only
				// those kinds reach the shape.
				GeometryObject geometryObject6 = null;
				if (geometryObject5 is Solid solid)
				{
					geometryObject6 = SolidUtils.CreateTransformed(solid, transform);
				}
				else if (geometryObject5 is Autodesk.Revit.DB.Mesh mesh)
				{
					geometryObject6 = mesh.get_Transformed(transform);
				}
				else if (geometryObject5 is Autodesk.Revit.DB.Curve curve)
				{
					geometryObject6 = curve.CreateTransformed(transform);
				}
				else if (geometryObject5 is Autodesk.Revit.DB.PolyLine polyLine)
				{
					geometryObject6 = polyLine.GetTransformed(transform);
				}
				else
				{
					RevitExtensions.TransformGeometry(geometryObject5, transform);
				}
				if (geometryObject6 != null)
				{
					list2.Add(geometryObject6);
				}
			}
			// For example, a wall yielding one solid with six faces and one with zero faces keeps
			// just the first.
			list = list2.Where(holder.IsValidGeometry).ToList();
			if (CollectionHelper.HasItems(list))
			{
				RevitExtensions.UpdateShape(holder.Shape, list);
				holder.Shape.SetName(WizardPickObjectOptions.DirectShapeName);
			}
			else
			{
				transaction.Rollback();
				result = null;
				return result;
			}
		}
		catch (Exception)
		{
			transaction.Rollback();
			result = null;
			return result;
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
		result = holder.Shape;
		return result;
	}

	private sealed partial class ShapeHolder
	{
		public ShapeHolder()
		{
		}

		public DirectShape Shape;

		/// <summary>
		/// Non-solid geometry always passes; a solid passes only when it has at least one face.
		/// </summary>
		public bool IsValidGeometry(GeometryObject geometry) => !(geometry is Solid solid) || solid.Faces.Size > 0;
	}
}
