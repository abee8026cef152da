/*
 * Lets the user pick a point on a curve held in a DirectShape and splits that curve at the point.
 * Consume clears the incoming list, asks for a pick, splits, and then puts the curve-type selector
 * into Modify mode. SplitCurve projects the picked point onto the curve and bounds two clones on
 * either side of the projected parameter, wrapping parameters by the period when the curve counts
 * as closed. An unbound curve becomes one bound full-period curve instead, and a pick at an end or
 * any failure returns the original curve with null. ReplaceCurves then, in one transaction,
 * updates the picked shape with the first piece, creates an element for the second, raises change
 * notifications and completes the tool.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveSplitTool : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveSplitTool(UIApplication uiApplication)
    {
        // Services come from ServiceLocator; the document and selection are taken from the active
        // UI document, which must exist when the tool is created.
        this.curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this.selectionFilterFactory = ServiceLocator.Get<SelectionFilterFactory>();
        this.selection = uiApplication.ActiveUIDocument.Selection;
        this.document = uiApplication.ActiveUIDocument.Document;
        this.toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        this.directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this.localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this.changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.translator = ServiceLocator.Get<IMultiLangTranslator>();
    }

	public void Consume(global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Reference> data)
	{
		// Whatever references the caller passed in are discarded, and none are added back.
		data.Clear();
		global::Autodesk.Revit.DB.Reference reference = this.PickReference();
		// A null reference means the pick was cancelled or failed; nothing is split and the mode
		// is not set to Modify.
		if (reference == null)
		{
			return;
		}
		this.SplitAtReference(reference);
		this.curveTypeSelector.Apply(ModifyMode.Modify);
	}

	private void SplitAtReference(global::Autodesk.Revit.DB.Reference selectedRef)
	{
		global::Autodesk.Revit.DB.XYZ globalPoint = selectedRef.GlobalPoint;
		global::Autodesk.Revit.DB.Curve curve = this.GetCurve(selectedRef);
		// If no curve is found for the reference, the document is left unchanged.
		if (curve == null)
		{
			return;
		}
		global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve> valueTuple = this.SplitCurve(curve, globalPoint);
		global::Autodesk.Revit.DB.Curve item = valueTuple.Item1;
		global::Autodesk.Revit.DB.Curve item2 = valueTuple.Item2;
		this.ReplaceCurves(selectedRef, item, item2);
	}

	private void ReplaceCurves(global::Autodesk.Revit.DB.Reference selectedRef, global::Autodesk.Revit.DB.Curve newCurve_1, global::Autodesk.Revit.DB.Curve newCurve_2)
	{
		global::Autodesk.Revit.DB.Transaction transaction = new global::Autodesk.Revit.DB.Transaction(this.document);
		try
		{
			transaction.Start(StringCache.cwc(1629212847));
			global::System.Collections.Generic.List<global::CurveDrawerNS.Entities.SelectionProviderNS.CurvesChangedArgs> curvesChangedArgsList = new global::System.Collections.Generic.List<global::CurveDrawerNS.Entities.SelectionProviderNS.CurvesChangedArgs>
			{
				// The arguments capture the element and its old curve before UpdateShape runs, so
				// the notification pairs the previous curve with its replacement.
				new global::CurveDrawerNS.Entities.SelectionProviderNS.CurvesChangedArgs(this.directShapeManager.FindElement(selectedRef), this.directShapeManager.FindCurve(selectedRef), newCurve_1)
			};
			this.directShapeManager.UpdateShape(this.document.GetElement(selectedRef) as global::Autodesk.Revit.DB.DirectShape, newCurve_1);
			global::CurveDrawerNS.Entities.CurveElementManagerNS.EnvCurveElement envCurveElement = this.directShapeManager.CreateElement(newCurve_2);
			// Listeners hear about the newly created element first and then about the changed one,
			// both before the commit.
			this.changeNotifier.RaiseCurvesChanged(new global::System.Collections.Generic.List<global::CurveDrawerNS.Entities.CurveElementManagerNS.EnvCurveElement> { envCurveElement });
			this.changeNotifier.RaiseCurvesChanged(curvesChangedArgsList);
			// An exception before this point skips both Commit and Complete, though the
			// transaction is still disposed.
			transaction.Commit();
		}
		finally
		{
			((global::System.IDisposable)transaction)?.Dispose();
		}
		this.toolConfigurator.Complete();
	}

	private global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve> SplitCurve(global::Autodesk.Revit.DB.Curve curve, global::Autodesk.Revit.DB.XYZ splitPoint)
	{
		global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve> result;
		try
		{
			// For closed arcs and ellipses this parameter comes from an unbound copy, so it may
			// lie outside the curve's own bounds; the wrapping below corrects for that.
			global::Autodesk.Revit.DB.IntersectionResult intersectionResult = this.ProjectPoint(curve, splitPoint);
			double parameter = intersectionResult.Parameter;
			Func<global::Autodesk.Revit.DB.XYZ, bool> isEndPoint;
			global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve> valueTuple;
			if (!curve.IsBound)
			{
				result = this.MakeFullPeriod(curve, intersectionResult.Parameter);
			}
			else
			{
				isEndPoint = new Func<global::Autodesk.Revit.DB.XYZ, bool>(new IntersectionPointHolder
				{
					Point = intersectionResult.XYZPoint
				}.IsAtPoint);
				global::Autodesk.Revit.DB.XYZ[] array = new global::Autodesk.Revit.DB.XYZ[]
				{
					curve.GetEndPoint(0),
					curve.GetEndPoint(1)
				};
				// A pick at either end leaves nothing to split, so the original curve is returned
				// with no second piece.
				if (array.Any(isEndPoint))
				{
					result = new global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve>(curve, null);
				}
				else
				{
					double num = parameter;
					global::Autodesk.Revit.DB.Curve curve3 = curve.Clone();
					double endParameter = curve3.GetEndParameter(0);
					double num2;
					if (CurveExtensions.IsClosedCurve(curve))
					{
						// For example, on a closed curve bounded from 5 to 5+2π ≈ 11.283 and
						// picked at parameter 1, the first piece is bound from 5 to 7.283 and the
						// second from 1 to 5. Together they span one full period.
						num2 = this.AdjustParameter(endParameter, num, curve3.Period);
					}
					else
					{
						num2 = num;
					}
					curve3.MakeBound(endParameter, num2);
					global::Autodesk.Revit.DB.Curve curve4 = curve.Clone();
					double f;
					if (CurveExtensions.IsClosedCurve(curve))
					{
						f = this.AdjustParameter(num, curve4.GetEndParameter(1), curve4.Period);
					}
					else
					{
						f = curve4.GetEndParameter(1);
					}
					curve4.MakeBound(num, f);
					// Both pieces pass through ReorientArc; non-arc pieces come back unchanged.
					valueTuple = new global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve>(this.ReorientArc(curve3), this.ReorientArc(curve4));
					result = valueTuple;
				}
			}
		}
		catch
		{
			// Any exception during the split returns the original curve with no second piece.
			result = new global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve>(curve, null);
		}
		return result;
	}

	/// <summary>
	/// Rebuilds a bound, non-closed arc with the same center, radius and points, but with its
	/// x-axis through the arc's midpoint and its parameter range centred on zero. For example,
	/// parameters 1 to 2 become −0.5 to 0.5. The y-axis is the normal crossed with the new x-axis,
	/// which keeps the sweep direction. Non-arcs and closed or unbound arcs are returned as given.
	/// </summary>
	private global::Autodesk.Revit.DB.Curve ReorientArc(global::Autodesk.Revit.DB.Curve curve)
	{
		global::Autodesk.Revit.DB.Arc arc = curve as global::Autodesk.Revit.DB.Arc;
		global::Autodesk.Revit.DB.Curve result;
		if (arc == null)
		{
			result = curve;
		}
		else if (CurveExtensions.IsClosedCurve(arc) || !arc.IsBound)
		{
			result = arc;
		}
		else
		{
			double endParameter = arc.GetEndParameter(0);
			double endParameter2 = arc.GetEndParameter(1);
			double num = 0.5 * (endParameter + endParameter2);
			global::Autodesk.Revit.DB.XYZ xyz = arc.Evaluate(num, false);
			double f = endParameter - num;
			double f2 = endParameter2 - num;
			global::Autodesk.Revit.DB.XYZ center = arc.Center;
			global::Autodesk.Revit.DB.XYZ xyz2 = (xyz - center).Normalize();
			global::Autodesk.Revit.DB.XYZ normal = arc.Normal;
			global::Autodesk.Revit.DB.XYZ normal2 = normal.CrossProduct(xyz2).Normalize();
			result = global::Autodesk.Revit.DB.Arc.Create(center, arc.Radius, f, f2, xyz2, normal2);
		}
		return result;
	}

	/// <summary>
	/// Returns an end parameter that lies within one period above the start: in (start,
	/// start+period] when end is below start, otherwise in [start, start+period).
	/// </summary>
	private double AdjustParameter(double startParameter, double endParameter, double period)
	{
		double result;
		if (endParameter < startParameter)
		{
			result = this.WrapAbove(startParameter, endParameter, period);
		}
		else
		{
			result = this.WrapBelow(startParameter + period, endParameter, period);
		}
		return result;
	}

	private double WrapBelow(double startParameter, double finalParamter, double period)
	{
		// Subtracts whole periods until the value drops below the given bound.
		double num;
		for (;;)
		{
			bool flag = finalParamter < startParameter;
			if (flag)
			{
				num = finalParamter;
				break;
			}
			finalParamter -= period;
		}
		return num;
	}

	private double WrapAbove(double startParameter, double finalParameter, double period)
	{
		double num;
		// Adds whole periods until the value rises above the given bound.
		for (;;)
		{
			bool flag = finalParameter > startParameter;
			if (flag)
			{
				num = finalParameter;
				break;
			}
			finalParameter += period;
		}
		return num;
	}

	private global::Autodesk.Revit.DB.IntersectionResult ProjectPoint(global::Autodesk.Revit.DB.Curve curve, global::Autodesk.Revit.DB.XYZ splitPoint)
	{
		global::Autodesk.Revit.DB.Curve curve2 = null;
		// Closed arcs and ellipses are projected onto an unbound clone, so the point is matched
		// against the full circle or ellipse rather than the bounded range.
		if ((curve is global::Autodesk.Revit.DB.Arc || curve is global::Autodesk.Revit.DB.Ellipse) && CurveExtensions.IsClosedCurve(curve))
		{
			curve2 = curve.Clone();
			curve2.MakeUnbound();
		}
		else
		{
			curve2 = curve;
		}
		return curve2.Project(splitPoint);
	}

	private global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve> MakeFullPeriod(global::Autodesk.Revit.DB.Curve curve, double startParameter)
	{
		global::Autodesk.Revit.DB.Curve curve2 = curve.Clone();
		// 2π is one full turn. A positive start is shifted down by it, so for start 1 the bounds
		// are −5.283 to 1; a start of zero or below gives start to start+2π.
		bool flag = startParameter > 0.0;
		if (flag)
		{
			startParameter -= 6.2831853071795862;
		}
		curve2.MakeBound(startParameter, startParameter + 6.2831853071795862);
		return new global::System.ValueTuple<global::Autodesk.Revit.DB.Curve, global::Autodesk.Revit.DB.Curve>(curve2, null);
	}

	private global::Autodesk.Revit.DB.Curve GetCurve(global::Autodesk.Revit.DB.Reference selectedRef)
	{
		return this.directShapeManager.FindCurve(selectedRef);
	}

	private global::Autodesk.Revit.DB.Reference PickReference()
	{
		global::Autodesk.Revit.DB.Reference result;
		try
		{
			// Localized strings are reset before the prompt is built, and the finally block clears
			// them whether or not the pick succeeds.
			this.localizedStrings.Reset();
			string prompt = this.translator.Translate2(global::CurveDrawerNS.Entities.MultilangManagerNS.MultiLangKey.MsgSelectElementToSplit);
			result = this.selection.PickObject(global::Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, this.selectionFilterFactory.CreateReferenceFilter(), prompt);
		}
		catch
		{
			// On cancel or any pick failure while the selector is in Modify mode with the Split
			// type, the selector is returned to CurveSelection mode and null is returned.
			bool flag = this.curveTypeSelector.GetModifyMode().Equals(ModifyMode.Modify) && this.curveTypeSelector.GetModifyType().Equals(global::CurveDrawerNS.Misc.ModifyType.Split);
			if (flag)
			{
				this.curveTypeSelector.Apply(ModifyMode.CurveSelection);
			}
			result = null;
		}
		finally
		{
			this.localizedStrings.Clear();
		}
		return result;
	}

	private readonly ICurveTypeSelector curveTypeSelector;

	private readonly SelectionFilterFactory selectionFilterFactory;

	private readonly global::Autodesk.Revit.UI.Selection.Selection selection;

	private readonly global::Autodesk.Revit.DB.Document document;

	private readonly IToolConfigurator toolConfigurator;

	private readonly IDirectShapeManager directShapeManager;

	private readonly ILocalizedStrings localizedStrings;

	private readonly ChangeNotifier changeNotifier;

	private readonly IMultiLangTranslator translator;

	private sealed partial class IntersectionPointHolder
	{
		public global::Autodesk.Revit.DB.XYZ Point;

		public bool IsAtPoint(global::Autodesk.Revit.DB.XYZ other)
		{
			// Uses Revit's IsAlmostEqualTo default tolerance, so a pick very close to an end still
			// counts as that end.
			return other.IsAlmostEqualTo(this.Point);
		}
	}
}
