/*
 * Creates a DirectShape element of a given built-in category from one of several geometry inputs
 * (raw geometry objects, points, curves, curve loops or solids), names it, and returns it. Every
 * overload follows the same pattern. If the document already allows changes, the element is built
 * under the caller's open transaction; otherwise the method starts and commits its own transaction
 * around the same steps. Exceptions from building the shape are swallowed. A null result therefore
 * means CreateElement itself failed, while a non-null result may still lack its geometry or name
 * if a later step threw.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class DirectShapeFactory
{
	/// <summary>
	/// The geometry list goes straight to SetShape; if SetShape throws, the element created just
	/// before it is still returned, without that geometry.
	/// </summary>
	public static DirectShape CreateDirectShape(Document doc, IList<GeometryObject> gos, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		// Revit does not let a second Transaction start while one is already open, so when the
		// document is modifiable the caller's transaction is reused instead.
		if (doc.IsModifiable)
		{
			try
			{
				// new ElementId(bic) turns the built-in category into the category id
				// CreateElement expects; the name is set last, so a failure in SetShape leaves the
				// element with its default name.
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				shape.SetShape(gos);
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			// No transaction is open here, so one is created for this call and disposed by the
			// using block after the commit.
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(gos);
					shape.Name = name;
				}
				catch
				{
				}
				// Commit sits after the try/catch, so it runs whether or not creation succeeded.
				transaction.Commit();
			}
		}
		// Null only when CreateElement threw, in either branch.
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, XYZ point, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				// The single point is converted by GeometryExtensions.ToPoint and wrapped in a
				// one-item list, because SetShape takes a list.
				shape.SetShape(new List<GeometryObject> { (GeometryObject)GeometryExtensions.ToPoint(point) });
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(new List<GeometryObject> { (GeometryObject)GeometryExtensions.ToPoint(point) });
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, IList<XYZ> points, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				// Each XYZ is converted on its own, so for three input points the shape holds
				// three point objects, in input order.
				shape.SetShape(Enumerable.ToList(Enumerable.Select(points, (XYZ pt) => (GeometryObject)GeometryExtensions.ToPoint(pt))));
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(Enumerable.ToList(Enumerable.Select(points, (XYZ pt) => (GeometryObject)GeometryExtensions.ToPoint(pt))));
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, Curve curve, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				shape.SetShape(new List<GeometryObject> { curve });
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(new List<GeometryObject> { curve });
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, IList<Curve> curves, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				// The Select only upcasts each Curve, because IList<Curve> is not assignable to
				// the IList<GeometryObject> that SetShape takes.
				shape.SetShape(Enumerable.ToList(Enumerable.Select(curves, (Curve c) => (GeometryObject)c)));
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(Enumerable.ToList(Enumerable.Select(curves, (Curve c) => (GeometryObject)c)));
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, CurveLoop curveLoop, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				// A CurveLoop enumerates its curves; they are copied to a list and upcast, giving
				// one geometry object per curve in loop order.
				IList<Curve> list = Enumerable.ToList(curveLoop);
				shape.SetShape(Enumerable.ToList(Enumerable.Select(list, (Curve c) => (GeometryObject)c)));
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(Enumerable.ToList(Enumerable.Select(Enumerable.ToList(curveLoop), (Curve c) => (GeometryObject)c)));
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, List<CurveLoop> curveLoops, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				// All loops are flattened into one sequence and only bound curves are kept. For
				// example, two loops of four bound lines give eight objects, while any unbound
				// curve is dropped before SetShape sees it.
				shape.SetShape(Enumerable.ToList(Enumerable.Select(Enumerable.Where(Enumerable.SelectMany(curveLoops, (CurveLoop curveLoop) => curveLoop), (Curve c) => c.IsBound), (Curve c) => (GeometryObject)c)));
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(Enumerable.ToList(Enumerable.Select(Enumerable.Where(Enumerable.SelectMany(curveLoops, (CurveLoop curveLoop) => curveLoop), (Curve c) => c.IsBound), (Curve c) => (GeometryObject)c)));
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, Solid solid, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				// The solid is the only geometry item.
				shape.SetShape(new List<GeometryObject> { solid });
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(new List<GeometryObject> { solid });
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}

	public static DirectShape CreateDirectShape(Document doc, IList<Solid> solids, string name, BuiltInCategory bic)
	{
		DirectShape shape = null;
		if (doc.IsModifiable)
		{
			try
			{
				shape = DirectShape.CreateElement(doc, new ElementId(bic));
				// Each solid is upcast so the list matches SetShape's parameter type; for two
				// solids the shape holds two.
				shape.SetShape(Enumerable.ToList(Enumerable.Select(solids, (Solid s) => (GeometryObject)s)));
				shape.Name = name;
			}
			catch
			{
			}
		}
		else
		{
			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start("添加形状");
				try
				{
					shape = DirectShape.CreateElement(doc, new ElementId(bic));
					shape.SetShape(Enumerable.ToList(Enumerable.Select(solids, (Solid s) => (GeometryObject)s)));
					shape.Name = name;
				}
				catch
				{
				}
				transaction.Commit();
			}
		}
		return shape;
	}
}
