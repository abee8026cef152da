/*
 * Builds and places family-based geometry in the active Revit document. BuildOutlineLoop reads the
 * curves nested in a family instance, maps each curve's graphics-style name to a LinePosition, and
 * chains four of them into a rectangle loop. FindOrLoadFamilySymbol looks for a family file in a
 * folder beside the running assembly, trying each Revit version from the current one down to 2020,
 * then loads and activates its symbol. PlaceFamilyInstance finds or loads a symbol from embedded
 * bytes, creates, rotates and sizes an instance for heData, stores it back in heData.arg and
 * deletes the instance it replaces. The loading, activating and placing calls change the document,
 * so Revit requires the caller to hold an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using AfterRevit2020;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UntilRevit2020;

internal static class FamilyInstanceHelpers
{
	/// <summary>
	/// Returns the loop together with every mapped line. The loop is null when no lines were
	/// collected, or when any of the four positions is missing: First then throws and the catch
	/// clears the loop.
	/// </summary>
	public static (CurveLoop CurveLoop, List<(LineLayouts.LinePosition LinePosition, Line Line)> Lines) BuildOutlineLoop(FamilyInstance familyInstance)
	{
		List<(LineLayouts.LinePosition LinePosition, Line Line)> list = new List<(LineLayouts.LinePosition, Line)>();
		// A null or deleted instance skips extraction, leaving the list empty.
		if (((Element)familyInstance)?.IsValidObject ?? false)
		{
			// Curves hidden in the view are still returned because IncludeNonVisibleObjects is
			// set.
			GeometryElement geometry = ((Element)familyInstance).get_Geometry(new Options
			{
				ComputeReferences = true,
				IncludeNonVisibleObjects = true
			});
			foreach (GeometryObject item in geometry)
			{
				if (item is GeometryInstance geometryInstance)
				{
					GeometryElement instanceGeometry = geometryInstance.GetInstanceGeometry();
					// GetInstanceGeometry yields the nested curves already transformed to the
					// instance's placement in the model.
					foreach (Curve item2 in instanceGeometry.Where((GeometryObject p) => p is Curve).Cast<Curve>().ToList())
					{
						GraphicsStyle graphicsStyle = ((Element)familyInstance).Document.GetElement(item2.GraphicsStyleId) as GraphicsStyle;
						// Curves whose style name matches the decoded string are skipped. Every
						// other style name must exactly match a LinePosition member, or Enum.Parse
						// throws out of this method. A curve that is not a Line is stored as null.
						if (!((Element)graphicsStyle).Name.Equals(StringDecoder.aza(117545508)))
						{
							LineLayouts.LinePosition item3 = (LineLayouts.LinePosition)Enum.Parse(typeof(LineLayouts.LinePosition), ((Element)graphicsStyle).Name);
							list.Add((item3, item2 as Line));
						}
					}
				}
			}
		}
		if (CollectionUtil.mc(list))
		{
			CurveLoop curveLoop = new CurveLoop();
			try
			{
				// The order BottomLeft, BottomRight, TopRight, TopLeft walks around the rectangle.
				// Append throws if a curve does not start where the previous one ends.
				curveLoop.Append((Curve)list.First(((LineLayouts.LinePosition LinePosition, Line Line) p) => p.LinePosition == LineLayouts.LinePosition.BottomLeft).Line);
				curveLoop.Append((Curve)list.First(((LineLayouts.LinePosition LinePosition, Line Line) p) => p.LinePosition == LineLayouts.LinePosition.BottomRight).Line);
				curveLoop.Append((Curve)list.First(((LineLayouts.LinePosition LinePosition, Line Line) p) => p.LinePosition == LineLayouts.LinePosition.TopRight).Line);
				curveLoop.Append((Curve)list.First(((LineLayouts.LinePosition LinePosition, Line Line) p) => p.LinePosition == LineLayouts.LinePosition.TopLeft).Line);
			}
			catch
			{
				curveLoop = null;
			}
			return (CurveLoop: curveLoop, Lines: list);
		}
		return (CurveLoop: null, Lines: list);
	}

	/// <summary>
	/// The message argument is both the file-name stem and the symbol name to load. Returns null if
	/// the version is not numeric, no file is found, or loading fails.
	/// </summary>
	public static FamilySymbol FindOrLoadFamilySymbol(Document document, string message)
	{
		string path = StringDecoder.aza(117545498);
		string text = StringDecoder.aza(117545481);
		string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		string text2 = Path.Combine(directoryName, path);
		if (!int.TryParse(document.Application.VersionNumber, out var result))
		{
			return null;
		}
		string text3 = string.Empty;
		// For example, version "2023" tries folder 2023, then 2022, 2021 and 2020, keeping the
		// first path that exists.
		for (int num = result; num >= 2020; num--)
		{
			text3 = Path.Combine(text2, num.ToString());
			text3 = Path.Combine(text3, message + text);
			if (File.Exists(text3))
			{
				break;
			}
		}
		// Covers a failed search, where the last path tried did not exist.
		if (!File.Exists(text3))
		{
			return null;
		}
		if (!document.LoadFamilySymbol(text3, message, new FamilyLoadOptions(), out var symbol) || symbol == null)
		{
			return null;
		}
		if (!symbol.IsActive)
		{
			symbol.Activate();
		}
		document.Regenerate();
		return symbol;
	}

	/// <summary>
	/// The new instance replaces heData.arg, and the earlier instance is deleted only after the new
	/// one is fully set up.
	/// </summary>
	public static void PlaceFamilyInstance(SolidGroupBuilder heData)
	{
		FamilyInstance previousInstance = heData.arg;
		string familyName = StringDecoder.aza(117546641);
		// The first symbol whose family name matches is used.
		FamilySymbol familySymbol = new FilteredElementCollector(RevitSession.ActiveDocument).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(delegate(FamilySymbol p)
		{
			string text = p.Family.Name;
			if (text == null)
			{
				return false;
			}
			return text.Equals(familyName);
		}).FirstOrDefault();
		if (familySymbol == null)
		{
			// The embedded bytes overwrite any file at this temp path. If loading fails, the
			// method returns and heData is left unchanged.
			string text2 = Path.Combine(Path.GetTempPath(), familyName + StringDecoder.aza(117545481));
			File.WriteAllBytes(text2, EmbeddedResources.bwr());
			if (!RevitSession.ActiveDocument.LoadFamilySymbol(text2, familyName, new FamilyLoadOptions(), out familySymbol))
			{
				return;
			}
		}
		if (!familySymbol.IsActive)
		{
			familySymbol.Activate();
			RevitSession.ActiveDocument.Regenerate();
		}
		// The count threshold chooses which of the two creation helpers places the instance. Both
		// get the same point, symbol, level and structural type.
		if (RevitSession.ReentryCount < 2024)
		{
			heData.arg = RevitApiOverrideUntil2020.CreateFamilyInstance(heData.StartPoint, familySymbol, RevitSession.TargetLevel, StructuralType.NonStructural);
		}
		else
		{
			heData.arg = RevitApiOverrideAfter2020.CreateFamilyInstance(heData.StartPoint, familySymbol, RevitSession.TargetLevel, StructuralType.NonStructural);
		}
		// This instance id is also published to RibbonTabWatcher.SelectedElementId further down.
		heData.LevelId = ((Element)heData.arg).Id;
		// Offset of the start point above the level. For example, Z 12.0 at level elevation 10.0
		// gives 2.0, used as the sill height and the lower bound below.
		double num = heData.StartPoint.Z - RevitSession.TargetLevel.ProjectElevation;
		Parameter parameter = ((Element)heData.arg).get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM);
		parameter.Set(num);
		double radian = GeometryUtils.AngleBetween2D(heData.arg.HandOrientation.X, heData.arg.HandOrientation.Y, heData.EndPoint.X, heData.EndPoint.Y);
		// Rotates about a vertical axis through the start point.
		ElementTransformUtils.RotateElement(RevitSession.ActiveDocument, ((Element)heData.arg).Id, Line.CreateBound(heData.StartPoint, heData.StartPoint.Add(XYZ.BasisZ)), radian);
		// This is a type parameter, so setting it changes every instance of this symbol. Set
		// failures are ignored.
		Parameter parameter2 = ((Element)heData.arg.Symbol).LookupParameter(StringDecoder.aza(117545588));
		if (parameter2 != null)
		{
			try
			{
				parameter2.Set(heData.Height);
			}
			catch
			{
			}
		}
		Parameter parameter3 = ((Element)heData.arg).LookupParameter(StringDecoder.aza(117545576));
		if (parameter3 != null)
		{
			// Width is floored, so 0 or any smaller value becomes 0.0026 before it is set and
			// added below.
			if (heData.Width <= 0.0026)
			{
				heData.Width = 0.0026;
			}
			try
			{
				parameter3.Set(heData.Width);
			}
			catch
			{
			}
		}
		double num2 = num;
		// Upper bound is the offset plus width. For example, 2.0 + 0.5 gives 2.5.
		double num3 = num2 + heData.Width;
		Parameter parameter4 = ((Element)heData.arg).LookupParameter(StringDecoder.aza(117546909));
		parameter4.Set(num2);
		Parameter parameter5 = ((Element)heData.arg).LookupParameter(StringDecoder.aza(117546895));
		parameter5.Set(num3);
		RibbonTabWatcher.SelectedElementId = heData.LevelId;
		// Deletion failures are ignored, so the new instance stays either way.
		if (((Element)previousInstance)?.IsValidObject ?? false)
		{
			try
			{
				RevitSession.ActiveDocument.Delete(((Element)previousInstance).Id);
			}
			catch
			{
			}
		}
	}
}
